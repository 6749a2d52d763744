using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Peldaro.Tools;

namespace Peldaro.Procedural_Graphics
{
    /// <summary> Display a texture2D as a pulsing sprite </summary>
    public class QuadEffectShadowPower : IDisposable
    {

        public Vector2 Position;
        public Vector2 Size;

        public Color baseColor;

        private GraphicsDevice _graphics;
        private Texture2D texture;
        private Peldaro Game;
        private SpriteBatch mySprite;
        private Rectangle destRectangle;
        private Vector2 spriteCenter;

        public float scale;
        public float scaleMaster;
        private float wantedScaleMaster;
        private float minScale;
        private float maxScale;
        public float baseMinScale;
        public float baseMaxScale;

        private enum StateScaling
        {
            ScalingDown,
            ScalingUp
        }
        private TimeSpan timeChangeScale;
        public TimeSpan timeSinceLastChangeScale;
        private StateScaling myStateScaling;

        // Blending
        private float minBlend;
        private float maxBlend;
        private float Blend;

        private enum StateBlending
        {
            BlendingDown,
            BlendingUp
        }
        private TimeSpan timeChangeBlend;
        private TimeSpan timeSinceLastBlendChange;
        private StateBlending myStateBlending;

        /// <summary>
        /// Initialize the quadEffect with the Data, generate the destRectangle and the sprite batch used to draw it
        /// </summary>
        /// <param name="in_game">the game object we are contained inside</param>
        /// <param name="in_position">The position of the effect</param>
        /// <param name="in_size">The size of the effect</param>
        /// <param name="in_texture">The texture used to draw the data</param>
        /// <param name="in_minScale">The smallest scale of the pulse</param>
        /// <param name="in_maxScale">The biggest scale of the pulse</param>
        /// <param name="in_timeChangeScale">The time to go from one scale to the other</param>
        /// <param name="in_scaleMaster">The factor applied to both scales</param>
        /// <param name="in_minBlend">The lowest alpha</param>
        /// <param name="in_maxBlend">The highest alpha</param>
        /// <param name="in_timeChangeBlend">The time to go from one alpha to the other</param>
        public QuadEffectShadowPower(Peldaro in_game, Vector2 in_position, Vector2 in_size,
            Texture2D in_texture,
            float in_minScale, float in_maxScale, TimeSpan in_timeChangeScale,
            float in_scaleMaster,
            float in_minBlend, float in_maxBlend, TimeSpan in_timeChangeBlend)
        {
            // Scale
            Game = in_game;
            Position = in_position;
            Size = in_size;
            scaleMaster = in_scaleMaster;
            baseMinScale = in_minScale;
            baseMaxScale = in_maxScale;
            // The scale factor starts equal to the wanted one, so no damping happens until
            // SetWantedScaleMaster is called.
            SetWantedScaleMaster(scaleMaster);
            timeChangeScale = in_timeChangeScale;
            myStateScaling = StateScaling.ScalingDown;
            // The pulse starts at the largest scale and shrinks first. baseMaxScale is used
            // unscaled until the first Update applies scaleMaster.
            scale = baseMaxScale;
            timeSinceLastChangeScale = TimeSpan.Zero;

            // Blending
            maxBlend = in_maxBlend;
            minBlend = in_minBlend;
            Blend = maxBlend;

            myStateBlending = StateBlending.BlendingDown;
            timeSinceLastBlendChange = TimeSpan.Zero;
            timeChangeBlend = in_timeChangeBlend;

            // Sprite
            destRectangle = new Rectangle((int)Position.X, (int)Position.Y, (int)Size.X, (int)Size.Y);
            spriteCenter = new Vector2(destRectangle.Left + destRectangle.Width / 2, destRectangle.Top + destRectangle.Height / 2);
            texture = in_texture;

            // Blend is cast straight to a byte, so minBlend and maxBlend are expected to lie in 0
            // to 255.
            baseColor = new Color(255, 255, 255, (byte)Blend);

            _graphics = in_game.GraphicsDevice;
            mySprite = new SpriteBatch(_graphics);
        }

         public void SetWantedScaleMaster(float in_newScaleMaster)
        {
            wantedScaleMaster = in_newScaleMaster;
        }

