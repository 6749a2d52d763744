/*
 * Draws one texture centred on Position with its own SpriteBatch, animating three things per
 * Update: a rotation angle, a scale and an alpha. The scale sweeps back and forth between a
 * minimum and a maximum, and the alpha sweeps between minBlend and maxBlend. Each sweep
 * interpolates linearly over a fixed duration and flips direction when the elapsed fraction passes
 * 1. The scale bounds are multiplied by scaleMaster, which eases toward the value given to
 * SetWantedScaleMaster. Draw only renders the current state, and Dispose releases the SpriteBatch
 * but not the texture passed in.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Peldaro.Tools;

namespace Peldaro.Procedural_Graphics
{
    public class QuadEffect2D : IDisposable
    {
        // Statuses
        private enum StateScaling
        {
            ScalingDown,
            ScalingUp
        }

        private enum StateBlending
        {
            BlendingDown,
            BlendingUp
        }

        public Vector2 Position;
        public Vector2 Size;

        public Color baseColor;

        private GraphicsDevice _graphics;

        private Texture2D texture;

        private float rotationAngle;

        private double rotationSpeed;

        private Peldaro Game;

        private bool bIsTurning;

        private SpriteBatch mySprite;

        private Rectangle destRectangle;

        private Vector2 spriteCenter;

        // Scaling
        public float scale;

        /// <summary>
        /// Multiplier applied to baseMinScale and baseMaxScale each Update; it moves toward
        /// wantedScaleMaster rather than jumping.
        /// </summary>
        public float scaleMaster;

        private float wantedScaleMaster;

        private float minScale;

        private float maxScale;
        public float baseMinScale;
        public float baseMaxScale;
        private TimeSpan timeChangeScale;
        private TimeSpan timeSinceLastChangeScale;

        private StateScaling myStateScaling;

        // Blending
        private float minBlend;

        private float maxBlend;

        private float Blend;
        private TimeSpan timeChangeBlend;
        private TimeSpan timeSinceLastBlendChange;

        private StateBlending myStateBlending;

        public QuadEffect2D(Peldaro in_game, Vector2 in_position, Vector2 in_size, Texture2D in_texture, bool in_bIsTurning, float in_minScale, float in_maxScale, TimeSpan in_timeChangeScale, float in_scaleMaster, float in_minBlend, float in_maxBlend, TimeSpan in_timeChangeBlend)
        {
            Game = in_game;
            Position = in_position;
            Size = in_size;

            // Scaling
            scaleMaster = in_scaleMaster;
            baseMinScale = in_minScale;
            baseMaxScale = in_maxScale;
            // The target equals the starting scaleMaster, so no easing happens until
            // SetWantedScaleMaster is called with another value.
            SetWantedScaleMaster(scaleMaster);

            timeChangeScale = in_timeChangeScale;
            myStateScaling = StateScaling.ScalingDown;
            // Starts at the unmultiplied maximum; the first Update recomputes it with scaleMaster
            // applied.
            scale = baseMaxScale;
            timeSinceLastChangeScale = TimeSpan.Zero;

            // Blending
            maxBlend = in_maxBlend;
            minBlend = in_minBlend;
            // Blend becomes the alpha byte of baseColor, so minBlend and maxBlend are used as 0 to
            // 255 values; it starts at maxBlend and fades down first.
            Blend = maxBlend;

            myStateBlending = StateBlending.BlendingDown;
            timeSinceLastBlendChange = TimeSpan.Zero;
            timeChangeBlend = in_timeChangeBlend;

            destRectangle = new Rectangle((int)Position.X, (int)Position.Y, (int)Size.X, (int)Size.Y);
            spriteCenter = new Vector2(destRectangle.Left + destRectangle.Width / 2, destRectangle.Top + destRectangle.Height / 2);

            bIsTurning = in_bIsTurning;
            texture = in_texture;
            baseColor = new Color(255, 255, 255, (byte)Blend);
            _graphics = in_game.GraphicsDevice;
            mySprite = new SpriteBatch(_graphics);
        }

        public void SetWantedScaleMaster(float in_newScaleMaster)
        {
            wantedScaleMaster = in_newScaleMaster;
        }

        public void SetRotationSpeed(double in_Speed)
        {
            rotationSpeed = in_Speed;
        }

        ~QuadEffect2D()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the SpriteBatch is released, and only on the explicit Dispose path; the finalizer
        /// path does nothing. Draw after Dispose would dereference the nulled mySprite.
        /// </summary>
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

        public void Draw()
        {
            // Each call opens and closes its own batch, and the origin is the texture centre, so
            // Position marks the sprite's centre and rotation turns it about that point.
            mySprite.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.None);

            mySprite.Draw(
                texture, 
                Position, 
                null, 
                baseColor, 
                rotationAngle, 
                new Vector2(texture.Width, texture.Height) / 2.0f, 
                scale, 
                SpriteEffects.None, 
                0
            );

            mySprite.End();               
        }

        public void Update(GameTime elapsedTime)
        {
            // Rotaation
            if (bIsTurning)
            {
                // Added once per Update and not scaled by elapsed time, so the turn rate follows
                // the update rate; rotationSpeed is 0 until SetRotationSpeed is called.
                rotationAngle += (float)rotationSpeed;
            }

            // Scaling
            float DampingCoeff = (float)(elapsedTime.ElapsedRealTime.TotalMilliseconds / 1000.0f);
            scaleMaster = MathTool.Get().Damping(scaleMaster, wantedScaleMaster, DampingCoeff, 0.5f);
            minScale = baseMinScale * scaleMaster;
            maxScale = baseMaxScale * scaleMaster;

            timeSinceLastChangeScale += elapsedTime.ElapsedGameTime;
            if (myStateScaling == StateScaling.ScalingDown)
            {
                float newPercent = (float)((double)timeSinceLastChangeScale.Ticks / (double)timeChangeScale.Ticks);
                // Linear sweep from max to min: with min 0.8, max 1.2 and a 2 s duration, 0.5 s in
                // gives 0.25 * 0.8 + 0.75 * 1.2 = 1.1.
                scale = (newPercent) * (minScale) + (1 - (newPercent)) * (maxScale);

                // On the frame the fraction passes 1, the scale snaps to the end value and the
                // timer restarts from zero, dropping any overshoot. A zero duration gives an
                // infinite fraction and flips the state on every frame with elapsed time.
                if (newPercent > 1.0f)
                {
                    scale = minScale;
                    myStateScaling = StateScaling.ScalingUp;
                    timeSinceLastChangeScale = TimeSpan.Zero;
                }
            }
            else if(myStateScaling == StateScaling.ScalingUp)
            {
                float newPercent = (float)((double)timeSinceLastChangeScale.Ticks / (double)timeChangeScale.Ticks);
                scale = (newPercent) * (maxScale) + (1 - (newPercent)) * (minScale);

                if (newPercent > 1.0f)
                {
                    scale = maxScale;
                    myStateScaling = StateScaling.ScalingDown;
                    timeSinceLastChangeScale = TimeSpan.Zero;
                }
            }

            // Blending
            timeSinceLastBlendChange += elapsedTime.ElapsedGameTime;
            if (myStateBlending == StateBlending.BlendingDown)
            {
                // Same cycle as the scaling, timed by timeChangeBlend and measured in game time.
                float newPercent = (float)((double)timeSinceLastBlendChange.Ticks / (double)timeChangeBlend.Ticks);
                Blend = (newPercent) * (minBlend) + (1 - (newPercent)) * (maxBlend);

                if (newPercent > 1.0f)
                {
                    Blend = minBlend;
                    myStateBlending = StateBlending.BlendingUp;
                    timeSinceLastBlendChange = TimeSpan.Zero;
                }
            }
            else if (myStateBlending == StateBlending.BlendingUp)
            {
                float newPercent = (float)((double)timeSinceLastBlendChange.Ticks / (double)timeChangeBlend.Ticks);
                Blend = (newPercent) * (maxBlend) + (1 - (newPercent)) * (minBlend);

                if (newPercent > 1.0f)
                {
                    Blend = maxBlend;
                    myStateBlending = StateBlending.BlendingDown;
                    timeSinceLastBlendChange = TimeSpan.Zero;
                }
            }

            // Rebuilt every Update so Draw picks up the new alpha; the colour channels stay white.
            baseColor = new Color(255, 255, 255, (byte)Blend);
        }
    }
}
