/*
 * Sets up and runs a level with five Rynths placed around Center and one TheHalfEye at Center, on
 * top of the layout built by BuildHDLevel. The constructor calls StartLevel, which fills allRynths
 * and allHalfEye. Update, Draw and DrawDebug walk those lists, and Dispose and DisposeForRestart
 * dispose their items and empty them. The level counts as finished when no Rynth reports
 * bIsInCell, after which CreateNextLevel chains to Level15.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Peldaro.Gameplay;
using Peldaro.Ennemies;
using Peldaro.Tools;
using Peldaro.Gameplay.Rynth;
using System;
using System.Collections.Generic;

namespace Peldaro.Levels
{
    public class Level14 : LevelBase
    {
        public List<BasicRynth> allRynths = new List<BasicRynth>();
        public List<TheHalfEye> allHalfEye = new List<TheHalfEye>();

        public Level14(Peldaro in_game) : base(in_game)
        {
            StartLevel();
        }

        public override void StartLevel()
        {
            base.StartLevel();

            BuildHDLevel();

            CreateSimpleBonusSpawner();

            /*
             * CREATION DES RYTHNS
             */
            double angleBetweenRynth = 0;
            // The Rynths sit 72 degrees apart, starting from the +X direction. Only the first uses
            // radius 12; the radius is raised to 17 right after it, so the other four share 17.
            float radiusRynths = 12;

            // Créer Rynths à la main.
            Vector3 pos1 = Center + new Vector3((float)(Math.Cos(angleBetweenRynth) * radiusRynths),
                (float)(Math.Sin(angleBetweenRynth) * radiusRynths), 0);
            allRynths.Add(new BlueRynth(myGame, pos1, Vector2.One));
            angleBetweenRynth += 2 * Math.PI / 5;
            radiusRynths = 17;

            // Example: pos2 is at 72 degrees and radius 17, so its offset from Center is about
            // (5.25, 16.17, 0). The Z offset is always zero, which keeps every Rynth in the XY
            // plane of Center.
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
             * CREATION DES YEUX
             */
            float angularSpeed =0.015f;
            float range = 55;
            float coneWidth = 35;
            float damagePerSec = 0.16f;
            byte alphaChange = 45;
            Vector3 eyePos1 = Center;
            // The eye sits at Center with angular speed 0.015, range 55 and cone width 35. The
            // same pi/3 value is given to Angle and to the third SetRotation argument, so the two
            // stay in step when that one variable is changed.
            TheHalfEye halfEye1 = new TheHalfEye(myGame, eyePos1, new Vector2(1, 1), 0, angularSpeed, range, coneWidth);
            float angleOfView = MathHelper.Pi / 3f;
            halfEye1.Angle = angleOfView;
            halfEye1.SetRotation(-MathHelper.Pi / 2f, 0, angleOfView);
            halfEye1.DamagePerTickToShadows = damagePerSec;
            halfEye1.changeColor(Color.White, alphaChange);
            allHalfEye.Add(halfEye1);

            // ------------------------------------------------

            /*
             * EXTRA : On charge la texture d'instruction lié au level
             */
            if (textureInstructions == null)
            {
                // Loaded only when not already set. DisposeForRestart leaves textureInstructions
                // in place, so a restart skips the reload; Dispose sets it back to null.
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level14InstructionsHD");
            }
        }

        /// <summary>
        /// Full teardown: base first, then every Rynth and eye is disposed before the lists are
        /// emptied, so no disposed object stays reachable through them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Code qui release les elements.
            base.Dispose(disposing);

            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Dispose();
            }
            foreach (TheHalfEye eye in allHalfEye)
            {
                eye.Dispose();
            }

            allRynths.Clear();
            allHalfEye.Clear();
            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }

        public override void DisposeForRestart()
        {
            // Same as Dispose except that textureInstructions is kept. Clearing the lists lets
            // StartLevel refill them without holding the disposed objects.
            base.DisposeForRestart();

            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Dispose();
            }
            
            foreach (TheHalfEye eye in allHalfEye)
            {
                eye.Dispose();
            }
            allRynths.Clear();
            allHalfEye.Clear();
        }

        public override void Draw()
        {
            base.Draw();
            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Draw();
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
           
            foreach (TheHalfEye eye in allHalfEye)
            {
                eye.DrawDebug();
            }
        }

        public override void Update(GameTime elapsedTime)
        {
            // Entities advance only while the level is running; base.Update is called in every
            // state, after them.
            if (myState == LevelState.LevelRunning)
            {
                foreach (BasicRynth rynth in allRynths)
                {
                    rynth.Update(elapsedTime);
                }
                
                foreach (TheHalfEye eye in allHalfEye)
                {
                    eye.Update(elapsedTime);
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
            // On considère que le niveau est fini si toutes
            // les cloches ont été activés.

            bool isLevelFinished = true;
            // Finished only when no Rynth is bIsInCell. With one of the five still in its cell the
            // result is false; an empty list gives true.
            foreach (BasicRynth rynth in allRynths)
            {
                if (rynth.bIsInCell)
                {
                    isLevelFinished = false;
                }
            }

            return isLevelFinished;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();

            nextLevel = new Level15(myGame);
        }

        public override Vector3 GetShipSpawnPoint()
        {
            // The ship starts 4 units down Y from Center, so it does not start on the eye placed
            // at Center.
            return Center - 4 * Vector3.UnitY;
        }
    }
}
