/*
 * A game component that moves a string each update and fades its alpha from opaque to transparent
 * over timeToFade. It removes itself from Game.Components once fully faded. Drawing goes through
 * FontDrawer, so FontDrawer.Initialize must have run before the first Draw.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Peldaro.Tools
{
    /// <summary>
    /// Text that moves along a direction and fades out over time.
    /// </summary>
    class TextFeedbackFading : Microsoft.Xna.Framework.DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// Total lifetime; timeAlive counts up toward it and sets the fade.
        /// </summary>
        TimeSpan timeToLive;
        TimeSpan timeAlive;

        private Color ColorBase;
        private Color Color;
        private Vector2 Direction;
        private Vector2 Position;
        private string Text;
        private float Speed;
        private float Scale;
        double alpha;

        private SpriteFont fontToUse;


        public enum FadingMode
        {
            Linear,
            LinearScaleRotate,
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new fading text feedback.
        /// </summary>
        public TextFeedbackFading(Game inGame, Vector2 posInit, 
                                Vector2 direction, TimeSpan timeToFade, float speed,
                                Color color, string text, SpriteFont font)
            : base(inGame)
        {
            timeAlive = TimeSpan.Zero;
            timeToLive = timeToFade;
            Position = posInit;
            Direction = direction;
            ColorBase = color;
            Color = color;
            Text = text;
            Speed = speed;
            fontToUse = font;

        }



        /// <summary>
        /// Loads shared content (nothing to load).
        /// </summary>
        public static void LoadContent(Game inGame)
        {
            
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Update timer and remove yourself after not alive
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // ElapsedRealTime measures wall-clock time, so the fade lasts its full duration even
            // if frames run slowly.
            timeAlive += gameTime.ElapsedRealTime;

            // The step is per update, not per second, so the distance covered depends on how often
            // Update runs.
            Position = Position + Speed * Direction;

            // With timeToLive 2 s and timeAlive 0.5 s, alpha = 1 - 0.25 = 0.75 and the alpha byte
            // becomes 191.
            alpha = 1 - (timeAlive.TotalSeconds / timeToLive.TotalSeconds);

            Color.A = (byte)(alpha * 255);

            // Removal waits until timeAlive passes timeToLive, so the text has already reached
            // full transparency first.
            if (alpha < 0)
            {
                Game.Components.Remove(this);
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the text.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Only the alpha of Color changes over time; its red, green and blue stay as passed to
            // the constructor.
            FontDrawer.Get().DrawFont(Text, Position, Color, fontToUse);

            base.Draw(gameTime);
        }
        #endregion

    }
}
