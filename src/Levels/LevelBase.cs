/*
 * Runs one playable level. It holds the play-area bounds and safe zone, the level's own entity
 * lists, the score and the shared screen-space textures, and it drives a state machine that Update
 * advances and DrawAfterPostProcess renders. A level moves from the intro screens through a camera
 * sweep into LevelRunning, and then through a two-step fade timed by the scattering post-process:
 * each step calls ChangeShaderParameters and waits for that effect's state to reach OnHold before
 * going on. The fade leads either to the next level or, after a death or the trial time limit, to
 * a chain of score screens that returns to LevelStarting. The static LoadContent must run before
 * any instance draws, because every level uses the batch, textures and number format it fills.
 */
using System;
using System.Globalization;
using System.Collections.Generic;

using Peldaro.Abilities;
using Peldaro.Environment;
using Peldaro.GameState;
using Peldaro.Gameplay;
using Peldaro.Gameplay.Rynth;
using Peldaro.PostProcess;
using Peldaro.Ennemies;
using Peldaro.Procedural_Graphics;
using Peldaro.Tools;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Peldaro.Levels
{
    /// <summary>
    /// Instances own their walls, grounds, bonuses, quad effects, spawners, shelters and clouds,
    /// and release them through Dispose or DisposeForRestart. The static fields are shared by every
    /// level, so a value set while one level runs is still there when the next one starts.
    /// </summary>
    public class LevelBase : IDisposable
    {
        // Random
        protected Random randomNumber;

        // Size and pos of the level
        public Vector3 BottomLeftcorner = Vector3.Zero;
        /// <summary>
        /// World-space bounds, in the same units as entity positions. BuildHDLevel and
        /// BuildSquareLevel fill these, and the grid helpers, spawners and random-position helpers
        /// all read them, so a build method must run before any of those are used.
        /// </summary>
        public Vector3 Center = Vector3.Zero;
        public Vector2 Size = Vector2.Zero;
        /// <summary>
        /// Margin in world units removed from every side of the play area. With the default 10 and
        /// the HD size of 76.8 x 43.2, SizeSafe becomes 56.8 x 23.2.
        /// </summary>
        public float safeZone = 10;
        /// <summary>
        /// Stays at the zero vector until a build method sets it, so getRandomPosition and the
        /// safe-zone spawners return positions near the origin if they are called before a build.
        /// </summary>
        public Vector3 BottomLeftCornerSafe; // : bottomleftcorner PLUS safezone
        public Vector2 SizeSafe; // : size MINUS 2*safezone

        // Points calculator
        public int nbBonusTaken = 0;
        /// <summary>
        /// Running score shown on the score sheet and stored through AddScore when a contestant
        /// dies. Only AddScoreFromTime adds to it in this class.
        /// </summary>
        public float nbPoints = 0;
        /// <summary>
        /// The displayed multiplier is (int)Math.Pow(pointsBonusExpo, nbBonusTaken). With the
        /// default of 1 it stays x1 however many bonuses are taken; with 1.5 and three bonuses it
        /// is 3.375, shown as x3.
        /// </summary>
        public float pointsBonusExpo = 1f;

        // Groups of stuffs in the level
        public List<Wall> allWalls = new List<Wall>();
        /// <summary>
        /// Entities owned by this level instance. Each one is updated, drawn and disposed through
        /// these lists, while wanderers, bullets, rocks and similar entities live in static pools
        /// on their own types.
        /// </summary>
        public List<Ground> allGrounds = new List<Ground>();
        public List<ShadowBonus> allBonus = new List<ShadowBonus>();
        public List<QuadEffect> allQuadEffect = new List<QuadEffect>();
        public List<SpawnerZone> allSpawnZone = new List<SpawnerZone>();
        public List<Shelter> allShelter = new List<Shelter>();
        public List<GlowingCloud> allClouds = new List<GlowingCloud>();
        TimeSpan timeSpawnShelterResurrect = TimeSpan.FromSeconds(14);
        TimeSpan timeSinceLastResShelter = TimeSpan.Zero;

        // Game
        protected Peldaro myGame;
        public LevelBase nextLevel;
        /// <summary>
        /// Built once in LoadContent from en-GB with an empty currency symbol and an apostrophe
        /// group separator. GetDrawableScore formats with "C0" against it, so 1234567.4 is shown as
        /// 1'234'567.
        /// </summary>
        static CultureInfo cultureInfoEnglish;

        // The current state of this level
        public LevelState myState;
        /// <summary>
        /// Static, so the edge detection on Start carries across levels: a Start button still held
        /// while a new level begins does not toggle pause again until it has been released.
        /// </summary>
        static bool IsStartPressed = false;
        /// <summary>
        /// Set only when the Guide overlay paused a running level. Only that kind of pause is
        /// resumed automatically when the overlay closes; a pause made with Start is left as it is.
        /// </summary>
        static bool IsGuideVisible = false;
        /// <summary>
        /// The order of these states follows the normal flow in Update. LevelPaused is entered only
        /// from LevelRunning and returns to it.
        /// </summary>
        public enum LevelState
        {
            LevelStarting,
            InstructionsFading,
            InstructionsAfterStory,
            CameraShowingLevel,
            CameraMovingToShip,
            LevelRunning,
            LevelFadingToWhiteStep1,
            LevelFadingToWhiteStep2,
            DisplayTrialTimeLimit,
            DisplayDeathMessageAndWaitInput,
            DisplayScoreAndWaitInput,
            LevelFadingToBackground,
            LevelPaused
        }
        /// <summary>
        /// Chooses what happens once LevelFadingToWhiteStep2 settles: go on to the next level,
        /// restart after a death, or show the trial-over screen.
        /// </summary>
        public FadeState myFadeState;
        public enum FadeState
        {
            FadeToStartNormal,
            FadeToStartAfterDeath,
            FadeAfterTrialTimeLimit,
        }
        /// <summary>
        /// Key used for every high-score read and write made by this level, so two levels that
        /// share a value share one score table.
        /// </summary>
        public ScoreSheet.ChallengeType ChallengeType;

        // Timers
        public TimeSpan timeBeforeStart = new TimeSpan(0, 0, 0, 0, 350);
        /// <summary>
        /// timeSinceStart grows only while the state is LevelStarting, and input there is ignored
        /// until it passes timeBeforeStart (350 ms). timeRunning grows only while LevelRunning, so
        /// pauses and intro screens are not counted.
        /// </summary>
        public TimeSpan timeSinceStart = TimeSpan.Zero;
        public TimeSpan timeRunning = TimeSpan.Zero;
        /// <summary>
        /// In trial mode a run that lasts longer than this is ended through
        /// OnContestantDeath(true), as though every contestant had died.
        /// </summary>
        TimeSpan timeTrialRun = TimeSpan.FromMinutes(1);

        // Draw background
        public static SpriteBatch BackgroundBatch;
        /// <summary>
        /// Screen-space resources shared by all levels and filled by LoadContent. Every draw in
        /// DrawAfterPostProcess goes through BackgroundBatch with its own Begin/End pair.
        /// </summary>
        public static Texture2D textureWhite;
        public static Texture2D textureRainbowBG_HD;
        public static Texture2D textureContinue;
        public static Rectangle texContinuePos;
        /// <summary>
        /// Covers the whole viewport and is used for the full-screen overlays: instructions, story,
        /// pause, death, trial and score banners.
        /// </summary>
        public static Rectangle texturePos;
        public static Rectangle textureScorePos;

        public static Texture2D deathBasic;
        public static Texture2D texturePause;
        public static Texture2D textureScoreSheet;
        public static Texture2D texScoreHighest;
        public static Texture2D texScoreTop5;
        public static Texture2D texScoreNormal;
        public static Texture2D texTrialTimeOver;
        public static Texture2D texTrialBuyMe;
        public static Rectangle texTrialBuyMePos;
        /// <summary>
        /// Instance textures that DrawAfterPostProcess shows in LevelStarting. Either may be null:
        /// with no story only the instructions appear, and with neither the intro screen is empty.
        /// </summary>
        public Texture2D textureInstructions;
        public Texture2D textureStory;
        /// <summary>
        /// White that carries the current fade alpha. DrawAfterPostProcess assigns it only in
        /// InstructionsFading and LevelFadingToWhiteStep2, so the trial, score and death screens
        /// draw with whatever alpha the last of those frames left.
        /// </summary>
        public static Color myColor;
        /// <summary>
        /// Alpha of the "continue" prompt. In CameraMovingToShip it drops by 8 on each draw, so
        /// going from 255 to 0 takes 32 frames.
        /// </summary>
        public static Color texContinueColor;
        public static Color colorWhite;

        // Feedback
        public Vector2 feedbackPos;
        /// <summary>
        /// feedbackPos is the bottom-centre anchor (120 px above the bottom of the viewport) used
        /// for the score, the multiplier and the "Best" line.
        /// </summary>
        public Color feedbackColor;
        /// <summary>
        /// Lets DrawAfterPostProcess force the first fully opaque frame of step 2 back to
        /// transparent once. Update sets it to true again each time step 2 is entered.
        /// </summary>
        private bool IsJustEnteredStep2 = true;

        // Inits
        bool IsInit = false;

        // For Score sheet text position
        private Vector2 sizeXOffset;

        /// <summary>
        /// Becomes true on the first A press in LevelStarting when a story texture exists, and from
        /// then on that screen shows the instructions instead of the story.
        /// </summary>
        private bool IsDisplayedStory = false;

        /// <summary>
        /// Only sets up state: the level has no geometry or entities until a build method runs.
        /// feedbackPos is taken from the viewport size at construction, so it does not follow later
        /// resolution changes.
        /// </summary>
        public LevelBase(Peldaro in_game)
        {
            myGame = in_game;
            randomNumber = new Random();
            BottomLeftcorner = Vector3.Zero;
            Center = Vector3.Zero;
            Size = Vector2.Zero;
            nextLevel = null;
            myState = LevelState.LevelStarting;
            myFadeState = FadeState.FadeToStartNormal;
            feedbackPos = new Vector2(myGame.GraphicsDevice.Viewport.Width / 2f, myGame.GraphicsDevice.Viewport.Height - 120);
            feedbackColor = Color.White;
        }

        /// <summary>
        /// Must be called once before any level draws, since BackgroundBatch, every static texture
        /// and the score number format are null until it runs.
        /// </summary>
        public static void LoadContent(Peldaro in_game)
        {
            BackgroundBatch = new SpriteBatch(in_game.graphics.GraphicsDevice);
            textureWhite = in_game.Content.Load<Texture2D>("Images/LevelCompleted");
            textureRainbowBG_HD = in_game.Content.Load<Texture2D>("Images/RainbowBGHD");
            deathBasic = in_game.Content.Load<Texture2D>("Images/DeathBasic");
            textureContinue = in_game.Content.Load<Texture2D>("Images/Continue");
            texturePause = in_game.Content.Load<Texture2D>("Images/Paused");
            texScoreHighest = in_game.Content.Load<Texture2D>("Images/NewHighscore");
            texScoreTop5 = in_game.Content.Load<Texture2D>("Images/NewScoreTopFive");
            texScoreNormal = in_game.Content.Load<Texture2D>("Images/NewScore");
            texTrialTimeOver = in_game.Content.Load<Texture2D>("Images/TrialTimeIsUp");
            texTrialBuyMe = in_game.Content.Load<Texture2D>("Images/TrialBuyGame");
            texturePos = new Rectangle(0, 0, in_game.graphics.GraphicsDevice.Viewport.Width, in_game.graphics.GraphicsDevice.Viewport.Height);
            // The continue prompt is 550 x 69 px. On a 1280 x 720 viewport it lands at (350, 540),
            // 180 px below the vertical centre.
            texContinuePos = new Rectangle((int)(in_game.graphics.GraphicsDevice.Viewport.Width / 2f - 290), (int)(in_game.graphics.GraphicsDevice.Viewport.Height / 2 + 180), 550, 69);
            // Centred horizontally at 459 px wide. On 1280 x 720, 640 - 229.5 = 410.5 truncates to
            // x 410, and y is 460.
            texTrialBuyMePos = new Rectangle((int)(in_game.graphics.GraphicsDevice.Viewport.Width / 2f - (459 / 2f)), (int)(in_game.graphics.GraphicsDevice.Viewport.Height / 2 + 100), 459, 100);
            textureScoreSheet = in_game.Content.Load<Texture2D>("Images/scoresheet");
            // A 600 x 150 score sheet centred horizontally and placed 160 px above the bottom
            // edge: (340, 560) on 1280 x 720.
            textureScorePos = new Rectangle((int)(in_game.graphics.GraphicsDevice.Viewport.Width / 2 - (600 / 2)), (int)(in_game.graphics.GraphicsDevice.Viewport.Height - 160), 600, 150);
            colorWhite = Color.White;
            cultureInfoEnglish = CultureInfo.CreateSpecificCulture("en-GB");
            // An empty currency symbol with "C0" leaves only a grouped whole number, and the
            // apostrophe replaces the usual comma between groups.
            cultureInfoEnglish.NumberFormat.CurrencySymbol = "";
            cultureInfoEnglish.NumberFormat.CurrencyGroupSeparator = "'";
        }

        public virtual void StartLevel()
        {
            // Resets the timers and the pending score feedback so that the 350 ms intro guard, the
            // trial limit and the half-second feedback tick all start from zero for this run.
            timeSinceStart = TimeSpan.Zero;
            timeRunning = TimeSpan.Zero;
            timeCurrentAccumulate = TimeSpan.Zero;
            nbPointsInAccumulator = 0;
            // Reset ship's posiotion
            foreach (Contestant currentContestant in myGame.myWorld)
            {
                // Every contestant is placed at the level's spawn point, so in multiplayer all
                // ships start at the same position unless a level overrides GetShipSpawnPoint.
                currentContestant.mySpaceShip.SetPosition(GetShipSpawnPoint());
                currentContestant.mySpaceShip.Restart();
            }
            nbBonusTaken = 0;
            // These static pools live outside the level's lists, so they have to be emptied here
            // or entities from the previous run would keep updating and drawing.
            Wanderer.RemoveAllWandererFromWorld();
            WandereringEye.RemoveAllWandererFromWorld();
            WeaponBasic.RemoveAllBulletFromWorld();
            GlowingCloud.RemoveAllGlowingCloudsFromWorld();
            RynthExplosion.RemoveAllRynthExplosionsFromWorld();
            FallingRock.RemoveAllFallingRockFromWorld();
            Shockwave.RemoveAllShockwaveFromWorld();
        }

        /// <summary>
        /// Lays out a 1920 x 1080 pixel play area at 25 px per unit, which gives 76.8 x 43.2 units
        /// centred on the origin with the bottom-left corner at (-38.4, -21.6). It then adds the
        /// rainbow background quad, a ring of weakened clouds around the edges and a one-unit wall
        /// on each side.
        /// </summary>
        public virtual void BuildHDLevel()
        {
            // Create a 1920x1080 level (remember, we're using the unit vector3, so convert back into pixels)
            float sizeX = 1920;
            // 1920 / 25 = 76.8 and 1080 / 25 = 43.2.
            float sizeY = 1080;
            sizeX = sizeX / 25;
            sizeY = sizeY / 25;
            Size.X = sizeX;
            Size.Y = sizeY;
            Center = new Vector3(0, 0, 0);
            BottomLeftcorner.X = -(Size.X / 2);
            BottomLeftcorner.Y = -(Size.Y / 2);

            // Setting safe zone pos & size
            BottomLeftCornerSafe = BottomLeftcorner + new Vector3(safeZone, safeZone, 0f);
            // With safeZone 10 the safe corner is (-28.4, -11.6, 0) and the safe size is 56.8 x
            // 23.2; the Z of the safe corner stays 0.
            SizeSafe = Size - 2 * new Vector2(safeZone);

            // A single background quad spans exactly the full play area, not the safe zone.
            QuadEffect firstQuadEffect = new QuadEffect(myGame, BottomLeftcorner, Size, textureRainbowBG_HD, false);
            allQuadEffect.Add(firstQuadEffect);

            {
                // Creating Clouds
                int damageDivider = 10;
                
                // Cloud columns sit at fractional grid indices outside the area. On a 7 x 3 grid a
                // tile is about 10.97 x 14.4, so index 0.15 (offset -0.85 tiles) puts the centre
                // at x -42.24, about 3.8 units left of the edge, and rows 3, 2 and 1 give y -14.4,
                // 0 and 14.4. Each cloud's DamagePerSecToShip is reduced to a tenth through
                // damageDivider.
                Vector3 newPos = GetPositionOnGrid(7, 3, 0.15f, 3);
                // The 1.2 factor makes each cloud 13.17 x 17.28, wider than a tile, so
                // neighbouring clouds overlap and the inner side reaches about 2.7 units into the
                // play area.
                Vector2 newSize = 1.2f * GetSizeFromGrid(7, 3);
                float squishFactor = 0.85f;
                GlowingCloud myCloud1 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud1.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud1);
                newPos = GetPositionOnGrid(7, 3, 0.15f, 2);
                GlowingCloud myCloud2 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud2.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud2);
                newPos = GetPositionOnGrid(7, 3, 0.15f, 1);
                GlowingCloud myCloud3 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud3.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud3);

                // Index 7.85 mirrors 0.15: the offset of 6.85 tiles gives x 42.24 for the
                // right-hand column.
                newPos = GetPositionOnGrid(7, 3, 7.85f, 3);
                myCloud1 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud1.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud1);
                newPos = GetPositionOnGrid(7, 3, 7.85f, 2);
                myCloud2 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud2.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud2);
                newPos = GetPositionOnGrid(7, 3, 7.85f, 1);
                myCloud3 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud3.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud3);

                // The top and bottom rows use a 5 x 7 grid of 15.36 x 6.17 tiles. Columns 1 to 5
                // centre at x -30.72, -15.36, 0, 15.36 and 30.72, and row index 7.85 centres at y
                // -23.76, just below the bottom edge at -21.6.
                newSize = 1.2f * GetSizeFromGrid(5, 7);
                newPos = GetPositionOnGrid(5, 7, 1, 7.85f);
                myCloud1 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud1.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud1); 
                newPos = GetPositionOnGrid(5, 7, 2, 7.85f);
                myCloud1 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud1.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud1);
                newPos = GetPositionOnGrid(5, 7, 3, 7.85f);
                myCloud1 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud1.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud1);
                newPos = GetPositionOnGrid(5, 7, 4, 7.85f);
                myCloud1 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud1.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud1);
                newPos = GetPositionOnGrid(5, 7, 5, 7.85f);
                myCloud1 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud1.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud1);

                // Row index 0.15 gives y 23.76, the same distance above the top edge at 21.6.
                newPos = GetPositionOnGrid(5, 7, 1, 0.15f);
                myCloud1 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud1.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud1);
                newPos = GetPositionOnGrid(5, 7, 2, 0.15f);
                myCloud1 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud1.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud1);
                newPos = GetPositionOnGrid(5, 7, 3, 0.15f);
                myCloud1 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud1.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud1);
                newPos = GetPositionOnGrid(5, 7, 4, 0.15f);
                myCloud1 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud1.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud1);
                newPos = GetPositionOnGrid(5, 7, 5, 0.15f);
                myCloud1 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud1.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud1);
                
                // On a 7 x 7 grid, indices 0 and 8 sit one tile outside the grid, so these three
                // clouds land at about (-43.9, 24.7), (-43.9, -24.7) and (43.9, 24.7): top-left,
                // bottom-left and top-right. The size is reassigned after the first position; that
                // order is fine because a position does not depend on the size.
                newPos = GetPositionOnGrid(7, 7, 0, 0);
                newSize = 1.2f * GetSizeFromGrid(7, 7);
                myCloud1 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud1.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud1);
                newPos = GetPositionOnGrid(7, 7, 0, 8);
                myCloud1 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud1.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud1);
                newPos = GetPositionOnGrid(7, 7, 8, 0);
                myCloud1 = new GlowingCloud(myGame, newPos, newSize, squishFactor);
                myCloud1.DamagePerSecToShip /= damageDivider;
                allClouds.Add(myCloud1);
            }
            
            // Creating some walls on all sides
            Color wallColor = new Color(255, 255, 255, 100);
            {
                // Bottom strip one unit thick at y = BottomLeftcorner.Y - 1 = -22.6, starting at x
                // -39.4 and Size.X + 2 = 78.8 wide, so it also spans the columns taken by the side
                // walls.
                Vector3 pos = new Vector3(BottomLeftcorner.X - 1, BottomLeftcorner.Y - 1, 0);
                Wall newWall = new Wall(myGame, pos, new Vector2(Size.X + 2, 1), wallColor);
                allWalls.Add(newWall);
            }
            {
                // Top strip placed directly above the area at y = -21.6 + 43.2 = 21.6.
                Vector3 pos = new Vector3(BottomLeftcorner.X - 1, BottomLeftcorner.Y + Size.Y, 0);
                Wall newWall = new Wall(myGame, pos, new Vector2(Size.X + 2, 1), wallColor);
                allWalls.Add(newWall);
            }
            {
                // Side walls are only Size.Y tall; the top and bottom strips cover the corners.
                Vector3 pos = new Vector3(BottomLeftcorner.X - 1, BottomLeftcorner.Y, 0);
                Wall newWall = new Wall(myGame, pos, new Vector2(1, Size.Y), wallColor);
                allWalls.Add(newWall);
            }
            {
                Vector3 pos = new Vector3(BottomLeftcorner.X + Size.X, BottomLeftcorner.Y, 0);
                Wall newWall = new Wall(myGame, pos, new Vector2(1, Size.Y), wallColor);
                allWalls.Add(newWall);
            }
        }

        /// <summary>
        /// Overview camera point, 70 units straight up the Z axis from Center. Update moves the
        /// camera there when the intro is dismissed.
        /// </summary>
        public Vector3 GetCameraShowLevelHDPosition()
        {
            return Center + 70.0f * Vector3.UnitZ;
        }

        /// <summary>
        /// Builds a fixed square arena: a white wall cage, a 3 x 3 grid of colour-gradient ground
        /// tiles, and bounds set one unit inside the ground.
        /// </summary>
        public virtual void BuildSquareLevel()
        {
            // Wall - cage
            {
                // The cage spans x -21 to 21 and y -16 to 21. The side walls start at y -15 so
                // they do not overlap the bottom strip.
                Vector3 pos = new Vector3(-21, -16, 0);
                Wall newWall = new Wall(myGame, pos, new Vector2(42, 1), Color.White);
                allWalls.Add(newWall);
            }
            {
                Vector3 pos = new Vector3(-21, 20, 0);
                Wall newWall = new Wall(myGame, pos, new Vector2(42, 1), Color.White);
                allWalls.Add(newWall);
            }
            {
                Vector3 pos = new Vector3(-21, -15, 0);
                Wall newWall = new Wall(myGame, pos, new Vector2(1, 35), Color.White);
                allWalls.Add(newWall);
            }
            {
                Vector3 pos = new Vector3(20, -15, 0);
                Wall newWall = new Wall(myGame, pos, new Vector2(1, 35), Color.White);
                allWalls.Add(newWall);
            }
            // Ground - 38/33
            Vector2 groundSize = new Vector2(13.3333333f, 11.666667f);
            // Three tiles of 13.333 x 11.667 cover x -20 to 20 and y -15 to 20, a 40 x 35 ground.
            // The play area below is inset by one unit on every side, giving a 38 x 33 area from
            // (-19, -14).
            Vector3 groundPos = new Vector3(-20, -15, 0);
            Center = new Vector3(0, 0, 0);
            BottomLeftcorner.X = groundPos.X + 1;
            BottomLeftcorner.Y = groundPos.Y + 1;
            Size.X = 38;
            Size.Y = 33;
            // Each tile is given four colours, and adjacent tiles reuse colours along their shared
            // side so the gradient carries across the seams.
            allGrounds.Add(new Ground(myGame, groundPos, groundSize, Color.Green, Color.Blue, Color.Yellow, Color.Green));
            allGrounds.Add(new Ground(myGame, new Vector3(groundPos.X + groundSize.X, groundPos.Y, groundPos.Z), groundSize, Color.Blue, Color.Indigo, Color.Green, Color.Blue));
            allGrounds.Add(new Ground(myGame, new Vector3(groundPos.X + 2 * groundSize.X, groundPos.Y, groundPos.Z), groundSize, Color.Indigo, Color.Violet, Color.Blue, Color.Indigo));
            allGrounds.Add(new Ground(myGame, new Vector3(groundPos.X, groundPos.Y + groundSize.Y, groundPos.Z), groundSize, Color.Yellow, Color.Green, Color.Orange, Color.Yellow));
            allGrounds.Add(new Ground(myGame, new Vector3(groundPos.X + groundSize.X, groundPos.Y + groundSize.Y, groundPos.Z), groundSize, Color.Green, Color.Blue, Color.Yellow, Color.Green));
            allGrounds.Add(new Ground(myGame, new Vector3(groundPos.X + 2 * groundSize.X, groundPos.Y + groundSize.Y, groundPos.Z), groundSize, Color.Blue, Color.Indigo, Color.Green, Color.Blue));
            allGrounds.Add(new Ground(myGame, new Vector3(groundPos.X, groundPos.Y + 2 * groundSize.Y, groundPos.Z), groundSize, Color.Orange, Color.Yellow, Color.Red, Color.Orange));
            allGrounds.Add(new Ground(myGame, new Vector3(groundPos.X + groundSize.X, groundPos.Y + 2 * groundSize.Y, groundPos.Z), groundSize, Color.Yellow, Color.Green, Color.Orange, Color.Yellow));
            allGrounds.Add(new Ground(myGame, new Vector3(groundPos.X + 2 * groundSize.X, groundPos.Y + 2 * groundSize.Y, groundPos.Z), groundSize, Color.Green, Color.Blue, Color.Yellow, Color.Green));

            // Setting safe zone pos & size
            BottomLeftCornerSafe = BottomLeftcorner + new Vector3(safeZone);
            // new Vector3(safeZone) sets all three components, so here the safe corner is (-9, 4,
            // 10) with a size of 18 x 13. The grid and random-position helpers read only its X and
            // Y.
            SizeSafe = Size - 2 * new Vector2(safeZone);
        }

        /// <summary>
        /// Returns the centre of a tile in the safe area. Indices start at 1, X counts from the
        /// left and Y counts from the top, and Z is always 0. In the HD safe area a 2 x 2 grid has
        /// 28.4 x 11.6 tiles, so tile (1, 1) centres at (-14.2, 5.8).
        /// </summary>
        public Vector3 GetPositionOnGridSafe(int gridSizeX, int gridSizeY, int wantedGridIndexX, int wantedGridIndexY)
        {
            float tileSizeX = SizeSafe.X / gridSizeX;
            float tileSizeY = SizeSafe.Y / gridSizeY;
            wantedGridIndexX = wantedGridIndexX - 1;
            wantedGridIndexY = wantedGridIndexY - 1;
            Vector3 posToreturn = new Vector3(BottomLeftCornerSafe.X + (tileSizeX / 2) + (wantedGridIndexX * tileSizeX), BottomLeftCornerSafe.Y + SizeSafe.Y - (tileSizeY / 2) - (wantedGridIndexY * tileSizeY), 0);
            return posToreturn;
        }

        /// <summary>
        /// Size of one tile when the safe area is split into gridSizeX x gridSizeY; a zero count
        /// gives an infinite size rather than an exception, since the division is floating point.
        /// </summary>
        public Vector2 GetSizeFromGridSafe(int gridSizeX, int gridSizeY)
        {
            return new Vector2(SizeSafe.X / gridSizeX, SizeSafe.Y / gridSizeY);
        }


        /// <summary>
        /// Same tile-centre calculation over the full area, but with float indices, so fractional
        /// or out-of-range values such as 0.15 or 8 place things between tiles or outside the area.
        /// In the HD level, grid 7 x 3 with index (4, 2) gives (0, 0).
        /// </summary>
        public Vector3 GetPositionOnGrid(int gridSizeX, int gridSizeY, float wantedGridIndexX, float wantedGridIndexY)
        {            
            float tileSizeX = Size.X / gridSizeX;
            float tileSizeY = Size.Y / gridSizeY;
            wantedGridIndexX = wantedGridIndexX - 1.0f;
            wantedGridIndexY = wantedGridIndexY - 1.0f;
            Vector3 posToreturn = new Vector3(BottomLeftcorner.X + (tileSizeX / 2) + (wantedGridIndexX * tileSizeX), BottomLeftcorner.Y + Size.Y - (tileSizeY / 2) - (wantedGridIndexY * tileSizeY), 0);
            return posToreturn;
        }

        /// <summary>
        /// Paired with GetPositionOnGrid: multiplying this by more than 1 makes neighbouring
        /// objects overlap.
        /// </summary>
        public Vector2 GetSizeFromGrid(int gridSizeX, int gridSizeY)
        {
            return new Vector2(Size.X / gridSizeX, Size.Y / gridSizeY);
        }

        protected void CreateSimpleBonusSpawner()
        {
            // Create Spawn Zone
            SpawnerZone newSpawn = new SpawnerZone(myGame, this, BottomLeftcorner, Size, SpawnerZone.SpawnType.ShadowBonus, 0);
            // At most 9 bonuses over the full area (not the safe zone), with 2 seconds between
            // spawns.
            newSpawn.maxSpawn = 9;
            newSpawn.TimeBetweenSpawns = new TimeSpan(0, 0, 2);
            allSpawnZone.Add(newSpawn);
        }

        protected void CreateBonusSpawnerFastAnywhere(int maxBonus, int timeInSecBetweenSpawns)
        {
            // Create Spawn Zone
            SpawnerZone newSpawn = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.ShadowBonusAnywhere, 0);
            // Uses the safe rectangle, so bonuses stay at least safeZone units away from the
            // walls. new TimeSpan(0, 0, s) takes whole seconds only.
            newSpawn.maxSpawn = maxBonus;
            newSpawn.TimeBetweenSpawns = new TimeSpan(0, 0, timeInSecBetweenSpawns);
            allSpawnZone.Add(newSpawn);
        }

        protected void CreateBonusSpawnerInCircleAroundCenter(int timeInSecBetweenSpawn, int maxBonus, float distFromCenter)
        {
            // Create Spawn Zone
            SpawnerZone newSpawn = new SpawnerZone(myGame, this, BottomLeftcorner, Size, SpawnerZone.SpawnType.ShadowBonusAroundCenterFixed, 0);
            // The parameter order here is time first, then count, unlike the other spawner
            // helpers, which take the count first.
            newSpawn.distFromCenter = distFromCenter;
            newSpawn.maxSpawn = maxBonus;
            newSpawn.TimeBetweenSpawns = new TimeSpan(0, 0, timeInSecBetweenSpawn);
            allSpawnZone.Add(newSpawn);
        }

        protected void CreateBonusSpawnerAroundShip(int maxBonus, int timeBetweenSpawns)
        {
            // Create Spawn Zone
            SpawnerZone newSpawn = new SpawnerZone(myGame, this, BottomLeftcorner, Size, SpawnerZone.SpawnType.ShadowBonusAroundShip, 0);
            // The area passed is the full level, while the spot near the ship is chosen by the
            // spawn type inside SpawnerZone.
            newSpawn.maxSpawn = maxBonus;
            newSpawn.TimeBetweenSpawns = new TimeSpan(0, 0, timeBetweenSpawns);
            allSpawnZone.Add(newSpawn);
        }

        #region Dispose
        /// <summary>
        /// Dispose(false) does nothing, because every cleanup step is inside the disposing branch.
        /// </summary>
        ~LevelBase()
        {
            Dispose(false);
        }
        /// <summary>
        /// Besides the usual dispose pattern this forces a full garbage collection, which blocks
        /// for as long as the collection takes. Update calls it just before CreateNextLevel on the
        /// same instance.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.Collect();
        }
        /// <summary>
        /// Disposes every owned entity and then clears the lists, so a second call loops over empty
        /// lists, although it still destroys every shadow and detaches every Rynth again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing) // cleanup managed objects by calling their dispose methods
            {
                // ONLY Dispose the walls, bonus, etc
                foreach (Wall wall in allWalls)
                    wall.Dispose();
                // Each entity is disposed before its list is cleared, so no entity is dropped from
                // a list without having been disposed.
                foreach (Ground ground in allGrounds)
                    ground.Dispose();
                foreach (ShadowBonus bonus in allBonus)
                    bonus.Dispose();
                foreach (QuadEffect quadEffect in allQuadEffect)
                    quadEffect.Dispose();
                foreach (SpawnerZone spawnZone in allSpawnZone)
                    spawnZone.Dispose();
                foreach (Shelter shelter in allShelter)
                    shelter.Dispose();
                foreach (GlowingCloud cloud in allClouds)
                    cloud.Dispose();
                allClouds.Clear();
                allShelter.Clear();
                allSpawnZone.Clear();
                allQuadEffect.Clear();
                allBonus.Clear();
                allWalls.Clear();
                allGrounds.Clear();
                // ShadowManager and the ship attachments are shared with the rest of the game, so
                // these calls also remove shadows and Rynth that this level did not create.
                ShadowManager.Get().DestroyAllShadows();
                foreach (Contestant currentContestant in myGame.myWorld)
                {
                    currentContestant.mySpaceShip.DetachAllRynth();
                }
            }
        }

        /// <summary>
        /// Same cleanup as Dispose(true) but without SuppressFinalize or a forced collection,
        /// leaving the instance usable. Update calls it just before StartLevel on a restart after a
        /// death or when the trial time runs out.
        /// </summary>
        public virtual void DisposeForRestart()
        {
            // ONLY Dispose the walls, bonus, etc
            foreach (Wall wall in allWalls)
                wall.Dispose();
            // The disposal order matches Dispose(bool) entry for entry.
            foreach (Ground ground in allGrounds)
                ground.Dispose();
            foreach (ShadowBonus bonus in allBonus)
                bonus.Dispose();
            foreach (QuadEffect quadEffect in allQuadEffect)
                quadEffect.Dispose();
            foreach (SpawnerZone spawnZone in allSpawnZone)
                spawnZone.Dispose();
            foreach (Shelter shelter in allShelter)
                shelter.Dispose();
            foreach (GlowingCloud cloud in allClouds)
                cloud.Dispose();
            allClouds.Clear();
            allShelter.Clear();
            allSpawnZone.Clear();
            allQuadEffect.Clear();
            allBonus.Clear();
            allWalls.Clear();
            allGrounds.Clear();
            ShadowManager.Get().DestroyAllShadows();
            foreach (Contestant currentContestant in myGame.myWorld)
            {
                currentContestant.mySpaceShip.DetachAllRynth();
            }
        }

        #endregion

        #region Draw
        /// <summary>
        /// Draw order sets the layering: ground, walls, quad effects, bonuses, then shelters queued
        /// for the blend pass, then the static entity pools, the level's own clouds, and the HUD
        /// last on top.
        /// </summary>
        public virtual void Draw()
        {
            // Basic version
            foreach (Ground ground in allGrounds)
                ground.Draw();
            // Walls are drawn after the ground so the cage outline stays visible over the tiles.
            foreach (Wall wall in allWalls)
                wall.Draw();
            foreach (QuadEffect quadEffect in allQuadEffect) // Ground effect are different from effect
                quadEffect.Draw();
            foreach (ShadowBonus bonus in allBonus)
                bonus.Draw();
            foreach (Shelter shelter in allShelter)
                shelter.addToBlendDrawingList();
            Wanderer.DrawAllWanderer();
            WandereringEye.DrawAllWanderer();
            GlowingCloud.DrawAllClouds();
            RynthExplosion.DrawAllRynthExplosions();
            FallingRock.DrawAllRocks();
            Shockwave.DrawAllShockwave();
            foreach (GlowingCloud cloud in allClouds)
                cloud.Draw();
            HUD.Get().Draw();
        }

        /// <summary>
        /// Draws the screen-space overlay for the current state only. The fading states read
        /// myGame.scatteringSettings.factor, so their alpha moves in step with the post-process
        /// transition that Update started.
        /// </summary>
        public virtual void DrawAfterPostProcess() // Call after scattering effect has been drawn
        {
            // When a story texture is present it is shown first and the instructions only after
            // IsDisplayedStory becomes true.
            if (myState == LevelState.LevelStarting)
            {
                BackgroundBatch.Begin();
                if (textureStory == null)
                {
                    if (textureInstructions != null)
                        BackgroundBatch.Draw(textureInstructions, texturePos, Color.White);
                }
                else
                {
                    if (IsDisplayedStory)
                        BackgroundBatch.Draw(textureInstructions, texturePos, Color.White);
                    else
                        BackgroundBatch.Draw(textureStory, texturePos, Color.White);
                }
                BackgroundBatch.End();
            }
            else if (myState == LevelState.InstructionsFading)
            {
                // +Fade level Instructions
                float factor = myGame.scatteringSettings.factor;
                // To - Normal
                factor = 1.0f - factor;
                // factor is 1 minus the scattering factor, and values below 0 are set back to 1.
                // With a scattering factor of 0.25 the instructions get alpha 191 (0.75 x 255,
                // truncated) and the continue prompt gets 63, so one fades out as the other fades
                // in.
                if (factor < 0)
                    factor = 1.0f;
                myColor = new Color(255, 255, 255, (byte)(factor * 255));
                BackgroundBatch.Begin();
                if (textureInstructions != null)
                    BackgroundBatch.Draw(textureInstructions, texturePos, myColor);
                BackgroundBatch.End();
                // -Fade level Instructions

                // Fade continue
                texContinueColor = new Color(255, 255, 255, (byte)((1.0f - factor) * 255));
                // The continue prompt, the score sheet and the "Best" line all share the same
                // rising alpha.
                BackgroundBatch.Begin();
                BackgroundBatch.Draw(textureContinue, texContinuePos, texContinueColor);

                BackgroundBatch.End();
                DrawScores(texContinueColor);
                if (LoadSaveManager.allScores != null)
                    DrawInBottomCenterSmall("Best: " + GetDrawableScore(LoadSaveManager.allScores.GetHighScore(this.ChallengeType)), texContinueColor);
            }
            else if (myState == LevelState.LevelFadingToWhiteStep2)
            {
                // +Fade Color
                float factor = (float)Math.Min(1.0f, Math.Pow(myGame.scatteringSettings.factor, 6)); // Fade in Color when it's around 0.2
                // Reset force
                if (factor >= 1.0f && IsJustEnteredStep2)
                {
                    // Raising the factor to the 6th power keeps the overlay near transparent until
                    // late: 0.8 gives 0.262, or alpha 66. If the first frame of step 2 is already
                    // fully opaque, it is forced to 0 once so the white does not appear at full
                    // strength immediately.
                    IsJustEnteredStep2 = false;
                    factor = 0.0f;
                }
                myColor = new Color(255, 255, 255, (byte)(factor * 255));

                // Only a normal finish draws the white sheet. A death shows the score banner and,
                // in trial mode, the buy prompt, while the trial-limit fade draws nothing at this
                // step.
                if (myFadeState == FadeState.FadeToStartNormal)
                {
                    BackgroundBatch.Begin();
                    BackgroundBatch.Draw(textureWhite, texturePos, myColor);
                    BackgroundBatch.End();
                }
                else if (myFadeState == FadeState.FadeToStartAfterDeath)
                {
                    // DrawTextureScore reads latestScore and latestScoreType, which
                    // OnContestantDeath has just updated through AddScore.
                    DrawTextureScore();
                    if (Guide.IsTrialMode)
                    {
                        BackgroundBatch.Begin();
                        BackgroundBatch.Draw(texTrialBuyMe, texTrialBuyMePos, myColor);
                        BackgroundBatch.End();
                    }
                }
            }
            else if (myState == LevelState.DisplayTrialTimeLimit)
            {
                // Uses myColor as the last step-2 frame left it.
                BackgroundBatch.Begin();
                BackgroundBatch.Draw(texTrialTimeOver, texturePos, myColor);
                BackgroundBatch.End();
            }
            else if (myState == LevelState.DisplayScoreAndWaitInput)
            {
                // Shows the same score banner as the after-death fade, so the screen stays
                // unchanged when the fade settles.
                DrawTextureScore();
                if (Guide.IsTrialMode)
                {
                    BackgroundBatch.Begin();
                    BackgroundBatch.Draw(texTrialBuyMe, texTrialBuyMePos, myColor);
                    BackgroundBatch.End();
                }
            }
            else if (myState == LevelState.DisplayDeathMessageAndWaitInput)
            {
                // The death screen pairs the full-screen image with the stored high-score list for
                // this ChallengeType.
                BackgroundBatch.Begin();
                BackgroundBatch.Draw(deathBasic, texturePos, myColor);
                BackgroundBatch.End();
                DrawScoreWhenGameOver(myColor, ChallengeType);
            }
            else if (myState == LevelState.CameraShowingLevel)
            {
                // The prompt is drawn fully opaque here, while texContinueColor keeps the alpha
                // that CameraMovingToShip starts fading from.
                BackgroundBatch.Begin();
                BackgroundBatch.Draw(textureContinue, texContinuePos, colorWhite);

                BackgroundBatch.End();
                DrawScores(colorWhite);
                if (LoadSaveManager.allScores != null)
                    DrawInBottomCenterSmall("Best: " + GetDrawableScore(LoadSaveManager.allScores.GetHighScore(this.ChallengeType)), colorWhite);
            }
            else if (myState == LevelState.CameraMovingToShip)
            {
                // Decrease
                float alpha = texContinueColor.A;
                // Clamped at 0 because casting a negative value to byte would wrap around and make
                // the prompt reappear.
                float targetAlpha = alpha - 8;
                if (targetAlpha < 0)
                    targetAlpha = 0;
                texContinueColor = new Color(255, 255, 255, (byte)targetAlpha);

                BackgroundBatch.Begin();
                BackgroundBatch.Draw(textureContinue, texContinuePos, texContinueColor);

                BackgroundBatch.End();
                DrawScores(colorWhite); 
                if (LoadSaveManager.allScores != null)
                    DrawInBottomCenterSmall("Best: " + GetDrawableScore(LoadSaveManager.allScores.GetHighScore(this.ChallengeType)), colorWhite);
            }
            else if (myState == LevelState.LevelPaused)
            {
                // Update handles input while paused; this only draws the pause image.
                BackgroundBatch.Begin();
                BackgroundBatch.Draw(texturePause, texturePos, colorWhite);
                BackgroundBatch.End();
            }
            else if (myState == LevelState.LevelRunning)
            {
                // The running overlay is the score sheet with the multiplier, plus the best score
                // when storage is available.
                DrawScores(colorWhite);
                if (LoadSaveManager.allScores != null)
                    DrawInBottomCenterSmall("Best: " + GetDrawableScore(LoadSaveManager.allScores.GetHighScore(this.ChallengeType)), colorWhite);
            }
        }

        /// <summary>
        /// Mirrors Draw, but bonuses, clouds, eyes and explosions use their debug drawing, quad
        /// effects are queued to BlendManager instead of being drawn, and neither shelters nor the
        /// HUD are drawn.
        /// </summary>
        public virtual void DrawDebug()
        {
            foreach (Ground ground in allGrounds)
                ground.Draw();
            foreach (Wall wall in allWalls)
                wall.Draw();
            foreach (ShadowBonus bonus in allBonus)
                bonus.DrawDebug();
            foreach (QuadEffect quadEffect in allQuadEffect) // Ground effect are different from effect
            {
                BlendManager.Get().addQuadEffectToBlendQueue(quadEffect);
            }
            foreach (GlowingCloud cloud in allClouds)
                cloud.DrawDebug();
            Wanderer.DrawAllWanderer();
            WandereringEye.DrawDebugAllWanderingEye();
            GlowingCloud.DrawDebugAllClouds();
            RynthExplosion.DrawDebugAllRynthExplosions();
            FallingRock.DrawAllRocks();
            Shockwave.DrawAllShockwave();
        }
        #endregion

        #region Update
        /// <summary>
        /// Runs once per frame. Pause handling comes first, then one if-block per state in flow
        /// order, and entity removal last. Several blocks use separate ifs, so a change made
        /// earlier in the frame is acted on later in the same frame: InstructionsFading can become
        /// CameraShowingLevel and react to A at once, and the end of step 2 runs the next screen's
        /// input check straight away.
        /// </summary>
        public virtual void Update(GameTime elapsedTime)
        {
            // Start button : Pause
            if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.Start))
            {
                // Toggles only on the press edge, and only between LevelRunning and LevelPaused;
                // Start does nothing in any other state.
                if (!IsStartPressed)
                {
                    IsStartPressed = true;
                    if (myState == LevelState.LevelPaused)
                    {
                        myState = LevelState.LevelRunning;
                    }
                    else if (myState == LevelState.LevelRunning)
                    {
                        myState = LevelState.LevelPaused;
                        foreach (Contestant currentContestant in myGame.myWorld)
                        {
                            // The engine loop is stopped at once, because ships stop updating
                            // while the level is paused.
                            currentContestant.mySpaceShip.StopMovingSoundNOW();
                        }
                    }
                }
            }
            else
            {
                IsStartPressed = false;
            }

            // The Guide overlay pauses a running level and records that it did. When the overlay
            // closes, only a pause recorded this way switches back to running.
            if (Guide.IsVisible && myState == LevelState.LevelRunning)
            {
                myState = LevelState.LevelPaused;
                foreach (Contestant currentContestant in myGame.myWorld)
                {
                    currentContestant.mySpaceShip.StopMovingSoundNOW();
                }
                IsGuideVisible = true;
            }
            else if (IsGuideVisible && Guide.IsVisible == false
                && myState == LevelState.LevelPaused)
            {
                // Skipped when the player pauses with Start and the Guide then opens and closes,
                // because IsGuideVisible was never set, so the level stays paused.
                IsGuideVisible = false;
                myState = LevelState.LevelRunning;
            }

            // The pause menu is only active while the Guide is hidden. A resumes and B leaves to
            // the main menu without disposing this level.
            if (myState == LevelState.LevelPaused
                && Guide.IsVisible == false)
            {
                // Any pressed : Resume
                if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
                {
                    myState = LevelState.LevelRunning;
                }
                // Any pressed : Quit
                if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.B))
                {
                    StateMainMenu.Get().GetFocus();
                }
            }

            #region STATES
            // - NEW LEVEL STARTING START
            if (myState == LevelState.LevelStarting)
            {
                // Increase time
                timeSinceStart += elapsedTime.ElapsedGameTime;
                // If level started the right time
                if (timeSinceStart.CompareTo(timeBeforeStart) > 0)
                {
                    // Any pressed : Start level
                    if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
                    {
                        // Story
                        if (textureStory != null && IsDisplayedStory == false)
                        {
                            // The first A press on a level with a story only moves from the story
                            // to the instructions, and the second starts the level.
                            if (SoundManager.IsDeployed)
                                SoundManager.Get().PlayClickMenu();
                            IsDisplayedStory = true;
                        }
                        else
                        {
                            // Start Fading Effect
                            myGame.scatteringSettings.ChangeShaderParameters(myGame.scatteringSettings.baseExposure,
                                                myGame.scatteringSettings.baseWeight,
                                                myGame.scatteringSettings.baseDecay,
                                                myGame.scatteringSettings.baseSampleLength,
                                                new TimeSpan(0, 0, 0, 2, 500));
                            // Go to next step
                            myState = LevelState.InstructionsFading;
                            // Three things start together: the scattering effect eases back to its
                            // base values over 2.5 s (InstructionsFading waits for that), the
                            // camera jumps to the overview point, and the ships start warming up.
                            Camera.Get().MoveTo(GetCameraShowLevelHDPosition());
                            if (SoundManager.IsDeployed)
                                SoundManager.Get().PlayClickMenu();
                            // Start ship's engine - Warm up
                            foreach (Contestant currentContestant in myGame.myWorld)
                            {
                                currentContestant.mySpaceShip.StartLevel();
                            }
                        }
                    }
                    // Any pressed : Leave game
                    if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.B))
                    {
                        // From the intro, B goes back to the single-player menu rather than the
                        // main menu.
                        StateSingleMenu.Get().GetFocus();
                    }
                }
            }
            // - NEW LEVEL STARTING END

            // - Fade level Instructions and text and continue START
            if (myState == LevelState.InstructionsFading)
            {
                // OnHold means the 2.5 s transition started above has finished.
                if (myGame.scatteringSettings.myState == ScatteringSettings.SettingState.OnHold)
                {
                    myState = LevelState.CameraShowingLevel;
                }
            }
            if (myState == LevelState.CameraShowingLevel)
            {
                // A dismisses the level overview. With one contestant the camera flies to the ship
                // first; with several it stays on the overview and play starts at once.
                if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
                {
                    if (SoundManager.IsDeployed)
                        SoundManager.Get().PlayClickMenu();
                    if (myGame.myWorld.GetNumberContestant() == 1)
                    {
                        myState = LevelState.CameraMovingToShip;
                        // Target is the main ship's centre raised by DistanceToShip along Z,
                        // reached over 1.5 s.
                        Camera.Get().StartMovingTo(myGame.myWorld.GetMainContestant().mySpaceShip.GetCenter() + Camera.Get().DistanceToShip * Vector3.UnitZ, new TimeSpan(0, 0, 0, 1, 500));
                    }
                    else
                    {
                        myState = LevelState.LevelRunning;
                    }
                }
            }
            if (myState == LevelState.CameraMovingToShip)
            {
                // MoveToSlowly returns false once it has arrived, and only then does play begin.
                if (Camera.Get().MoveToSlowly(elapsedTime) == false) // true is still moving, false otherwise
                    myState = LevelState.LevelRunning;
            }

            // - Fade level Instructions and text AND continue END

            // - Level state START
            if (myState == LevelState.LevelRunning)
            {
                // Accumulates only while running. The trial check therefore counts play time
                // alone, and OnContestantDeath(true) changes the state without stopping the rest
                // of this block for the current frame.
                timeRunning += elapsedTime.ElapsedGameTime;
                if (Guide.IsTrialMode)
                {
                    if (timeRunning.CompareTo(timeTrialRun) > 0)
                        OnContestantDeath(true);
                }

                // The per-level lists are updated first, then the static pools, then the camera.
                foreach (SpawnerZone spawn in allSpawnZone)
                    spawn.Update(elapsedTime);
                foreach (ShadowBonus bonus in allBonus)
                    bonus.Update(elapsedTime);
                foreach (QuadEffect quadEffect in allQuadEffect)
                    quadEffect.Update(elapsedTime);
                foreach (Shelter shelter in allShelter)
                    shelter.Update(elapsedTime);
                foreach (GlowingCloud cloud in allClouds)
                    cloud.Update(elapsedTime);
                Wanderer.UpdateAllWanderer(elapsedTime);
                WandereringEye.UpdateAllWanderer(elapsedTime);
                GlowingCloud.UpdateAllClouds(elapsedTime);               
                RynthExplosion.UpdateAllRynthExplosions(elapsedTime);
                FallingRock.UpdateAllRocks(elapsedTime);
                Shockwave.UpdateAllShockwave(elapsedTime);
                BasicBullet.UpdateBulletParticles(elapsedTime);
                Camera.Get().Update(elapsedTime);
                Vector3 mainShipCenter = myGame.myWorld.GetMainContestant().mySpaceShip.GetCenter();
                // Moves the light-scattering centre to follow the main ship. Normalized screen
                // coordinates in -1..1 are mapped to 0..1 with Y flipped, so a ship at (0.5, -0.5)
                // gives cameraX 0.75 and cameraY 0.75. When the ship is off screen the previous
                // centre is kept.
                Vector2 mainShipScreenPos = Camera.Get().WorldToScreenSpaceNormalized(mainShipCenter);
                if (Math.Abs(mainShipScreenPos.X) <= 1 && Math.Abs(mainShipScreenPos.Y) <= 1)
                {
                    float factor = (mainShipScreenPos.X + 1) / 2;
                    float xCam = (factor);

                    factor = (mainShipScreenPos.Y + 1) / 2;
                    float yCam = 1.0f - (factor);

                    myGame.scatteringSettings.cameraX = xCam;
                    myGame.scatteringSettings.cameraY = yCam;
                }
                // Score added since the last tick is shown as floating text every half second.
                UpdateScoreFromTime(elapsedTime);
            }
            // A separate check, so a finish test that returns true in the same frame as a trial
            // timeout is skipped, because the state has already left LevelRunning.
            if (myState == LevelState.LevelRunning)
            {
                if (isLevelFinished())
                {
                    // Begin Ending
                    myState = LevelState.LevelFadingToWhiteStep1;
                    // Step 1 moves weight and sample length to 0.2 over 0.5 s. A finish always
                    // uses the normal fade, which leads to the next level.
                    myGame.scatteringSettings.ChangeShaderParameters(myGame.scatteringSettings.baseExposure,
                                                       0.2f,
                                                       myGame.scatteringSettings.baseDecay,
                                                       0.2f,
                                                       new TimeSpan(0, 0, 0, 0, 500));
                    myFadeState = LevelBase.FadeState.FadeToStartNormal;

                    foreach (Contestant currentContestant in myGame.myWorld)
                    {
                        currentContestant.mySpaceShip.StopMovingSoundNOW();
                    }
                }
            }

            if (myState == LevelState.LevelFadingToWhiteStep1)
            {
                // Step 2 raises decay to 1.1 over 2.5 s; IsJustEnteredStep2 lets the draw hide one
                // opaque frame at the start of it.
                if (myGame.scatteringSettings.myState == ScatteringSettings.SettingState.OnHold)
                {
                    myState = LevelBase.LevelState.LevelFadingToWhiteStep2;
                    myGame.scatteringSettings.ChangeShaderParameters(myGame.scatteringSettings.baseExposure,
                                                       0.2f,
                                                       1.1f,
                                                       0.2f,
                                                       new TimeSpan(0, 0, 0, 2, 500));
                    IsJustEnteredStep2 = true;
                }
            }
            if (myState == LevelState.LevelFadingToWhiteStep2)
            {
                if (myGame.scatteringSettings.myState == ScatteringSettings.SettingState.OnHold)
                {
                    // Once the fade has settled, what happens next depends on why the level ended.
                    if (myFadeState == LevelBase.FadeState.FadeToStartNormal)
                    {
                        // Start next level
                        if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
                        {
                            // SFX
                            if (SoundManager.IsDeployed)
                                SoundManager.Get().PlayClickMenu();

                            // Go to next level
                            Dispose();
                            // Dispose runs before CreateNextLevel, so the new level is built after
                            // this one's entities, shadows and Rynth are gone. If no next level is
                            // created the world keeps pointing at this emptied level.
                            CreateNextLevel();
                            if (nextLevel != null)
                            {
                                myGame.myWorld.myLevel = nextLevel;
                            }

                            // The score is saved after the switch, and B leaves to the main menu
                            // without loading a next level.
                            LoadSaveManager.Get().SaveScore();
                        }
                        // Any pressed : Leave game
                        if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.B))
                        {
                            StateMainMenu.Get().GetFocus();
                        }
                    }
                    else if (myFadeState == LevelBase.FadeState.FadeToStartAfterDeath)
                    {
                        // Clears and restarts the level and then shows the score banner, saving
                        // the score that OnContestantDeath just added.
                        DisposeForRestart();
                        StartLevel();
                        myState = LevelState.DisplayScoreAndWaitInput;
                        LoadSaveManager.Get().SaveScore();
                    }
                    else if (myFadeState == LevelBase.FadeState.FadeAfterTrialTimeLimit)
                    {
                        // The trial path restarts the same way but does not save.
                        DisposeForRestart();
                        StartLevel();
                        myState = LevelState.DisplayTrialTimeLimit;
                    }
                }
            }

            if (myState == LevelState.DisplayTrialTimeLimit)
            {
                // Start next level
                if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
                {
                    // The post-game screens run as a chain, one A press a screen: trial notice,
                    // then score, then the death sheet with the high-score list, then back to
                    // LevelStarting.
                    myState = LevelState.DisplayScoreAndWaitInput;
                }
                else if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.X))
                {
                    // The player who pressed X is looked up, and the Marketplace opens when that
                    // player is signed in and allowed to buy; otherwise a one-pane, online-only
                    // sign-in is shown.
                    PlayerIndex? trialPlayer = GameStateManager.Get().IsAnyPlayerPressedWithPlayer(Buttons.X);
                    SignedInGamer trialgame = Gamer.SignedInGamers[trialPlayer.Value];
                    if (trialgame != null && trialgame.Privileges.AllowPurchaseContent)
                        Guide.ShowMarketplace(trialPlayer.Value);
                    else
                        Guide.ShowSignIn(1, true);
                }
                // Any pressed : Leave game
                else if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.B))
                {
                    // B on the trial screen leaves to the single-player menu.
                    StateSingleMenu.Get().GetFocus();
                }
            }
            else if (myState == LevelState.DisplayScoreAndWaitInput)
            {
                // Start next level
                if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
                {
                    // Each A press moves one screen forward in the chain. The else-if chain makes
                    // sure only one screen is handled per frame.
                    myState = LevelState.DisplayDeathMessageAndWaitInput;
                }
                // Any pressed : Leave game
                if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.B))
                {
                    StateSingleMenu.Get().GetFocus();
                }
                // X to buy is offered on the score screen only in trial mode, with the same
                // sign-in fallback.
                if (Guide.IsTrialMode)
                {
                    if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.X))
                    {
                        PlayerIndex? trialPlayer = GameStateManager.Get().IsAnyPlayerPressedWithPlayer(Buttons.X);
                        SignedInGamer trialgame = Gamer.SignedInGamers[trialPlayer.Value];
                        if (trialgame != null && trialgame.Privileges.AllowPurchaseContent)
                            Guide.ShowMarketplace(trialPlayer.Value);
                        else
                            Guide.ShowSignIn(1, true);
                    }
                }

            }
            else if (myState == LevelState.DisplayDeathMessageAndWaitInput)
            {
                // Start next level
                if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
                {
                    // Returning to LevelStarting replays the intro. StartLevel already reset
                    // timeSinceStart when the fade settled, so the 350 ms input guard applies
                    // again.
                    myState = LevelState.LevelStarting;
                    // SFX
                    if (SoundManager.IsDeployed)
                        SoundManager.Get().PlayClickMenu();
                }
                // Any pressed : Leave game
                if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.B))
                {
                    StateSingleMenu.Get().GetFocus();
                }
            }
            // - Level state END
            #endregion

            RemoveEntitiesFromWorld();
        }

        /// <summary>
        /// Called on every ship death and on trial timeout. The light centre goes back to
        /// mid-screen, and when nobody is alive or the trial has ended the fade starts and every
        /// ship is restarted. A score entry is added on every call, with nbPoints, play time, the
        /// integer multiplier and the main contestant's player name, even when other contestants
        /// are still alive.
        /// </summary>
        public virtual void OnContestantDeath(bool fromTrialMode)
        {
            // The running block only moves the light centre while the ship is on screen, so it is
            // set back here explicitly for the fade.
            myGame.scatteringSettings.cameraX = 0.5f;
            myGame.scatteringSettings.cameraY = 0.5f;
            // Check if all contestants are dead
            bool IsAnyoneAlive = false;
            // Checks every contestant; a single survivor keeps the level running unless the trial
            // limit was hit.
            foreach (Contestant current in myGame.myWorld)
            {
                if (current.mySpaceShip.IsAlive())
                {
                    IsAnyoneAlive = true;
                }
            }
            // The trial limit ends the run even with ships still alive.
            if (IsAnyoneAlive == false || fromTrialMode == true)
            {
                // Stop everything, RESTART
                myState = LevelState.LevelFadingToWhiteStep1;
                // Uses fixed values instead of the base ones (exposure 0.75, decay 0.85) over 0.5
                // s; the step-1 OnHold check in Update waits for this.
                myGame.scatteringSettings.ChangeShaderParameters(0.75f,
                                               0.2f,
                                               0.85f,
                                               0.2f,
                                               new TimeSpan(0, 0, 0, 0, 500));
                // The fade state chosen here picks which branch runs when step 2 settles.
                if (fromTrialMode)
                    myFadeState = LevelBase.FadeState.FadeAfterTrialTimeLimit;
                else
                    myFadeState = LevelBase.FadeState.FadeToStartAfterDeath;
                // Ships are restarted at once, while the level's entities are only cleared after
                // the fade, in DisposeForRestart.
                foreach (Contestant current in myGame.myWorld)
                {
                    current.mySpaceShip.Restart();
                }
            }
            // SCORE
            if (LoadSaveManager.allScores != null)
                LoadSaveManager.allScores.AddScore(this.ChallengeType, nbPoints, this.timeRunning, (int)Math.Pow(pointsBonusExpo, nbBonusTaken), myGame.myWorld.GetMainContestant().mySpaceShip.shipInput.playerConnectedName);
        }

        /// <summary>
        /// Virtual default: the origin. StartLevel places every ship here.
        /// </summary>
        public virtual Vector3 GetShipSpawnPoint()
        {
            return Vector3.Zero;
        }
        /// <summary>
        /// Virtual default that never finishes, so a level that keeps it only ends through deaths
        /// or the trial limit.
        /// </summary>
        public virtual bool isLevelFinished()
        {
            return false;
        }

        /// <summary>
        /// Virtual default that creates nothing; after a normal finish the world then keeps this
        /// disposed level.
        /// </summary>
        public virtual void CreateNextLevel()
        {

        }

        /// <summary>
        /// A point counts as sheltered when its 3D distance to a shelter's centre is strictly less
        /// than half that shelter's width. For a width of 6, a point 2.9 away is inside and one
        /// exactly 3 away is not. Z differences count toward the distance.
        /// </summary>
        public virtual bool isInsideShelter(Vector3 pointToTest)
        {
            foreach (Shelter currentShelter in allShelter)
            {
                Vector3 centerPos = currentShelter.GetCenter();
                float dist = (centerPos - pointToTest).Length();
                // Only the X size is read, so the test is a sphere or circle around the centre.
                if (dist < currentShelter.GetSize().X / 2) // On circle shelter, the width == height
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Virtual default of zero; the Peepe hooks below also do nothing here.
        /// </summary>
        public virtual int GetPeepeCount()
        {
            return 0;
        }

        public int GetShelterCount()
        {
            return allShelter.Count;
        }

        public virtual void AddNewPeepe(Ennemies.PeepeTheVicious newPeepe)
        {

        }

        /// <summary>
        /// Added shelters are updated, drawn, tested in isLevelFinished overrides and counted from
        /// this list, and removed once they flag RemoveFromWorld.
        /// </summary>
        public void AddNewShelter(Shelter newShelter)
        {
            allShelter.Add(newShelter);
        }

        public virtual void AddNewMiniPeepe(Ennemies.MiniPeepe newMini)
        {

        }

        /// <summary>
        /// Runs at the end of every Update whatever the state, disposing and dropping bonuses and
        /// shelters flagged RemoveFromWorld.
        /// </summary>
        public virtual void RemoveEntitiesFromWorld()
        {
            // Remove already picked up shine
            for (int i = 0; i < allBonus.Count; i++)
            {
                // Disposal comes before removal so the entity is released while it can still be
                // reached.
                if (allBonus[i].RemoveFromWorld)
                {
                    allBonus[i].Dispose();
                    allBonus.RemoveAt(i);
                    // Stepping back keeps the element that slid into slot i from being skipped.
                    i--;
                }
            }
            // Remove shelter
            for (int i = 0; i < allShelter.Count; i++)
            {
                // Same remove-in-place pattern as for bonuses.
                if (allShelter[i].RemoveFromWorld)
                {
                    allShelter[i].Dispose();
                    allShelter.RemoveAt(i);
                    i--;
                }
            }

        }

        /// <summary>
        /// Linear interpolation across the safe rectangle using two uniform values in [0, 1), so
        /// the right and top edges are never returned exactly. In the HD safe area, 0.5 and 0.5
        /// give (0, 0, 0.05). Z is fixed at 0.05.
        /// </summary>
        public virtual Vector3 getRandomPosition()
        {
            // Blinking mini spawn at random position
            float xSpawnVal = (float)randomNumber.NextDouble();
            // Separate random values for X and Y give a uniform spread over the rectangle.
            float ySpawnVal = (float)randomNumber.NextDouble();
            float xGreen = BottomLeftCornerSafe.X * (1 - xSpawnVal) + xSpawnVal * (BottomLeftCornerSafe.X + SizeSafe.X);
            float yGreen = BottomLeftCornerSafe.Y * (1 - ySpawnVal) + ySpawnVal * (BottomLeftCornerSafe.Y + SizeSafe.Y);
            return new Vector3(xGreen, yGreen, 0.05f);
        }

        /// <summary>
        /// Picks a uniform point in a box around the main ship whose half-size on each side is
        /// distToShip, cut short where the safe-area edge is closer. For an HD ship at x -25 with
        /// distToShip 10, the left side is limited to 3.4, so x falls in [-28.4, -15).
        /// </summary>
        public Vector3 getRandomPositionNearShipAlive(float distToShip)
        {
            float xSpawnVal = (float)randomNumber.NextDouble();
            float ySpawnVal = (float)randomNumber.NextDouble();
            Vector3 shipPos = Vector3.Zero;
            shipPos = myGame.myWorld.GetMainContestant().mySpaceShip.GetCenter();
            // The edge distances use Math.Abs, so they are meant for a ship inside the safe area.
            float distestLeftX = Math.Abs(shipPos.X - BottomLeftCornerSafe.X);
            float distestRightX = Math.Abs(shipPos.X - BottomLeftCornerSafe.X - SizeSafe.X);
            float distestTopY = Math.Abs(shipPos.Y - BottomLeftCornerSafe.Y - SizeSafe.Y);
            float distestDownY = Math.Abs(shipPos.Y - BottomLeftCornerSafe.Y);
            // Each side is clamped on its own, so the box is off-centre near walls but never
            // crosses the safe-area edge while the ship is inside it.
            float distLeft = Math.Min(distToShip, distestLeftX);
            float distBottom = Math.Min(distToShip, distestDownY);
            float distRight = Math.Min(distToShip, distestRightX);
            float distTop = Math.Min(distToShip, distestTopY);

            // Corner of the clamped box; width is distLeft + distRight and height is distBottom +
            // distTop.
            Vector2 BottomLeft = new Vector2(shipPos.X - distLeft, shipPos.Y - distBottom);
            float xGreen = BottomLeft.X * (1 - xSpawnVal) + xSpawnVal * (BottomLeft.X + distRight + distLeft);
            float yGreen = BottomLeft.Y * (1 - ySpawnVal) + ySpawnVal * (BottomLeft.Y + distBottom + distTop);
            return new Vector3(xGreen, yGreen, 0);
        }

        #endregion

        #region Bonus
        /// <summary>
        /// Shows the new multiplier above the ship only when its integer part goes up. With an
        /// exponent of 1.5, the second bonus takes 1 to 2 and shows x2, the third shows x3 (3.375),
        /// and the fourth shows x5 (5.06).
        /// </summary>
        public virtual void OnBonusTaken(Vector3 positionTaken)
        {
            // Both values are truncated the same way DrawScores and AddScore do it, so the popup
            // matches the multiplier on the sheet.
            int oldExpo = (int)Math.Pow(pointsBonusExpo, nbBonusTaken);
            nbBonusTaken++;
            int newExpo = (int)Math.Pow(pointsBonusExpo, nbBonusTaken);
            if (newExpo > oldExpo)
            {
                textFeedbackOnShip("x" + newExpo, Color.White, FontDrawer.Get().fontBatchPescaHuge);
            }
        }

        /// <summary>
        /// Centres text horizontally on feedbackPos by moving it back half its measured width; the
        /// Y offset is zeroed so the top stays on feedbackPos.Y.
        /// </summary>
        public void DrawInBottomCenter(string textToWrite, Color color)
        {
            // Reuses the shared sizeXOffset field, so the result is only valid until the next
            // centred draw.
            sizeXOffset = FontDrawer.Get().GetFontSize(textToWrite, FontDrawer.Get().fontBatchPescaBig);
            sizeXOffset.Y = 0;
            FontDrawer.Get().DrawFont(textToWrite, feedbackPos - sizeXOffset / 2, color, FontDrawer.Get().fontBatchPescaBig);
        }

        public void DrawInBottomCenterSmall(string textToWrite, Color color)
        {
            // Measured with the smaller font so the centring matches the font actually drawn.
            sizeXOffset = FontDrawer.Get().GetFontSize(textToWrite, FontDrawer.Get().fontBatchPesca);
            // Subtracting half of -80 moves the text 40 px below feedbackPos, under the big score.
            sizeXOffset.Y = -80; // Dirty but wow tar much font up here
            FontDrawer.Get().DrawPesca(textToWrite, feedbackPos - sizeXOffset / 2, color);
        }

        public void DrawInMultiplierSpot(string multiplier, Color color)
        {
            // Fixed pixel offset to the right of and below the score anchor, where the score sheet
            // keeps the multiplier.
            Vector2 multiplierPos = new Vector2(100, 17);
            FontDrawer.Get().DrawFont(multiplier, feedbackPos + multiplierPos, color, FontDrawer.Get().fontBatchPesca);
        }
        #endregion

        #region Scores
        /// <summary>
        /// Non-negative values, infinity included, are formatted with the grouped style from
        /// LoadContent; NaN gives "--" and any other negative value gives "0".
        /// </summary>
        public static string GetDrawableScore(float scoreToDraw)
        {
            if (scoreToDraw >= 0)
            {
                // "C0" rounds to a whole number, so 99.6 is shown as 100.
                return scoreToDraw.ToString("C0", cultureInfoEnglish);
            }
            else if (scoreToDraw.Equals(float.NaN))
                return "--";
            else
                return "0";
        }
        /// <summary>
        /// The sheet, the score and the multiplier all use the same colour, so one alpha fades them
        /// together.
        /// </summary>
        public void DrawScores(Color alphaColor)
        {
            BackgroundBatch.Begin();
            BackgroundBatch.Draw(textureScoreSheet, textureScorePos, alphaColor);
            BackgroundBatch.End();
            DrawInBottomCenter(GetDrawableScore(nbPoints), alphaColor);
            // The multiplier is truncated, so an exponent of 1.2 after two bonuses (1.44) is shown
            // as x1.
            DrawInMultiplierSpot("x" + (int)Math.Pow(pointsBonusExpo, nbBonusTaken), alphaColor);
        }

        /// <summary>
        /// Lays out the game-over text in black with the alpha of alphaColor: the latest score
        /// centred 50 px above the list, the high-score list ending 40 px right of centre, and the
        /// title list starting 190 px right of centre. Without storage it shows a placeholder line
        /// and no titles.
        /// </summary>
        public void DrawScoreWhenGameOver(Color alphaColor, ScoreSheet.ChallengeType challengeType)
        {
            string sheetSingle;
            if (LoadSaveManager.allScores != null)
                sheetSingle = LoadSaveManager.allScores.GetHighScoreDislayText(challengeType);
            else
                sheetSingle = "No Storage Device Found";
            Vector2 sizeSheet = FontDrawer.Get().GetPescaSize(sheetSingle);
            float sizebetween = 115;
            float offsetFromCenter = 75;
            // The right edge of the list falls at Width / 2 - 75 + 115, which is 40 px past
            // centre; on 720 px height the list top is at y 310.
            Vector2 sheetPos = new Vector2(myGame.GraphicsDevice.Viewport.Width / 2.0f - sizeSheet.X - offsetFromCenter + sizebetween, myGame.GraphicsDevice.Viewport.Height / 2.0f - 50);
            Color colorSheet = new Color(Color.Black, alphaColor.A);
            string latestScore = "";
            if (LoadSaveManager.allScores != null)
                latestScore = "- " + GetDrawableScore(LoadSaveManager.allScores.latestScore) + " -";
            // Centred on its measured width in the big font, 50 px above the list.
            Vector2 posScoreSheet = new Vector2(myGame.GraphicsDevice.Viewport.Width / 2.0f - FontDrawer.Get().GetFontSize(latestScore, FontDrawer.Get().fontBatchPescaBig).X / 2, sheetPos.Y - 50);
            FontDrawer.Get().DrawFont(latestScore, posScoreSheet, colorSheet, FontDrawer.Get().fontBatchPescaBig);
            FontDrawer.Get().DrawPesca(sheetSingle, sheetPos, colorSheet);
            string sheetNbPoint;
            if (LoadSaveManager.allScores != null)
                sheetNbPoint = LoadSaveManager.allScores.GetTitleList(challengeType);
            else
                sheetNbPoint = "";
            Vector2 sheetNbPointPos = new Vector2(myGame.GraphicsDevice.Viewport.Width / 2.0f + offsetFromCenter + sizebetween, sheetPos.Y);
            FontDrawer.Get().DrawPesca(sheetNbPoint, sheetNbPointPos, colorSheet);
        }

        /// <summary>
        /// Adds to the total right away; the accumulator only drives the floating "+N" feedback.
        /// </summary>
        public void AddScoreFromTime(float scoreToAdd)
        {
            nbPointsInAccumulator += scoreToAdd;
            nbPoints += scoreToAdd;
        }

        /// <summary>
        /// Feedback tick interval. The accumulator fields are reset in StartLevel so a new run does
        /// not show points from the last one.
        /// </summary>
        TimeSpan timeAccumulateTimePoint = TimeSpan.FromSeconds(0.5);
        TimeSpan timeCurrentAccumulate = TimeSpan.Zero;
        private float nbPointsInAccumulator;
        /// <summary>
        /// Only called while LevelRunning. The tick uses real time rather than game time and fires
        /// on the first frame past 0.5 s, showing everything gathered since the last tick as one
        /// popup.
        /// </summary>
        private void UpdateScoreFromTime(GameTime elapsedTime)
        {
            // ElapsedRealTime keeps counting when game time runs slowly.
            timeCurrentAccumulate += elapsedTime.ElapsedRealTime;
            if (timeCurrentAccumulate.CompareTo(timeAccumulateTimePoint) > 0)
            {
                textFeedbackOnBottom(nbPointsInAccumulator);
                nbPointsInAccumulator = 0;
                timeCurrentAccumulate = TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Zero is skipped so idle ticks show nothing. Gains appear in white with a plus sign and
        /// losses in black, both rounded by "f0".
        /// </summary>
        void textFeedbackOnBottom(float scoreToIncrease)
        {
            if (scoreToIncrease != 0)
            {
                // Starts at the score sheet's top edge, 160 px above the bottom.
                Vector2 bottomCenter = new Vector2(myGame.GraphicsDevice.Viewport.Width / 2f, (float)myGame.GraphicsDevice.Viewport.Height - 160);
                // The angle lies between -0.3 pi and -0.7 pi, so with screen Y pointing down the
                // text rises within about 36 degrees of straight up.
                double angleGoal = -(0.3 * Math.PI + randomNumber.NextDouble() * 0.8 * Math.PI / 2);
                Vector2 angleGoalVec = new Vector2((float)Math.Cos(angleGoal), (float)Math.Sin(angleGoal));
                angleGoalVec.Normalize();
                // Each popup is added as its own game component and runs independently of this
                // level's update.
                if (scoreToIncrease > 0)
                {
                    TextFeedbackFading textFB = new TextFeedbackFading(myGame, bottomCenter, angleGoalVec, TimeSpan.FromSeconds(0.75), 3.5f, Color.White, "+" + scoreToIncrease.ToString("f0"), FontDrawer.Get().fontBatchPescaBig);
                    myGame.Components.Add(textFB);
                }
                else
                {
                    TextFeedbackFading textFB = new TextFeedbackFading(myGame, bottomCenter, angleGoalVec, TimeSpan.FromSeconds(0.75), 3.5f, Color.Black, scoreToIncrease.ToString("f0"), FontDrawer.Get().fontBatchPescaBig);
                    myGame.Components.Add(textFB);
                }
            }
        }


        /// <summary>
        /// Convenience overload that uses the big font.
        /// </summary>
        public void textFeedbackOnShip(string textToWrite, Color color)
        {
            textFeedbackOnShip(textToWrite, color, FontDrawer.Get().fontBatchPescaBig);
        }
        /// <summary>
        /// Anchors the popup at the main ship's shooting point, with a speed of 4 and a life of 0.8
        /// s.
        /// </summary>
        public void textFeedbackOnShip(string textToWrite, Color color, SpriteFont font)
        {
            Vector3 shipPos = myGame.myWorld.GetMainContestant().mySpaceShip.GetShootingPoint();
            Vector2 pos = Camera.Get().WorldToScreenSpaceNormalized(shipPos);
            textFeedbackOnPos(shipPos, textToWrite, 4f, TimeSpan.FromSeconds(0.8), color, font);
        }
        /// <summary>
        /// Convenience overload that uses the big font.
        /// </summary>
        public void textFeedbackOnPos(Vector3 posObject, string textFeedback, float Speed, TimeSpan timeAlive, Color color)
        {
            textFeedbackOnPos(posObject, textFeedback, Speed, timeAlive, color, FontDrawer.Get().fontBatchPescaBig);
        }
        /// <summary>
        /// Converts a world position to pixels and sends the text off in a random direction.
        /// Nothing is shown when the position is off screen.
        /// </summary>
        public void textFeedbackOnPos(Vector3 posObject, string textFeedback, float Speed, TimeSpan timeAlive, Color color, SpriteFont fontToUse)
        {
            Vector2 pos = Camera.Get().WorldToScreenSpaceNormalized(posObject);
            // Only inside the normalized -1..1 box, so no popup is created off screen.
            if (Math.Abs(pos.X) <= 1 && Math.Abs(pos.Y) <= 1)
            {

                // Maps -1..1 to pixels with Y flipped; on 1280 x 720, (0, 0) becomes (640, 360)
                // and (1, 1) becomes (1280, 0).
                float factor = (pos.X + 1) / 2;
                float xSceenPos = (factor) * myGame.GraphicsDevice.Viewport.Width;

                factor = (pos.Y + 1) / 2;
                float ySceenPos = (1.0f - factor) * myGame.GraphicsDevice.Viewport.Height;

                Vector2 textPos = new Vector2(xSceenPos, ySceenPos);
                // Any direction, unlike the bottom feedback, which always rises.
                double angleGoal = randomNumber.NextDouble() * Math.PI * 2;
                Vector2 angleGoalVec = new Vector2((float)Math.Cos(angleGoal), (float)Math.Sin(angleGoal));
                angleGoalVec.Normalize();
                // Starts 2 px along the direction of travel so stacked popups separate at once.
                textPos = textPos + angleGoalVec * 2;
                TextFeedbackFading textFB = new TextFeedbackFading(myGame, textPos, angleGoalVec, timeAlive, Speed, color, textFeedback, fontToUse);
                myGame.Components.Add(textFB);
            }
        }
        #endregion

        #region Draw Textures Score
        /// <summary>
        /// Picks the banner from the type of the latest score: highest, top five, or normal when
        /// storage is missing or the score ranks lower. The banner uses myColor, so it fades with
        /// step 2.
        /// </summary>
        void DrawTextureScore()
        {
            BackgroundBatch.Begin();
            // Null-checked on each test because storage may be missing; in that case the normal
            // banner is drawn.
            if (LoadSaveManager.allScores != null && LoadSaveManager.allScores.latestScoreType == ScoreSheet.LatestScoreType.TopScore)
                BackgroundBatch.Draw(texScoreHighest, texturePos, myColor);
            else if (LoadSaveManager.allScores != null && LoadSaveManager.allScores.latestScoreType == ScoreSheet.LatestScoreType.InTop5)
                BackgroundBatch.Draw(texScoreTop5, texturePos, myColor);
            else
                BackgroundBatch.Draw(texScoreNormal, texturePos, myColor);
            BackgroundBatch.End();
            DrawBigScore();
        }

        /// <summary>
        /// Draws the latest score large near the top, centred on its measured width at y 300.
        /// Without storage the string is empty and nothing is visible.
        /// </summary>
        private void DrawBigScore()
        {
            string scoreStr = "";
            if (LoadSaveManager.allScores != null)
                scoreStr = GetDrawableScore(LoadSaveManager.allScores.latestScore);
            // Centred on the width measured in the huge font, the same font it is drawn with.
            Vector2 posScore = new Vector2(myGame.GraphicsDevice.Viewport.Width / 2.0f - FontDrawer.Get().GetFontSize(scoreStr, FontDrawer.Get().fontBatchPescaHuge).X / 2, 300);
            // Outline score
            Color outlinecolor = Color.Black;
            // The black copy takes myColor's alpha so the shadow fades with the score.
            outlinecolor.A = myColor.A;
            FontDrawer.Get().DrawFont(scoreStr, posScore, outlinecolor, FontDrawer.Get().fontBatchPescaHuge);
            // Writing score
            Vector2 offsetScorePos = new Vector2(-7, -7);
            // The coloured copy is drawn 7 px up and left of the black one, leaving a shadow below
            // and to the right.
            FontDrawer.Get().DrawFont(scoreStr, posScore + offsetScorePos, myColor, FontDrawer.Get().fontBatchPescaHuge);
        }
        #endregion

        /// <summary>
        /// Virtual no-op hook for enemy deaths; this class does not call it.
        /// </summary>
        public virtual void OnEnnemyDead(GameplayObject2D ennemyDead)
        {

        }

    }
}
