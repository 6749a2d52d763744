/*
 * A level that places five rynths and two half-eyes on the grid and adds an explosion spawner zone
 * over the safe area. The constructor runs StartLevel, so the level is populated as soon as it is
 * built. Update advances the rynths and eyes only while the level is running, then always calls
 * the base update. The level ends once enough bonuses are taken and no rynth reports being in its
 * cell. Dispose and DisposeForRestart both release the owned entities, and only Dispose also drops
 * the instruction texture. CreateNextLevel chains to Level11.
 */
using System;
using System.Collections.Generic;
using Peldaro.Ennemies;
using Peldaro.Gameplay.Rynth;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Gameplay;

namespace Peldaro.Levels
{
    public class Level10 : LevelBase
    {
        /// <summary>
        /// These lists hold the entities this level owns beyond the base class; Draw, Update,
        /// Dispose and the finish check all iterate them.
        /// </summary>
        public List<BasicRynth> allRynths = new List<BasicRynth>();
        public List<TheHalfEye> allHalfEye = new List<TheHalfEye>();

        /// <summary>
        /// isLevelFinished compares this count with nbBonusTaken from the base class.
        /// </summary>
        private int nbBonusNecessaryToFinish = 15;

        public Level10(Peldaro in_game)
            : base(in_game)
        {
            StartLevel();
        }

        public override void StartLevel()
        {
            // Base setup, the level build and the bonus spawner come before any entity is placed.
            base.StartLevel();
            BuildHDLevel();
            CreateSimpleBonusSpawner();

            // The first four rynths share the first two grid arguments and take each combination
            // of 1 and 3 for the last two.
            Vector3 plat1 = GetPositionOnGrid(3, 3, 3f, 3f);
            allRynths.Add(new BlueRynth(myGame, plat1, Vector2.One));

            Vector3 plat2 = GetPositionOnGrid(3, 3, 1f, 1f);
            allRynths.Add(new GreenRynth(myGame, plat2, Vector2.One));

            Vector3 plat3 = GetPositionOnGrid(3, 3, 3f, 1f);
            allRynths.Add(new RedRynth(myGame, plat3, Vector2.One));

            Vector3 plat4 = GetPositionOnGrid(3, 3, 1f, 3f);
            allRynths.Add(new YellowRynth(myGame, plat4, Vector2.One));

            // This position is the midpoint of two grid positions, found by adding them and
            // halving the sum.
            Vector3 plat5 = (GetPositionOnGrid(5, 5, 3f, 4f) + GetPositionOnGrid(5, 5, 3f, 5f)) / 2f;
            allRynths.Add(new IndigoRynth(myGame, plat5, Vector2.One));

            #region halfEye
            Vector3 halfEye1 = GetPositionOnGrid(5, 5, 4, 2);
            Vector2 eyeSize = Vector2.One;
            // All four eyes share these size, oscillation, attack distance and cone values.
            float oscilationSpeed = 0.0055f;
            float coneWidth = 25;
            float distanceForAttack = 18.5f;

            // Four eyes are built and configured, but only halfEye2j and halfEye3j go into
            // allHalfEye, so only those two are updated and drawn; the other two are disposed
            // at once.
            TheHalfEye halfEye1j = new TheHalfEye(myGame, halfEye1, eyeSize, 0, oscilationSpeed, distanceForAttack, coneWidth);
            halfEye1j.Angle = -MathHelper.PiOver2;
            halfEye1j.SetRotation(-MathHelper.PiOver2, 0, halfEye1j.Angle);
            halfEye1j.DamagePerTickToShadows = 0.05f;
            halfEye1j.changeColor(Color.White, 55);

            Vector3 halfEye2 = GetPositionOnGrid(5, 5, 2, 2);
            TheHalfEye halfEye2j = new TheHalfEye(myGame, halfEye2, eyeSize, 0, oscilationSpeed, distanceForAttack, coneWidth);
            // The two kept eyes use opposite angles: PiOver2 here and -PiOver2 for halfEye3j. Each
            // eye's Angle is also passed as the last argument to SetRotation.
            halfEye2j.Angle = MathHelper.PiOver2;
            halfEye2j.SetRotation(-MathHelper.PiOver2, 0, halfEye2j.Angle);
            halfEye2j.DamagePerTickToShadows = 0.05f;
            halfEye2j.changeColor(Color.White, 55);

            Vector3 halfEye3 = GetPositionOnGrid(5, 5, 4, 4);
            TheHalfEye halfEye3j = new TheHalfEye(myGame, halfEye3, eyeSize, 0, oscilationSpeed, distanceForAttack, coneWidth);
            halfEye3j.Angle = -MathHelper.PiOver2;
            halfEye3j.SetRotation(-MathHelper.PiOver2, 0, halfEye3j.Angle);
            halfEye3j.DamagePerTickToShadows = 0.05f;
            halfEye3j.changeColor(Color.White, 55);

            Vector3 halfEye4 = GetPositionOnGrid(5, 5, 2, 4);
            TheHalfEye halfEye4j = new TheHalfEye(myGame, halfEye4, eyeSize, 0, oscilationSpeed, distanceForAttack, coneWidth);
            halfEye4j.Angle = MathHelper.Pi;
            halfEye4j.SetRotation(-MathHelper.PiOver2, 0, halfEye4j.Angle);
            halfEye4j.DamagePerTickToShadows = 0.05f;
            halfEye4j.changeColor(Color.White, 55);

            // Only eyes in this list are updated, drawn and disposed with the level.
            allHalfEye.Add(halfEye2j);
            allHalfEye.Add(halfEye3j);
            halfEye1j.Dispose();
            halfEye4j.Dispose();

            #endregion

            SpawnerZone spawnerZone1 = new SpawnerZone(
            myGame,
            this,
            BottomLeftCornerSafe,
            SizeSafe,
            SpawnerZone.SpawnType.SpawnExplosionLevel4,
            0.25f);
            // There are three seconds between spawns.
            spawnerZone1.TimeBetweenSpawns = new TimeSpan(0, 0, 3);
            allSpawnZone.Add(spawnerZone1);

            // The texture loads only when none is held, so a restart through DisposeForRestart
            // keeps the loaded one.
            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level10InstructionsHD");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first, then the owned rynths and eyes are disposed.
            base.Dispose(disposing);

            foreach (BasicRynth br in allRynths)
            {
                br.Dispose();
            }

            foreach (TheHalfEye the in allHalfEye)
            {
                the.Dispose();
            }

            // Emptying the lists stops a later Dispose or DisposeForRestart from disposing the
            // same objects again.
            allRynths.Clear();
            allHalfEye.Clear();

            // The content manager owns the texture, so it is only dropped here; a later StartLevel
            // loads it again.
            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }

