/*
 * A timed pickup that refills a ship: sized by a modifier, it shows a spinning textured quad and
 * owns one physics body. A spaceship touching it gains life and shadow power scaled by the
 * modifier, while Wanderer and WandereringEye enemies only make it vanish. Update moves it from
 * InWorld to Disappearing after ten seconds or once collected, then shrinks it over two seconds
 * and flags it for removal. LoadContent must run before any bonus is built, as the constructor
 * hands the shared texture to the quad.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Peldaro.Procedural_Graphics;
using Peldaro.Abilities;
using Peldaro.Tools;
using Peldaro.Ennemies;
using Peldaro.Particles;

namespace Peldaro.Gameplay
{
    public class ShadowBonus : GameplayObject2D
    {
        /// <summary>
        /// Rewards per unit of Modifier, 35 shadow power and 65 life; a modifier of 2 gives 70 and
        /// 130.
        /// </summary>
        private const float basePower = 35;
        private const float baseLife = 65;
        private const float baseSize = 1.2f;
        public enum BonusState
        {
            InWorld = 0,
            Disappearing
        }

        private static Random randomGen = new Random();

        /// <summary>
        /// Shared by every bonus: ten seconds in the world, then two seconds to fade.
        /// </summary>
        private static TimeSpan timerMaxLifeDuration = new TimeSpan(0, 0, 10);
        private static TimeSpan timeDisappear = new TimeSpan(0, 0, 2);

        private QuadEffect myDisplay;

        public static Texture2D texShadowPowerSmall;

        private float Modifier;

        public BonusState stateBonus;

        public static void LoadContent(Peldaro in_game)
        {
            texShadowPowerSmall = in_game.Content.Load<Texture2D>("Images/Swirl3");
        }

        public static void UnloadContent()
        {
            texShadowPowerSmall.Dispose();
        }


        float sizeXBonus = 0.0f;
        float sizeYBonus = 0.0f;
        private Vector3 sizeV3 = Vector3.Zero;

        private TimeSpan timerLifeDuration = TimeSpan.Zero;
        private TimeSpan timeSinceDeath = TimeSpan.Zero;

        public ShadowBonus(Peldaro in_game, Vector3 in_position, float modifier)
            : base(in_game, in_position, Vector2.Zero)
        {
            Modifier = modifier;
            // SetSize runs here before myDisplay exists, which is why the overrides check it for
            // null; the calls further down resync the quad once it is created.
            SetSize(new Vector2(baseSize * modifier, baseSize * modifier));
            myDisplay = new QuadEffect(Game, GetPosition(), GetSize(), texShadowPowerSmall, true);
            // Random spin speed between 0.02 and 0.06.
            myDisplay.SetRotationSpeed(0.02 + randomGen.NextDouble() * 0.04);            

            myPhysics = new List<PhysicObject2D>();
            sizeV3.X = GetSize().X;
            sizeV3.Y = GetSize().Y;

            PhysicObject2D monPhysicObject = new PhysicObject2D(Game, GetPosition(), GetSize(), this);
            myPhysics.Add(monPhysicObject);


            SetSize(GetSize());
            SetPosition(GetPosition());

            stateBonus = BonusState.InWorld;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            
            if (disposing)
            {
                if (myDisplay != null)
                {
                    myDisplay.Dispose();
                    myDisplay = null;
                }
            }
        }

        public override void Draw()
        {
            base.Draw();
            BlendManager.Get().addQuadEffectToBlendQueue(myDisplay);
        }

        public override void DrawDebug()
        {
            base.DrawDebug();
        }

        public override bool Update(GameTime elapsedTime)
        {
            myDisplay.Update(elapsedTime);


            if (stateBonus == BonusState.Disappearing)
            {
                timeSinceDeath += elapsedTime.ElapsedGameTime;
                float t = (float)(timeSinceDeath.TotalSeconds / timeDisappear.TotalSeconds);


                // Scales the current size, not the original one, so the shrink compounds from one
                // Update to the next; removal is flagged once two seconds have passed.
                SetSize(GetSize() * (1 - t));
                if (t >= 1.0f)
                {
                    RemoveFromWorld = true;
                }
            }

            else if (stateBonus==BonusState.InWorld)
            {
                timerLifeDuration += elapsedTime.ElapsedGameTime;
                // Lifetime counts only while InWorld; past ten seconds the bonus starts to fade.
                if (timerLifeDuration.CompareTo(timerMaxLifeDuration) > 0)
                {
                    stateBonus = BonusState.Disappearing;
                }
            }

            return base.Update(elapsedTime);
        }

        public override void OnDeath()
        {
            base.OnDeath();
        }

        public override void SetPosition(Vector3 newPos)
        {
            base.SetPosition(newPos);
            if (myDisplay != null)
            {
                // The quad is placed one bonus size back from the centre, matching the doubled
                // size set in SetSize.
                myDisplay.SetPosition(GetCenter() - new Vector3(sizeXBonus, sizeYBonus, 0));
            }
        }

        public override void SetSize(Vector2 newSize)
        {
            base.SetSize(newSize);
            if (myDisplay != null)
            {
                sizeXBonus = newSize.X;
                sizeYBonus = newSize.Y;
                // The quad is drawn at twice the bonus size and is repositioned after every
                // resize.
                myDisplay.SetSize(2*newSize);
                this.SetPosition(GetPosition());
            }
        }

        public override void OnCollision(GameplayObject2D otherObj)
        {
            base.OnCollision(otherObj);
            // A ship, Wanderer or WandereringEye each start the fade and dispose the physics
            // bodies; only a ship gains life and shadow power, plays the sound and informs the
            // level.
            if (otherObj is SpaceShip)
            {
                ((SpaceShip)otherObj).GainLife(baseLife*Modifier);

                // Every ShadowWeaponBasic the ship currently holds receives the shadow power.
                foreach(Ability ability in ((SpaceShip)otherObj).CurrentAbilities)
                {
                    if (ability is ShadowWeaponBasic)
                    {
                        ((ShadowWeaponBasic)ability).AddShadowPower(basePower*Modifier);
                    }
                }

                stateBonus = BonusState.Disappearing;
                foreach (PhysicObject2D physicObject in this.myPhysics)
                {
                    physicObject.Dispose();
                }
                // With the list cleared the bonus has no physics bodies left.
                myPhysics.Clear();

                if (SoundManager.IsDeployed) SoundManager.Get().PlayBonusSound();
                Game.myWorld.myLevel.OnBonusTaken(GetCenter());
            }
            else if (otherObj is Wanderer)
            {
                stateBonus = BonusState.Disappearing;
                foreach (PhysicObject2D physicObject in this.myPhysics)
                {
                    physicObject.Dispose();
                }
                myPhysics.Clear();
            }
            else if (otherObj is WandereringEye)
            {
                stateBonus = BonusState.Disappearing;
                foreach (PhysicObject2D physicObject in this.myPhysics)
                {
                    physicObject.Dispose();
                }
                myPhysics.Clear();
            }
        }


    }
}
