/*
 * Base class for an owner's ability: it tracks whether the ability can be used under a cooldown
 * and draws its HUD icon with a cooldown overlay. A caller marks a use with AbilityUsed, which
 * restarts the timer from zero; each Update then adds elapsed game time until the total passes
 * cooldown and the ability is usable again. The icon, overlay and text positions are kept at fixed
 * offsets from IconPosition, set both in the constructor and in ChangeIconPosition. IconBatch and
 * the two icon textures are static and must be assigned before DrawInfosOnScreen runs.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Peldaro.Gameplay;
using Peldaro.Procedural_Graphics;


namespace Peldaro.Abilities
{
    public class Ability
    {
        public enum AbilityType
        {
            Active,
            Passive,
            ActiveNoCooldown
        }

        public static Color IconDrawColor = new Color(new Vector4(1, 1, 1, 1));

        public GameplayObject2D abilityOwner;

        public int maxLevel = 10;
        public int currentLevel = 1;
        public TimeSpan cooldown = TimeSpan.Zero;
        public TimeSpan timeSinceLastUse = TimeSpan.Zero;
        public bool currentlyEquiped;

        public AbilityType abilityType;

        private bool bAbilityUsable = true;

        public static SpriteBatch IconBatch;
        public static Texture2D IconTextureUnknown;
        public static Texture2D IconTextureBorder;
        protected Peldaro Game;
        protected Rectangle IconPosition;
        /// <summary>
        /// 54 matches the 64-pixel icon inset by 5 pixels on each side.
        /// </summary>
        private Vector2 cooldownSize = new Vector2(54, 54);
        private Vector2 posCoolDownDisplay;
        protected Vector2 posText;

        public Ability(GameplayObject2D owner, AbilityType in_type, Peldaro in_Game)
        {
            abilityOwner = owner;

            abilityType = in_type;
            
            // The icon sits 10 pixels from the left and 75 from the bottom of the owner's
            // viewport; for a viewport 720 pixels high it lands at (10, 645), with the cooldown
            // overlay at (15, 650) and the text at (80, 645).
            this.IconPosition = new Rectangle(10, owner.Game.GraphicsDevice.Viewport.Height - 75, 64, 64);
            //This is for the cooldown display
            this.posCoolDownDisplay = new Vector2(IconPosition.X + 5, IconPosition.Y + 5);
            this.posText = new Vector2(IconPosition.X + 70, IconPosition.Y);
            Game = in_Game;
        }

        public void ChangeIconPosition(Rectangle newPosition)
        {
            // Recomputes the same +5 and +70 offsets the constructor uses, so the two places must
            // be changed together.
            this.IconPosition = newPosition;
            this.posCoolDownDisplay.X = IconPosition.X + 5;
            this.posCoolDownDisplay.Y = IconPosition.Y + 5;
            this.posText.X = IconPosition.X + 70;
            this.posText.Y = IconPosition.Y;
        }

        public virtual void Update(GameTime elapsedTime, InputAll playerInput)
        {
            // ActiveNoCooldown is forced usable on every Update, even right after AbilityUsed.
            if (this.abilityType != AbilityType.ActiveNoCooldown)
            {
                if (!bAbilityUsable)
                {
                    timeSinceLastUse += elapsedTime.ElapsedGameTime;
                    // The test is strictly greater: with a 2-second cooldown and 16 ms frames, the
                    // ability returns on the 126th frame (2016 ms), not the 125th (2000 ms).
                    if (timeSinceLastUse.CompareTo(cooldown) > 0)
                    {
                        bAbilityUsable = true;
                    }
                }
            }
            else
            {
                this.bAbilityUsable = true;
            }
        }

        public void AbilityUsed()
        {
            bAbilityUsable = false;
            timeSinceLastUse = TimeSpan.Zero;
        }

        public virtual bool isAbilityUsable()
        {
            return bAbilityUsable;
        }

        public virtual void Draw()
        {

        }

        public virtual void DrawInfosOnScreen()
        {
            // The border and then the icon are drawn in one batch, so the icon lands on top of the
            // border.
            Ability.IconBatch.Begin();
            //Draw the border of the spot
            Ability.IconBatch.Draw(Ability.IconTextureBorder, this.IconPosition, Ability.IconDrawColor);
            //Draw the icon of the ability
            Ability.IconBatch.Draw(Ability.IconTextureUnknown, this.IconPosition, Ability.IconDrawColor);
            Ability.IconBatch.End();

            this.DrawCoolDownETA();
        }

        public virtual void Reset()
        {
            
        }

        public void DrawCoolDownETA()
        { 
            //If we actually need to display cooldown
            if (this.cooldown.TotalMilliseconds >= 1000 && !this.isAbilityUsable())
            {
                // Cooldowns under one second get no overlay, which also keeps the divisor nonzero;
                // for example, 500 ms into a 2000 ms cooldown passes 0.25.
                float cooldownAsNumberBetweenZeroAndOne = (float)(timeSinceLastUse.TotalMilliseconds / cooldown.TotalMilliseconds);
                CooldownDisplay.Get().DrawCoolDown(cooldownAsNumberBetweenZeroAndOne, posCoolDownDisplay, cooldownSize);
            }
        }
    }
}