        /// <summary> Destructor, validate the call to Dispose </summary>
        ~QuadEffectShadowPower()
        {
            Dispose(false);
        }

        /// <summary> Dispose this object </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary> Actually dispose the object, and the sprite batch used to draw </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mySprite != null)
                {
                    mySprite.Dispose();
                    mySprite = null;
                }
            }


        }


        /// <summary> Draw the quad effect with the sprite batch. </summary>
        public void Draw()
        {
            mySprite.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.None);
            // The origin is the left middle of the texture, so the sprite grows to the right and
            // spreads evenly up and down from the rectangle's top-left corner.
            mySprite.Draw(texture, new Vector2(destRectangle.X, destRectangle.Y), null, baseColor, 0f, new Vector2(0, texture.Height / 2f), scale, SpriteEffects.None, 0.5f);
            mySprite.End();

        }



        /// <summary>
        /// If there is something to change in the Power (and at the good time), change it
        /// </summary>
        /// <param name="elapsedTime">The time elapsed since last frame</param>
        public void Update(GameTime elapsedTime)
        {
            // Damping uses real time, while the pulse and fade use game time, so the two can drift
            // apart.
            float timeStepInSeconds = (float)(elapsedTime.ElapsedRealTime.TotalMilliseconds / 1000);


            scaleMaster = MathTool.Get().Damping(scaleMaster, wantedScaleMaster, timeStepInSeconds,0.50f);
            minScale = baseMinScale * scaleMaster;
            maxScale = baseMaxScale * scaleMaster;

            timeSinceLastChangeScale = timeSinceLastChangeScale.Add(elapsedTime.ElapsedGameTime);
            if (myStateScaling == StateScaling.ScalingDown)
            {
                // This is the fraction of the phase elapsed, from 0 to just past 1. If
                // timeChangeScale is zero, the division gives infinity or NaN.
                float percentDone = (float)((double)timeSinceLastChangeScale.Ticks / (double)timeChangeScale.Ticks);

                scale = percentDone * minScale + (1 - percentDone) * maxScale;

                // Overshooting past 1 is clamped to the end value. Any leftover time is dropped
                // when the timer resets, so each phase lasts at least one frame more than
                // timeChangeScale.
                if (percentDone > 1)
                {
                    scale = minScale;

                    myStateScaling = StateScaling.ScalingUp;
                    timeSinceLastChangeScale = TimeSpan.Zero;
                }
            }

            else if (myStateScaling == StateScaling.ScalingUp)
            {
                float percentDone = (float)((double)timeSinceLastChangeScale.Ticks / (double)timeChangeScale.Ticks);

                scale = percentDone * maxScale + (1 - percentDone) * minScale;

                if (percentDone > 1)
                {
                    scale = maxScale;

                    myStateScaling = StateScaling.ScalingDown;
                    timeSinceLastChangeScale = TimeSpan.Zero;
                }
            }

            timeSinceLastBlendChange = timeSinceLastBlendChange.Add(elapsedTime.ElapsedGameTime);
            if (myStateBlending == StateBlending.BlendingDown)
            {
                float percentDone = (float)((double)timeSinceLastBlendChange.Ticks / (double)timeChangeBlend.Ticks);

                // Same triangle wave as the scale. For example, with a 255 to 55 range, halfway
                // through the phase gives 155.
                Blend = percentDone * minBlend + (1 - percentDone) * maxBlend;

                if (percentDone > 1)
                {
                    Blend = minBlend;

                    myStateBlending = StateBlending.BlendingUp;
                    timeSinceLastBlendChange = TimeSpan.Zero;
                }
            }
            else if (myStateBlending == StateBlending.BlendingUp)
            {
                float percentDone = (float)((double)timeSinceLastBlendChange.Ticks / (double)timeChangeBlend.Ticks);

                Blend = percentDone * maxBlend + (1 - percentDone) * minBlend;

                if (percentDone > 1)
                {
                    Blend = maxBlend;

                    myStateBlending = StateBlending.BlendingDown;
                    timeSinceLastBlendChange = TimeSpan.Zero;
                }
            }

            baseColor = new Color(255, 255, 255, (byte)Blend);
        }
    }
}
