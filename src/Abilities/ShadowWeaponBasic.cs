/*
 * Turns the owner ship's right-stick input into shadow nodes handed to the ShadowManager
 * singleton, while draining a shadowPower reserve. Each Update with a non-zero stick scales the
 * stick length by the ship's shadowModifier and spends part of the reserve. It then picks a burst
 * of one, two or three nodes by that strength. Firing stops once the reserve is at or below 5,
 * until AddShadowPower raises it again.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Peldaro.Gameplay;
using Peldaro.Procedural_Graphics;

namespace Peldaro.Abilities
{
    public class ShadowWeaponBasic : Ability
    {
        /// <summary>
        /// Static, so changing it moves the starting and maximum reserve of every instance at once;
        /// AddShadowPower caps at this value.
        /// </summary>
        public static float baseShadowPower = 100f;

        /// <summary>
        /// Divisor on spending: a shot of strength 0.9 costs 0.9 / 3 = 0.3 power.
        /// </summary>
        public const float speedLoseShadowPower = 3.0f;
        public float shadowPower;

        public Vector2 ShootDirection = Vector2.Zero;

        public ShadowWeaponBasic(SpaceShip in_Spaceship, Peldaro in_Game) : base(in_Spaceship, AbilityType.ActiveNoCooldown, in_Game)
        {
            cooldown = new TimeSpan(0, 0, 0, 0, 10);
            shadowPower = baseShadowPower;
        }

        public override void Reset()
        {
            base.Reset();
            shadowPower = baseShadowPower;
        }

        public override void Draw()
        {
        }

        public override void DrawInfosOnScreen()
        {
        }

        public override void Update(GameTime elapsedTime, InputAll shipInput)
        {
            base.Update(elapsedTime, shipInput);

            if (shipInput.rightStick != Vector2.Zero)
            {
                ShootDirection = shipInput.rightStick;
                // The stick vector is not normalized, so partial deflection gives less strength;
                // e.g. length 0.5 with shadowModifier 1.5 gives 0.75, which picks the three-node
                // burst.
                float StrengthFromInput = ShootDirection.Length() * ((SpaceShip)abilityOwner).shadowModifier;
                
                // Checked before spending, so a reserve of 5.1 still fires once and may then drop
                // below 5; the clamp in RemoveShadowPower keeps the reserve at 0 or above.
                if (shadowPower > 5.0f)
                {
                    RemoveShadowPower(StrengthFromInput);

                    // Strength below 0.33 gives the single node, from 0.33 up to just under 0.66
                    // the two-node burst, and from 0.66 upward the three-node burst.
                    if (StrengthFromInput < 0.33f)
                    {
                        ShootShadows(ShootDirection, StrengthFromInput);
                    }
                    else if (StrengthFromInput < 0.66f)
                    {
                        ShootShadowsMedium(ShootDirection, StrengthFromInput);
                    }
                    else
                    {
                        ShootShadowsHigh(ShootDirection, StrengthFromInput);
                    }
                }
            }

        }

        public void RemoveShadowPower(float amountToRemove)
        {
            shadowPower = Math.Max(0, shadowPower - (amountToRemove/speedLoseShadowPower));
        }

        public void AddShadowPower(float amountToAdd)
        {
            shadowPower = Math.Min(baseShadowPower, shadowPower + amountToAdd);
        }

        public void ShootShadows(Vector2 Direction, float strengthFromInput)
        {
            Vector3 ShootingPoint = ((SpaceShip)abilityOwner).GetShootingPoint();

            // Only X and Y of the shooting point are used; the node sits one stick-vector away
            // from it, so a half-pushed stick places it half as far out as a full one.
            Vector2 NewPosition = new Vector2(ShootingPoint.X + Direction.X, ShootingPoint.Y + Direction.Y);
            ShadowManager.Get().AddNode(NewPosition, strengthFromInput * 0.06f, Direction, 5);
        }

        public void ShootShadowsMedium(Vector2 Direction, float strengthFromInput)
        {
            Vector3 ShootingPoint = ((SpaceShip)abilityOwner).GetShootingPoint();

            Vector2 NewPosition = new Vector2(ShootingPoint.X + Direction.X, ShootingPoint.Y + Direction.Y);
            // Nodes sit one and two stick-vector steps out, and the farther node gets the larger
            // second argument: strength 0.5 gives 0.03 and 0.04.
            Vector2 NewPosition2 = new Vector2(ShootingPoint.X + 2 * Direction.X, ShootingPoint.Y + 2 * Direction.Y);

            ShadowManager.Get().AddNode(NewPosition, strengthFromInput * 0.06f, Direction, 5);
            ShadowManager.Get().AddNode(NewPosition2, strengthFromInput * 0.08f, Direction, 5);
        }

        public void ShootShadowsHigh(Vector2 Direction, float strengthFromInput)
        {
            Vector3 ShootingPoint = ((SpaceShip)abilityOwner).GetShootingPoint();

            Vector2 NewPosition = new Vector2(ShootingPoint.X + Direction.X, ShootingPoint.Y + Direction.Y);
            Vector2 NewPosition2 = new Vector2(ShootingPoint.X + 2 * Direction.X, ShootingPoint.Y + 2 * Direction.Y);
            Vector2 NewPosition3 = new Vector2(ShootingPoint.X + 3 * Direction.X, ShootingPoint.Y + 3 * Direction.Y);

            ShadowManager.Get().AddNode(NewPosition, strengthFromInput * 0.06f, Direction, 5);
            ShadowManager.Get().AddNode(NewPosition2, strengthFromInput * 0.08f, Direction, 6);
            ShadowManager.Get().AddNode(NewPosition3, strengthFromInput * 0.1f, Direction, 7);
        }
    }
}
