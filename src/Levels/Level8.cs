/*
 * Builds a level on a 5 by 5 grid: one large glowing cloud in the middle cell, a ring of sixteen
 * smaller clouds on the border cells, and five coloured rynths placed between pairs of border
 * cells. StartLevel creates all of these, and the constructor calls it. The rynths live in their
 * own list, which the level updates, draws and disposes alongside the base class's objects. The
 * level counts as finished once no rynth reports bIsInCell. It then hands over to Level9.
 */
using System.Collections.Generic;
using Peldaro.Gameplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Gameplay.Rynth;
using Peldaro.Tools;

namespace Peldaro.Levels
{
    public class Level8 : LevelBase
    {
        /// <summary>
        /// Holds the five rynths made by StartLevel. Dispose and DisposeForRestart both empty it,
        /// so a restart that calls StartLevel again does not stack a second set on top of the
        /// first.
        /// </summary>
        public List<BasicRynth> allRynths = new List<BasicRynth>();

        public Level8(Peldaro in_game) : base(in_game)
        {
            StartLevel();
        }

        public override void StartLevel()
        {
            base.StartLevel();
            BuildHDLevel();

            CreateBonusSpawnerAroundShip(3, 4);

            Vector3 positionEdge;
            // One grid cell's size. It is reused below as a multiplier, so the centre cloud is
            // 2.75 cells wide.
            Vector2 sizeLevel = GetSizeFromGrid(5, 5);
            
            positionEdge = GetPositionOnGrid(5, 5, 3, 3);
            allClouds.Add(new GlowingCloud(myGame, positionEdge, 2.75f*sizeLevel, 0.5f));


            // From here sizeLevel is 0.95 of a cell, which keeps neighbouring border clouds from
            // fully touching. The rynth offsets further down are also fractions of this reduced
            // size.
            sizeLevel = 0.95f*GetSizeFromGrid(5, 5);
            float squishFactor = 0.5f;

            // The next sixteen clouds cover every border cell of the 5 by 5 grid. There are two
            // full lines of five, with index pairs (1..5, 1) and (1..5, 5). The other two sides
            // have three cells each, (1, 2..4) and (5, 2..4), because their corner cells are
            // already placed.
            positionEdge = GetPositionOnGrid(5, 5, 1, 1);
            allClouds.Add(new GlowingCloud(myGame, positionEdge , sizeLevel, squishFactor));

            positionEdge = GetPositionOnGrid(5, 5, 2, 1);
            allClouds.Add(new GlowingCloud(myGame, positionEdge , sizeLevel, squishFactor));

            positionEdge = GetPositionOnGrid(5, 5, 3, 1);
            allClouds.Add(new GlowingCloud(myGame, positionEdge, sizeLevel, squishFactor));

            positionEdge = GetPositionOnGrid(5, 5, 4, 1);
            allClouds.Add(new GlowingCloud(myGame, positionEdge , sizeLevel, squishFactor));

            positionEdge = GetPositionOnGrid(5, 5, 5, 1);
            allClouds.Add(new GlowingCloud(myGame, positionEdge , sizeLevel, squishFactor));

            positionEdge = GetPositionOnGrid(5, 5, 1, 5);
            allClouds.Add(new GlowingCloud(myGame, positionEdge , sizeLevel, squishFactor));

            positionEdge = GetPositionOnGrid(5, 5, 2, 5);
            allClouds.Add(new GlowingCloud(myGame, positionEdge , sizeLevel, squishFactor));

            positionEdge = GetPositionOnGrid(5, 5, 3, 5);
            allClouds.Add(new GlowingCloud(myGame, positionEdge , sizeLevel, squishFactor));

            positionEdge = GetPositionOnGrid(5, 5, 4, 5);
            allClouds.Add(new GlowingCloud(myGame, positionEdge , sizeLevel, squishFactor));

            positionEdge = GetPositionOnGrid(5, 5, 5, 5);
            allClouds.Add(new GlowingCloud(myGame, positionEdge , sizeLevel, squishFactor));

            positionEdge = GetPositionOnGrid(5, 5, 1, 2);
            allClouds.Add(new GlowingCloud(myGame, positionEdge , sizeLevel, squishFactor));

            positionEdge = GetPositionOnGrid(5, 5, 1, 3);
            allClouds.Add(new GlowingCloud(myGame, positionEdge, sizeLevel, squishFactor));

            positionEdge = GetPositionOnGrid(5, 5, 1, 4);
            allClouds.Add(new GlowingCloud(myGame, positionEdge , sizeLevel, squishFactor));

            positionEdge = GetPositionOnGrid(5, 5, 5, 2);
            allClouds.Add(new GlowingCloud(myGame, positionEdge, sizeLevel, squishFactor));

            positionEdge = GetPositionOnGrid(5, 5, 5, 3);
            allClouds.Add(new GlowingCloud(myGame, positionEdge, sizeLevel, squishFactor));

            positionEdge = GetPositionOnGrid(5, 5, 5, 4);
            allClouds.Add(new GlowingCloud(myGame, positionEdge, sizeLevel, squishFactor));

            // RYNTH
            Vector3 positionRynth = (GetPositionOnGrid(5, 5, 1, 3) + GetPositionOnGrid(5, 5, 1, 4)) / 2.0f;
            // Each rynth sits at the midpoint of two neighbouring border cells. For example, the
            // blue one is the average of cells (1,3) and (1,4), so it lies on the seam between
            // those two clouds.
            allRynths.Add(new BlueRynth(myGame, positionRynth, Vector2.One));

            positionRynth = (GetPositionOnGrid(5, 5, 2, 1) + GetPositionOnGrid(5, 5, 3, 1)) / 2.0f;
            allRynths.Add(new GreenRynth(myGame, positionRynth, Vector2.One));

            positionRynth = (GetPositionOnGrid(5, 5, 5, 2) + GetPositionOnGrid(5, 5, 5, 3)) / 2.0f;
            // The red rynth is pushed by half of sizeLevel.X, about 0.475 of a cell, in the
            // negative X direction.
            positionRynth.X -= sizeLevel.X / 2.0f;
            allRynths.Add(new RedRynth(myGame, positionRynth, Vector2.One));

            positionRynth = (GetPositionOnGrid(5, 5, 5, 4) + GetPositionOnGrid(5, 5, 5, 5)) / 2.0f;
            // The yellow rynth is pushed by a third of sizeLevel.X in the positive X direction.
            positionRynth.X += sizeLevel.X / 3.0f;
            allRynths.Add(new YellowRynth(myGame, positionRynth, Vector2.One));

            positionRynth = (GetPositionOnGrid(5, 5, 2, 5) + GetPositionOnGrid(5, 5, 3, 5)) / 2.0f;
            // The indigo rynth is pushed by a third of sizeLevel.Y in the negative Y direction.
            positionRynth.Y -= sizeLevel.Y / 3.0f;

            allRynths.Add(new IndigoRynth(myGame, positionRynth, Vector2.One));

            // The instruction texture is loaded only when none is held, so a StartLevel call on
            // restart does not load it again.
            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level8InstructionsHD");
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The base class is disposed first, and then each rynth. The list is cleared
            // afterwards so the level keeps no disposed rynths.
            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Dispose();
            }
            allRynths.Clear();

            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }

