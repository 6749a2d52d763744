/*
 * Wraps one player's SpaceShip with the per-player effects around it: engine-trail and damage
 * particle systems, a 0–1 stealth factor, and a "press to join" prompt for slots Two to Four. Each
 * frame, Update runs only while the ship is connected. It advances the ship, emits trail particles
 * while the left stick is held and ramps the stealth factor by whether the ship sits inside a
 * shadow node. It then feeds the ship's life ratio into the game's scattering settings. Draw
 * records the ship's 2D centre, which the next Update's stealth test reads, so the two calls share
 * that field. The static LoadContent must run once before any DrawPressToJoin call.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Peldaro.Gameplay;
using Peldaro.Abilities;
using Peldaro.Procedural_Graphics;
using Peldaro.Particles;
using Peldaro.Tools;
using Peldaro.Environment;

namespace Peldaro
{
    public class Contestant
    {
        public SpaceShip mySpaceShip;

        #region Color
        /// <summary>
        /// Per-slot colours, all white until something else assigns them.
        /// </summary>
        public static Color colorPlayer1 = Color.White;
        public static Color colorPlayer2 = Color.White;
        public static Color colorPlayer3 = Color.White;
        public static Color colorPlayer4 = Color.White;
        #endregion Color

        #region Life/Stealth
        public const float lifeLoseNotStealthPerTick = 0.325f;
        public const float lifeGainStealthPerTick = 0.5f;

        #endregion Life/Stealth

        #region Particles
        public ParticleSystem particleShipDamaged;
        public ParticleSystem particleTrailWhite;
        #endregion Particles

        #region privateAttributes
        private Peldaro myGame;
        Color StealthFeedbackColor = new Color((byte)0, (byte)0, (byte)0, (byte)255);

        /// <summary>
        /// Time for stealthFactor to climb from 0 to 1 (or fall back): 0.3 s, about 18 frames at 60
        /// fps.
        /// </summary>
        private TimeSpan timeToStealth = TimeSpan.FromSeconds(0.3f);
        /// <summary>
        /// Signed accumulator that Update grows while in shadow and shrinks while out;
        /// stealthFactor is this divided by timeToStealth.
        /// </summary>
        private TimeSpan timeCurrentStealth = TimeSpan.Zero;
        /// <summary>
        /// Written only in Draw and read by Update's shadow test, so that test sees the centre from
        /// the previous Draw (zero before the first one).
        /// </summary>
        private Vector2 shipPosition = Vector2.Zero;
        #endregion privateAttributes

        #region public attributes
        /// <summary>
        /// To test whether we are in stealth or not
        /// </summary>

        // Has to be stored as it is very very time consuming to compute
        public bool isStealth;
        /// <summary>
        /// Stays within 0 to 1 because of the Min/Max clamps in Update.
        /// </summary>
        public float stealthFactor = 0f;

        #region triangle drawing

        /// <summary>
        /// Ship triangle corners as 3D points plus 2D copies of their X and Y, refreshed by
        /// RefreshTriangle each connected Update.
        /// </summary>
        Vector3 posPointy;
        Vector2 pointy;
        Vector3 botLeft;
        Vector2 botLeft2;
        Vector3 botRight;
        Vector2 botRight2;

        #endregion // triangle drawing

        PlayerIndex PlayerIndex;

        public float AngleDoneByShipForRynth; // TO SAVE

        public bool IsShipInDistance;

        public Vector3 lastShipPositionRelativeNormalized; // TO SAVE
        public RynthCell cellCloseTo; // TO SAVE
        #endregion publicAttributes

        /// <summary>
        /// Builds the ship for this player slot and registers both particle systems with the game's
        /// component list, so the framework runs them alongside the other components for as long as
        /// the game holds them.
        /// </summary>
        public Contestant(Peldaro in_game, PlayerIndex in_PlayerIndex)
        {
            myGame = in_game;
            mySpaceShip = new SpaceShip(myGame, this, in_PlayerIndex);

            PlayerIndex = in_PlayerIndex;
            
            stateSaving = StateSaving.Initing;

            AngleDoneByShipForRynth = 0f;
            IsShipInDistance = false;
            cellCloseTo = null;

            isStealth = false;

            particleTrailWhite = new ShipTrailParticle(myGame, myGame.Content, Color.White, Color.White);
            myGame.Components.Add(particleTrailWhite);

            particleShipDamaged = new ShipDamagedParticleSystem(myGame, myGame.Content);
            myGame.Components.Add(particleShipDamaged);
        }

        /// <summary>
        /// Clears only the save state and the rynth tracking fields; the ship, stealth values and
        /// particle systems keep their current state.
        /// </summary>
        public void Reset()
        {
            stateSaving = Contestant.StateSaving.Initing;

            AngleDoneByShipForRynth = 0f;
            IsShipInDistance = false;
            cellCloseTo = null;
        }

        /// <summary>
        /// Load textures
        /// </summary>
        /// <param name="in_Game"></param>
        public static void LoadContent(Peldaro in_Game)
        {
            // Shared by every Contestant; DrawPressToJoin uses these statics, so this has to run
            // first.
            texPressToJoin = in_Game.Content.Load<Texture2D>("Images/PressToJoin");
            texBatch = new SpriteBatch(in_Game.GraphicsDevice);
            // Slots Two to Four each prompt in their own quarter of the screen.
            int halfWidth = in_Game.GraphicsDevice.Viewport.Width / 2;
            int halfHeight = in_Game.GraphicsDevice.Viewport.Height / 2;
            // Integer halves of the viewport, e.g. 1280x720 gives 640 and 360, so slot Two gets
            // (640,0,640,360) at top right, Three the bottom left and Four the bottom right; an
            // odd width or height loses its last pixel to the division.
            texPosition2 = new Rectangle(halfWidth, 0, halfWidth, halfHeight);
            texPosition3 = new Rectangle(0, halfHeight, halfWidth, halfHeight);
            texPosition4 = new Rectangle(halfWidth, halfHeight, halfWidth, halfHeight);
        }

        /// <summary>
        /// Update the ship and its ability
        /// </summary>
        /// <param name="elapsedTime">Frame time</param>
        public void Update(GameTime elapsedTime)
        {
            // A disconnected contestant gets no update at all, so its stealth factor and particles
            // freeze where they were.
            if (IsConnected())
            {
                mySpaceShip.Update(elapsedTime);

                #region Particle Updating

                Vector3 shipPos = mySpaceShip.GetCenter();
                // Vector from the ship's tip back to its centre, so after normalising it points
                // opposite the nose, where the trail should appear.
                Vector3 front = mySpaceShip.GetCenter() - mySpaceShip.myDisplay.SpaceShipDisplay.getPointyPart();
                front.Normalize();
                // Angle, then cos and sin, rebuild a unit vector in the XY plane only, dropping
                // any Z part of front.
                double angleFront = Math.Atan2(front.Y, front.X);
                float offsetDistanceSpawn = 0.78f;
                float basicSpeedParticle = 3f;

                // The faster the ship, the more speed the particle will have
                basicSpeedParticle *= mySpaceShip.speedFakeFactor;
                Vector3 normPopParticle = new Vector3((float)Math.Cos(angleFront), (float)Math.Sin(angleFront), 0f);
                // Spawn point 0.78 units behind the centre; particle speed is 3 scaled by the
                // ship's speedFakeFactor, e.g. a factor of 2 gives 6 along that direction.
                Vector3 posPopParticle = shipPos + offsetDistanceSpawn * normPopParticle;

                // Two trail particles per frame, and only while the left stick is off centre.
                if (mySpaceShip.shipInput.leftStick != Vector2.Zero)
                {
                    particleTrailWhite.AddParticle(posPopParticle, basicSpeedParticle * normPopParticle);
                    particleTrailWhite.AddParticle(posPopParticle, basicSpeedParticle * normPopParticle);
                }
                #endregion Particle Updating


                #region Stealth changing

                float maxStealthPower = ShadowWeaponBasic.baseShadowPower;

                // Triangle drawing update
                RefreshTriangle();

                // Shadow test at the centre recorded by the last Draw, with a 0.5 radius passed to
                // the shadow manager.
                if (ShadowManager.Get().IsInsideNode(shipPosition, .5f))
                {
                    isStealth = true;
                }
                else
                {
                    isStealth = false;
                }
                if (isStealth)
                {
                    if (stealthFactor < 1f)
                    {
                        // Ramp up: at 60 fps each frame adds about 16.7 ms, so after 150 ms in
                        // shadow the factor is 150/300 = 0.5, and it stops growing once it hits 1.
                        timeCurrentStealth = timeCurrentStealth + elapsedTime.ElapsedGameTime;
                        stealthFactor = Math.Min(1f, (float)(timeCurrentStealth.TotalMilliseconds / timeToStealth.TotalMilliseconds));
                    }
                }
                else
                {
                    if (stealthFactor > 0f)
                    {
                        // Ramp down mirrors the ramp up, subtracting frame time until the clamped
                        // factor reaches 0.
                        timeCurrentStealth = timeCurrentStealth - elapsedTime.ElapsedGameTime;
                        stealthFactor = Math.Max(0f, (float)(timeCurrentStealth.TotalMilliseconds / timeToStealth.TotalMilliseconds));
                    }
                }
                #endregion Strealth Changing
                // Passes life as a fraction of max life, e.g. 30 of 120 gives 0.25.
                myGame.scatteringSettings.UpdateFromLife_2(mySpaceShip.Life / mySpaceShip.MaxLife);
            }
        }

        #region Connection
        public bool IsConnected()
        {
            return mySpaceShip.IsConnected();
        }

        /// <summary>
        /// Delegates the connection check to the ship; IsConnected then reports what the ship
        /// holds.
        /// </summary>
        public void CheckIfConnected()
        {
            mySpaceShip.CheckIfConnected();
        }
        #endregion

        /// <summary>
        /// Copies the display's tip and two bottom corners, keeping their 3D values and X/Y pairs
        /// in the triangle fields.
        /// </summary>
        public void RefreshTriangle()
        {
            posPointy = mySpaceShip.myDisplay.SpaceShipDisplay.getPointyPart();
            pointy.X = posPointy.X;
            pointy.Y = posPointy.Y;
            botLeft = mySpaceShip.myDisplay.SpaceShipDisplay.getBottomLeft();
            botLeft2.X = botLeft.X;
            botLeft2.Y = botLeft.Y;
            botRight = mySpaceShip.myDisplay.SpaceShipDisplay.getBottomRight();
            botRight2.X = botRight.X;
            botRight2.Y = botRight.Y;
        }

        /// <summary>
        /// Don't forget to replace the Camera right after the call
        /// </summary>
        public void Draw()
        {
            if (IsConnected())
            {
                // Stores the centre here so the next Update's stealth test has a 2D position.
                shipPosition.X = mySpaceShip.GetCenter().X;
                shipPosition.Y = mySpaceShip.GetCenter().Y;

                // We draw the spaceShip
                mySpaceShip.Draw();

                // This is updated in peldaro.cs with the new camera
                particleTrailWhite.SetCamera(Camera.Get().LookAtMatrix, Camera.Get().ProjectionMatrix);
                // Both particle systems get the current camera matrices each Draw, so particles
                // render with the camera active at this call.
                particleShipDamaged.SetCamera(Camera.Get().LookAtMatrix, Camera.Get().ProjectionMatrix);
            }
        }

        /// <summary>
        /// Draw some Press to join
        /// </summary>
        private static Texture2D texPressToJoin;
        private static SpriteBatch texBatch;
        private static Rectangle texPosition2;
        private static Rectangle texPosition3;
        private static Rectangle texPosition4;
        /// <summary>
        /// Draws the shared prompt in the quarter for slots Two, Three or Four; for slot One the
        /// batch begins and ends with nothing drawn.
        /// </summary>
        public void DrawPressToJoin(PlayerIndex playerIndex)
        {
            texBatch.Begin();
            if (playerIndex == PlayerIndex.Two)
                texBatch.Draw(texPressToJoin, texPosition2, Color.White);
            if (playerIndex == PlayerIndex.Three)
                texBatch.Draw(texPressToJoin, texPosition3, Color.White);
            if (playerIndex == PlayerIndex.Four)
                texBatch.Draw(texPressToJoin, texPosition4, Color.White);
            texBatch.End();
        }

        /// <summary>
        /// Call this function right after using the peldaro DrawBlendQueue
        /// </summary>
        public void DrawAfterPostProcess()
        {
        }

        #region SaveSystem

        public StateSaving stateSaving;
        /// <summary>
        /// Constructor and Reset both put a contestant back into Initing.
        /// </summary>
        public enum StateSaving
        {
            Initing,
            SavingTrigonometric,
            SavingNonTrigonometric
        };


        #endregion
    }
}
