/*
 * Sets up a level with five rynths laid out on a 3-by-3 grid and four TheHalfEye enemies at cells
 * (1,1), (5,1), (1,5) and (5,5) of a 5-by-5 layout, then drives them each frame. StartLevel fills
 * the two lists, which Update, Draw and DrawDebug then walk. Dispose and DisposeForRestart dispose
 * each entry and then empty the lists. The level counts as finished once no rynth reports
 * bIsInCell, and CreateNextLevel then queues Level17.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;


using Peldaro.Tools;
using Peldaro.Gameplay;
using Peldaro.Gameplay.Rynth;
using Peldaro.Ennemies;

namespace Peldaro.Levels
{
    public class Level16 : LevelBase
    {
        /// <summary>
        /// Filled by StartLevel. The finish check scans only this list, so a rynth that is not
        /// added here never blocks completion.
        /// </summary>
        public List<BasicRynth> allRynths = new List<BasicRynth>();
        /// <summary>
        /// Update and Draw visit the enemies in list order, which is halfEye1, 2, 4, 3 as added
        /// below.
        /// </summary>
        public List<TheHalfEye> allHalfEye = new List<TheHalfEye>();
        public Level16(Peldaro in_game)
            : base(in_game)
        {
            // StartLevel runs from the constructor, so a new Level16 already has its rynths,
            // enemies and instruction texture.
            StartLevel();
        }

        public override void StartLevel()
        {
            base.StartLevel();
            BuildHDLevel();
            CreateSimpleBonusSpawner();

            // The five rynths sit at cells (1,1), (1,3), (3,1), (3,3) and (2,2) of a 3-by-3
            // layout, one of each colour.
            Vector3 pos = GetPositionOnGrid(3, 3, 1, 1);
            allRynths.Add(new BlueRynth(myGame, pos, Vector2.One));

            Vector3 pos2 = GetPositionOnGrid(3, 3, 1, 3);
            allRynths.Add(new GreenRynth(myGame, pos2, Vector2.One));

            Vector3 pos3 = GetPositionOnGrid(3, 3, 3, 1);
            allRynths.Add(new RedRynth(myGame, pos3, Vector2.One));

            Vector3 pos4 = GetPositionOnGrid(3, 3, 3, 3);
            allRynths.Add(new YellowRynth(myGame, pos4, Vector2.One));

            Vector3 pos5 = GetPositionOnGrid(3, 3, 2, 2);
            allRynths.Add(new IndigoRynth(myGame, pos5, Vector2.One));

            Vector3 halfEyePos1 = GetPositionOnGrid(5, 5, 1, 1);
            Vector3 halfEyePos2 = GetPositionOnGrid(5, 5, 5, 1);
            Vector3 halfEyePos3 = GetPositionOnGrid(5, 5, 1, 5);
            Vector3 halfEyePos4 = GetPositionOnGrid(5, 5, 5, 5);
            Vector2 halfEyeSize = Vector2.One;
            // Shared by all four half-eyes. The constructor takes them after the 0 and the
            // rotation speed, as cone size and then cone width.
            float coneWidth = 35;
            float coneSize = 45;
            float rotSpeed = 0.0022f;

            TheHalfEye halfEye1 = new TheHalfEye(myGame, halfEyePos1, halfEyeSize, 0, rotSpeed, coneSize, coneWidth);
            // Angle is stored first and then reused as the third rotation component, so
            // SetRotation sees the value just set. The -π/2 first component is the same for all
            // four.
            halfEye1.Angle = -3.0f * (float)Math.PI / 4;
            halfEye1.SetRotation(-(float)Math.PI / 2, 0, halfEye1.Angle);
            halfEye1.DamagePerTickToShadows = 0.05f;
            halfEye1.changeColor(Color.White, 75);

            TheHalfEye halfEye2 = new TheHalfEye(myGame, halfEyePos2, halfEyeSize, 0, rotSpeed, coneSize, coneWidth);
            halfEye2.Angle = (float)Math.PI / 4;
            halfEye2.SetRotation(-(float)Math.PI / 2, 0, halfEye2.Angle);
            halfEye2.DamagePerTickToShadows = 0.05f;
            halfEye2.changeColor(Color.White, 75);

            // halfEye3 uses cell (5,5) and halfEye4 uses cell (1,5). The diagonal pairs
            // (1,1)/(5,5) and (5,1)/(1,5) share the angles -3π/4 and π/4.
            TheHalfEye halfEye3 = new TheHalfEye(myGame, halfEyePos4, halfEyeSize, 0, rotSpeed, coneSize, coneWidth);
            halfEye3.Angle = -3.0f * (float)Math.PI / 4;
            halfEye3.SetRotation(-(float)Math.PI / 2, 0, halfEye3.Angle);
            halfEye3.DamagePerTickToShadows = 0.05f;
            halfEye3.changeColor(Color.White, 75);

            TheHalfEye halfEye4 = new TheHalfEye(myGame, halfEyePos3, halfEyeSize, 0, rotSpeed, coneSize, coneWidth);
            halfEye4.Angle = (float)Math.PI / 4;
            halfEye4.SetRotation(-(float)Math.PI / 2, 0, halfEye4.Angle);
            halfEye4.DamagePerTickToShadows = 0.05f;
            halfEye4.changeColor(Color.White, 75);


            allHalfEye.Add(halfEye1);
            allHalfEye.Add(halfEye2);
            allHalfEye.Add(halfEye4);
            allHalfEye.Add(halfEye3);

            // The null check stops the texture from loading again when StartLevel runs after
            // DisposeForRestart, which leaves textureInstructions set.
            if (textureInstructions == null)
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level16InstructionsHD");
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Each child is disposed before the lists are cleared, so a later Draw or Update loop
            // finds nothing to touch.
            foreach (BasicRynth rynth in allRynths)
                rynth.Dispose();
            foreach (TheHalfEye halfEye in allHalfEye)
                halfEye.Dispose();

            allRynths.Clear();
            allHalfEye.Clear();
            if (textureInstructions != null)
            {
                // Dropping the reference here, unlike DisposeForRestart, makes the next StartLevel
                // load the texture again.
                textureInstructions = null;
            }
        }

        /// <summary>
        /// Tears down rynths and half-eyes the same way as Dispose, but keeps the instruction
        /// texture for the restart.
        /// </summary>
        public override void DisposeForRestart()
        {
            base.DisposeForRestart();

            foreach (BasicRynth rynth in allRynths)
                rynth.Dispose();
            foreach (TheHalfEye halfEye in allHalfEye)
                halfEye.Dispose();

            allRynths.Clear();
            allHalfEye.Clear();
        }

        public override void Draw()
        {
            base.Draw();
            foreach (BasicRynth rynth in allRynths)
                rynth.Draw();
            foreach (TheHalfEye halfEye in allHalfEye)
                halfEye.Draw();
        }
        public override void DrawDebug()
        {
            base.DrawDebug();
            foreach (BasicRynth rynth in allRynths)
                rynth.Draw();
            foreach (TheHalfEye halfEye in allHalfEye)
                halfEye.DrawDebug();
        }
        public override void Update(GameTime elapsedTime)
        {
            // Children advance only while the level is running. They update before base.Update, so
            // the base sees their state from this frame.
            if (myState == LevelState.LevelRunning)
            {
                foreach (BasicRynth rynth in allRynths)
                    rynth.Update(elapsedTime);
                foreach (TheHalfEye halfEye in allHalfEye)
                    halfEye.Update(elapsedTime);
            }
            base.Update(elapsedTime);
        }

        public override void RemoveEntitiesFromWorld()
        {
            base.RemoveEntitiesFromWorld();

        }

        public override bool isLevelFinished()
        {
            // Starts true, so an empty list reports the level finished at once. Any single rynth
            // still in its cell makes the result false.
            bool rynthsAllDead = true;
            foreach (BasicRynth rynth in allRynths)
            {
                if (rynth.bIsInCell)
                    rynthsAllDead = false;
            }

            return rynthsAllDead ;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            nextLevel = new Level17(myGame);

        }
        public override Vector3 GetShipSpawnPoint()
        {
            // The ship starts 14 units along +X from Center.
            return Center + 14 * Vector3.UnitX;
        }
    }
}