        /// <summary>
        /// Releases the rynths but not the instruction texture. StartLevel can then rebuild the
        /// rynths while the texture is reused.
        /// </summary>
        public override void DisposeForRestart()
        {
            base.DisposeForRestart();
            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Dispose();
            }
            allRynths.Clear();
        }

        public override void Draw()
        {
            base.Draw();

            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Draw();
            }
        }

        public override void DrawDebug()
        {
            base.DrawDebug();

            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Draw();
            }
        }

        public override void Update(GameTime elapsedTime)
        {
            // Rynths advance only while the level is in the running state. They are updated before
            // base.Update.
            if (myState == LevelState.LevelRunning)
            {
                foreach (BasicRynth rynth in allRynths)
                {
                    rynth.Update(elapsedTime);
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
            // Starts at true and becomes false for any rynth whose bIsInCell is set. The level is
            // finished only when no rynth has that flag, and an empty list also counts as
            // finished.
            bool bAllRynthsLoaded = true;
            foreach (BasicRynth rynth in allRynths)
            {
                if (rynth.bIsInCell)
                {
                    bAllRynthsLoaded = false;
                }
            }
            return bAllRynthsLoaded;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            nextLevel = new Level9(myGame);
        }

        public override Vector3 GetShipSpawnPoint()
        {
            // The ship spawns 13 units below the level centre along Y.
            return Center + -13 * Vector3.UnitY;
        }
    }
}