        /// <summary>
        /// This releases the entities the same way Dispose does but keeps textureInstructions, so
        /// the next StartLevel skips reloading it.
        /// </summary>
        public override void DisposeForRestart()
        {
            base.DisposeForRestart();
            foreach (BasicRynth br in allRynths)
            {
                br.Dispose();
            }

            foreach (TheHalfEye the in allHalfEye)
            {
                the.Dispose();
            }

            allRynths.Clear();
            allHalfEye.Clear();
        }

        public override void Draw()
        {
            base.Draw();
            foreach (BasicRynth br in allRynths)
            {
                br.Draw();
            }

            foreach (TheHalfEye the in allHalfEye)
            {
                the.Draw();
            }
        }

        public override void DrawDebug()
        {
            base.DrawDebug();
            // Rynths draw normally here, while the eyes draw their debug view.
            foreach (BasicRynth br in allRynths)
            {
                br.Draw();
            }

            foreach (TheHalfEye the in allHalfEye)
            {
                the.DrawDebug();
            }
        }

        public override void Update(GameTime elapsedTime)
        {
            // Entities freeze in every state other than LevelRunning, but base.Update still runs
            // each frame.
            if (myState == LevelState.LevelRunning)
            {
                foreach (BasicRynth br in allRynths)
                {
                    br.Update(elapsedTime);
                }


                foreach (TheHalfEye the in allHalfEye)
                {
                    the.Update(elapsedTime);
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
            // With 14 bonuses taken the result is false whatever the rynths do. With 15 or more it
            // is true only if no rynth has bIsInCell set, and an empty list also gives true.
            if (nbBonusTaken < nbBonusNecessaryToFinish)
                return false;
            bool returnVal = true;
            foreach (BasicRynth br in allRynths)
            {
                if (br.bIsInCell)
                { returnVal = false; }
            }
            return returnVal;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();

            // The base call runs before nextLevel is set to Level11.
            nextLevel = new Level11(myGame);
        }

        public override Vector3 GetShipSpawnPoint()
        {
            // The ship spawns at the level's Center.
            return Center;
        }

        public override void DrawAfterPostProcess()
        {
            base.DrawAfterPostProcess();
        }
    }
}
