/*
 * Builds and runs a level that adds two patrolling GlowingClouds, two TheHalfEyes, a shelter
 * spawner and timed MiniPeepe waves to a five-Rynth ring. StartLevel fills allRynths, allClouds
 * and allHalfEye and registers a SpawnerZone in allSpawnZone. Update advances the three lists and
 * the MiniPeepe timer only while the level is running. The level is finished once nbBonusTaken
 * reaches 50, and CreateNextLevel then switches GameStateManager to GameOver instead of creating
 * another level.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Peldaro.Gameplay;
using Peldaro.Gameplay.Rynth;
using Peldaro.Ennemies;
using Peldaro.GameState;
using System;
using System.Collections.Generic;

namespace Peldaro.Levels
{
    public class Level25 : LevelBase
    {
        public List<BasicRynth> allRynths = new List<BasicRynth>();
        public List<GlowingCloud> allClouds = new List<GlowingCloud>();
        public List<TheHalfEye> allHalfEye = new List<TheHalfEye>();
        
        /// <summary>
        /// Threshold checked by isLevelFinished; reaching exactly 50 is enough.
        /// </summary>
        int nbBonusNecessaryToFinish = 50;

        /// <summary>
        /// Game time since the last MiniPeepe wave. It is counted only while the level is running
        /// and is reset by StartLevel.
        /// </summary>
        TimeSpan timeSinceLastSpawn;
        /// <summary>
        /// Waves come 12 s apart, with nbOfMiniSpawn MiniPeepe in each wave.
        /// </summary>
        TimeSpan timeBetweenMiniSpawn = new TimeSpan(0, 0, 12);
        int nbOfMiniSpawn = 3;

        public Level25(Peldaro in_game) : base(in_game)
        {
            StartLevel();
        }

        public override void StartLevel()
        {
            base.StartLevel();

            BuildHDLevel();

            CreateBonusSpawnerFastAnywhere(10, 1);

            /*
             * CREATION DES RYTHNS
             */
            double angleBetweenRynth = 0;
            // All five Rynths use radius 21, 72 degrees apart from +X. For example, pos3 at 144
            // degrees sits about (-16.99, 12.34, 0) from Center.
            float radiusRynths = 21;
         
            // Créer Rynths à la main.
            Vector3 pos1 = Center + new Vector3((float)(Math.Cos(angleBetweenRynth) * radiusRynths),
                (float)(Math.Sin(angleBetweenRynth) * radiusRynths), 0);
            allRynths.Add(new BlueRynth(myGame, pos1, Vector2.One));
            angleBetweenRynth += 2 * Math.PI / 5;

            Vector3 pos2 = Center + new Vector3((float)(Math.Cos(angleBetweenRynth) * radiusRynths),
               (float)(Math.Sin(angleBetweenRynth) * radiusRynths), 0);
            allRynths.Add(new GreenRynth(myGame, pos2, Vector2.One));
            angleBetweenRynth += 2 * Math.PI / 5;

            Vector3 pos3 = Center + new Vector3((float)(Math.Cos(angleBetweenRynth) * radiusRynths),
              (float)(Math.Sin(angleBetweenRynth) * radiusRynths), 0);
            allRynths.Add(new RedRynth(myGame, pos3, Vector2.One));
            angleBetweenRynth += 2 * Math.PI / 5;

            Vector3 pos4 = Center + new Vector3((float)(Math.Cos(angleBetweenRynth) * radiusRynths),
             (float)(Math.Sin(angleBetweenRynth) * radiusRynths), 0);
            allRynths.Add(new YellowRynth(myGame, pos4, Vector2.One));
            angleBetweenRynth += 2 * Math.PI / 5;

            Vector3 pos5 = Center + new Vector3((float)(Math.Cos(angleBetweenRynth) * radiusRynths),
           (float)(Math.Sin(angleBetweenRynth) * radiusRynths), 0);
            allRynths.Add(new IndigoRynth(myGame, pos5, Vector2.One));

            /*
             * CREATION DES TOURS PATROUILLANTES.
             */

            // J'utilise 3x3 parce que ça me renvoit "1.5 cell" ce qui me sert ici.
            float patrolSpeed = 0.1f;
            // The cloud size is 0.75 times the 3x3 size, so by the note above each cloud is about
            // 1.125 cells across.
            Vector2 cloudSize = 0.75f * GetSizeFromGrid(3,3);
            float squishFactor = 0.6f;
            // Two patrols run between points of the 3x3 grid. Both share speed, size and squish,
            // and each cloud starts at its first point.
            CreateCloudPatrol(GetPositionOnGrid(3,3,0,4), GetPositionOnGrid(3,3,3,1), patrolSpeed, cloudSize, squishFactor);

            CreateCloudPatrol(GetPositionOnGrid(3, 3, 4, 2), GetPositionOnGrid(3, 3, 1, 2), patrolSpeed, cloudSize, squishFactor);

            /*
             * CREATION DES YEUX
             */
            // Deux yeux sur la diagonale dans le coin.
            float angularSpeed = 0.0045f;
            float range = 25;
            float coneWidth = 35;
            float damagePerSec = 0.20f;
            byte alphaChange = 20;
            // The eye at grid (1,1) uses angle -pi/4 and the eye at (3,3) uses 3pi/4. The angles
            // differ by pi, so the two eyes face opposite directions. Both share speed, range,
            // cone, damage and alpha.
            Vector3 eyePos1 = GetPositionOnGrid(3, 3, 1, 1);
            TheHalfEye halfEye1 = new TheHalfEye(myGame, eyePos1, new Vector2(1, 1), 0, angularSpeed, range, coneWidth);
            float angleOfView = -MathHelper.Pi/4f;
            halfEye1.Angle = angleOfView;
            halfEye1.SetRotation(-MathHelper.Pi / 2f, 0, angleOfView);
            halfEye1.DamagePerTickToShadows = damagePerSec;
            halfEye1.changeColor(Color.White, alphaChange);
            allHalfEye.Add(halfEye1);

            Vector3 eyePos2 = GetPositionOnGrid(3, 3, 3, 3);
            TheHalfEye halfEye2 = new TheHalfEye(myGame, eyePos2, new Vector2(1, 1), 0, angularSpeed, range, coneWidth);
            float angleOfView2 = MathHelper.Pi * 3f / 4f;
            halfEye2.Angle = angleOfView2;
            halfEye2.SetRotation(-MathHelper.Pi / 2f, 0, angleOfView2);
            halfEye2.DamagePerTickToShadows = damagePerSec;
            halfEye2.changeColor(Color.White, alphaChange);
            allHalfEye.Add(halfEye2);

            /*
             * APPARITION DES MINI PEEPE
             */

            SpawnerZone safeSpawner = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnShelterLevel6, 0.8f);
            // Sets the shelter zone's spawn interval to 30 s after construction, before the zone
            // is added to allSpawnZone.
            safeSpawner.TimeBetweenSpawns = new TimeSpan(0, 0, 30);
            allSpawnZone.Add(safeSpawner);

            // Reset here so that each start or restart waits a full 12 s before the first wave.
            timeSinceLastSpawn = TimeSpan.Zero;

            // ------------------------------------------------

            /*
             * EXTRA : On charge la texture d'instruction lié au level
             */
            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level25InstructionsHD");
            }
        }

        /// <summary>
        /// Creates one cloud at startPosition and doubles whatever DamagePerSecToShip it starts
        /// with. It then sets the cloud patrolling toward endPosition and stores it in allClouds,
        /// which Update, Draw and both dispose methods walk.
        /// </summary>
        void CreateCloudPatrol(Vector3 startPosition, Vector3 endPosition, float patrolSpeed, Vector2 cloudSize, float squishFactor)
        {
            GlowingCloud cloudPatrol = new GlowingCloud(myGame, startPosition, cloudSize, squishFactor);
            cloudPatrol.DamagePerSecToShip *= 2f;
            cloudPatrol.SetPatrol(startPosition, endPosition, patrolSpeed);
            allClouds.Add(cloudPatrol);
        }

        /// <summary>
        /// Disposes the Rynths, clouds and eyes before clearing their lists, then drops the
        /// instruction texture reference.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Code qui release les elements.
            base.Dispose(disposing);

            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Dispose();
            }
            foreach (GlowingCloud cloud in allClouds)
            {
                cloud.Dispose();
            }
            foreach (TheHalfEye eye in allHalfEye)
            {
                eye.Dispose();
            }
            
            allHalfEye.Clear();
            allClouds.Clear();
            allRynths.Clear();
            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }

        /// <summary>
        /// Keeps textureInstructions, so the null check in StartLevel skips the reload on restart.
        /// </summary>
        public override void DisposeForRestart()
        {
            base.DisposeForRestart();

            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Dispose();
            }

            foreach (GlowingCloud cloud in allClouds)
            {
                cloud.Dispose();
            }
            foreach (TheHalfEye eye in allHalfEye)
            {
                eye.Dispose();
            }
            allHalfEye.Clear();
            allClouds.Clear();
            allRynths.Clear();
        }

        public override void Draw()
        {
            base.Draw();
            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Draw();
            }
            foreach (GlowingCloud cloud in allClouds)
            {
                cloud.Draw();
            }
            foreach (TheHalfEye eye in allHalfEye)
            {
                eye.Draw();
            }
        }

        public override void DrawDebug()
        {
            base.DrawDebug();
            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Draw();
            }
            foreach (GlowingCloud cloud in allClouds)
            {
                cloud.DrawDebug();
            }
            foreach (TheHalfEye eye in allHalfEye)
            {
                eye.DrawDebug();
            }
        }

        public override void Update(GameTime elapsedTime)
        {
            if (myState == LevelState.LevelRunning)
            {
                foreach (BasicRynth rynth in allRynths)
                {
                    rynth.Update(elapsedTime);
                }
                foreach (GlowingCloud cloud in allClouds)
                {
                    cloud.Update(elapsedTime);
                }
                foreach (TheHalfEye eye in allHalfEye)
                {
                    eye.Update(elapsedTime);
                }

                /*
                 * APPARITION DES PETITS PEEPE
                 */
                timeSinceLastSpawn += elapsedTime.ElapsedGameTime;
                // The comparison is strictly greater than 12 s, and the reset drops any leftover
                // time. For example, a frame ending at 12.016 s starts the next count at 0, not at
                // 0.016.
                if (timeSinceLastSpawn.CompareTo(timeBetweenMiniSpawn) > 0)
                {

                    for (int i = 0; i < nbOfMiniSpawn; i++)
                    {
                        // Each of the three MiniPeepe is placed at its own getRandomPosition
                        // result.
                        MiniPeepe.CreateNewMiniPeepeAt(getRandomPosition());
                    }
                    timeSinceLastSpawn = TimeSpan.Zero;
                }
            }
           
            base.Update(elapsedTime);

        }

        public override void RemoveEntitiesFromWorld()
        {
            base.RemoveEntitiesFromWorld();
        }

        public override bool isLevelFinished()
        {
            // C'est la fin du niveau si on prend un x nombre de bonus.
            if (nbBonusTaken >= nbBonusNecessaryToFinish)
            {
                return true;
            }
            return false;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            
            // Instead of setting nextLevel, this switches the game state to GameOver after
            // base.CreateNextLevel.
            GameStateManager.Get().StateGame = GameStateManager.GameState.GameOver;
        }

        public override Vector3 GetShipSpawnPoint()
        {
            // The ship spawns 5 units down Y from Center.
            return Center - 5f * Vector3.UnitY;
        }

        /* 
    * DRAW. Voir LevelBase.
    */
        public override void DrawAfterPostProcess()
        {
            base.DrawAfterPostProcess();
        }
    }
}
