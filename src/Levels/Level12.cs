/*
 * Builds and runs a level with five Rynths spaced evenly on a circle around the level center and
 * three cone-carrying enemies that periodically release minis. The level owns both lists. It
 * updates them only while running, draws them, removes enemies flagged for removal, and disposes
 * everything on teardown or restart. The level counts as finished once no Rynth reports being in a
 * cell, and Level13 follows it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Peldaro.Gameplay.Rynth;
using Peldaro.Ennemies;
using Microsoft.Xna.Framework.Content;
using Peldaro.Tools;

namespace Peldaro.Levels
{
    public class Level12 : LevelBase
    {
        public List<BasicRynth> allRynths = new List<BasicRynth>();
        public List<PeepeTheVicious> allPeepe = new List<PeepeTheVicious>();

        public Level12(Peldaro in_game)
            : base(in_game)
        {
            // The level is populated as soon as it is constructed.
            StartLevel();
        }

        public override void StartLevel()
        {
            base.StartLevel();

            BuildHDLevel();

            CreateSimpleBonusSpawner();

            // The five Rynths are 2π/5 (72°) apart on a 14.5-unit circle, starting on the +X axis:
            // the first is at Center + (14.5, 0) and the second at about Center + (4.48, 13.79).
            double currentAngleInRadian = 0.0;
            float radius = 14.5f;

            Vector3 positionStart1 = Center + new Vector3((float)Math.Cos(currentAngleInRadian) * radius, (float)Math.Sin(currentAngleInRadian) * radius, 0f);
            allRynths.Add(new BlueRynth(myGame, positionStart1, Vector2.One));
            currentAngleInRadian += 2.0 * Math.PI / 5.0;

            Vector3 positionStart2 = Center + new Vector3((float)Math.Cos(currentAngleInRadian) * radius, (float)Math.Sin(currentAngleInRadian) * radius, 0f);
            allRynths.Add(new GreenRynth(myGame, positionStart2, Vector2.One));
            currentAngleInRadian += 2.0 * Math.PI / 5.0;

            Vector3 positionStart3 = Center + new Vector3((float)Math.Cos(currentAngleInRadian) * radius, (float)Math.Sin(currentAngleInRadian) * radius, 0f);
            allRynths.Add(new RedRynth(myGame, positionStart3, Vector2.One));
            currentAngleInRadian += 2.0 * Math.PI / 5.0;

            Vector3 positionStart4 = Center + new Vector3((float)Math.Cos(currentAngleInRadian) * radius, (float)Math.Sin(currentAngleInRadian) * radius, 0f);
            allRynths.Add(new YellowRynth(myGame, positionStart4, Vector2.One));
            currentAngleInRadian += 2.0 * Math.PI / 5.0;

            Vector3 positionStart5 = Center + new Vector3((float)Math.Cos(currentAngleInRadian) * radius, (float)Math.Sin(currentAngleInRadian) * radius, 0f);
            allRynths.Add(new IndigoRynth(myGame, positionStart5, Vector2.One));

            // Shared settings for all three enemies; viewAngle is the cone's far-edge width and
            // viewDistance is its length.
            float speedInit = 0.0023f;
            float viewAngle = 15 ;
            float viewDistance = 20;

            int nbMiniToSpawn = 3;
            float angularSpeed = 0.003f;
            byte alphaPointy = 45;

            PeepeTheVicious peepe1 = new PeepeTheVicious(myGame, GetPositionOnGrid(3, 3, 3, 1), speedInit, viewAngle, viewDistance, 0);
            peepe1.bSpawnMiniPeepe = true;
            peepe1.nbMiniToSpawn = nbMiniToSpawn;
            peepe1.AngularSpeed = angularSpeed;
            peepe1.changeColor(Color.White, alphaPointy);
            // Each enemy gets its own random spawn interval between 8 and 12 seconds.
            peepe1.timeBetweenSpawns = TimeSpan.FromSeconds(8 + (float)(randomNumber.NextDouble() * 4));

            PeepeTheVicious peepe2 = new PeepeTheVicious(myGame, GetPositionOnGrid(3, 3, 1, 1), speedInit, viewAngle, viewDistance, 0);
            peepe2.bSpawnMiniPeepe = true;
            peepe2.nbMiniToSpawn = nbMiniToSpawn;
            peepe2.AngularSpeed = angularSpeed;
            peepe2.changeColor(Color.White, alphaPointy);
            peepe2.timeBetweenSpawns = TimeSpan.FromSeconds(8 + (float)(randomNumber.NextDouble() * 4));
            
            PeepeTheVicious peepe3 = new PeepeTheVicious(myGame, GetPositionOnGrid(3, 3, 2, 3), speedInit, viewAngle, viewDistance, 0);
            peepe3.bSpawnMiniPeepe = true;
            peepe3.nbMiniToSpawn = nbMiniToSpawn;
            peepe3.AngularSpeed = angularSpeed;
            peepe3.changeColor(Color.White, alphaPointy);
            peepe3.timeBetweenSpawns = TimeSpan.FromSeconds(8 + (float)(randomNumber.NextDouble() * 4));
            
            
            allPeepe.Add(peepe1);
            allPeepe.Add(peepe2);
            allPeepe.Add(peepe3);

            // Loaded only when missing; later StartLevel calls reuse the existing texture.
            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level12InstructionsHD");
            }
        }

        /// <summary>
        /// Disposes every owned entity, empties both lists and drops the instructions texture
        /// reference.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            foreach ( BasicRynth current in allRynths)
            {
                current.Dispose();
            }
            foreach (PeepeTheVicious current in allPeepe)
            {
                current.Dispose();
            }

            allRynths.Clear();
            allPeepe.Clear();

            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }

        /// <summary>
        /// Same entity teardown as Dispose, but keeps the instructions texture, so StartLevel does
        /// not load it again.
        /// </summary>
        public override void DisposeForRestart()
        {
            base.DisposeForRestart();

            foreach (BasicRynth current in allRynths)
            {
                current.Dispose();
            }
            foreach (PeepeTheVicious current in allPeepe)
            {
                current.Dispose();
            }

            allRynths.Clear();
            allPeepe.Clear();
        }

        public override void Draw()
        {
            base.Draw();

            foreach (BasicRynth current in allRynths)
            {
                current.Draw();
            }
            foreach (PeepeTheVicious current in allPeepe)
            {
                current.Draw();
            }
        }

        /// <summary>
        /// Rynths use their normal Draw here; only the enemies draw debug outlines.
        /// </summary>
        public override void DrawDebug()
        {
            base.DrawDebug();

            foreach (BasicRynth current in allRynths)
            {
                current.Draw();
            }
            foreach (PeepeTheVicious current in allPeepe)
            {
                current.DrawDebug();
            }
        }

        public override void Update(GameTime elapsedTime)
        {
            // Entities only advance while the level is running; the base update still runs in
            // every state.
            if (myState == LevelState.LevelRunning)
            {
                foreach (BasicRynth current in allRynths)
                {
                    current.Update(elapsedTime);
                }
                foreach (PeepeTheVicious current in allPeepe)
                {
                    current.Update(elapsedTime);
                }
            }
            base.Update(elapsedTime);
        }

        public override void RemoveEntitiesFromWorld()
        {
            base.RemoveEntitiesFromWorld();
            // The index loop removes flagged enemies in place, and i-- re-checks the element that
            // shifted into the removed slot. For example, with entries 1 and 2 flagged, removing 1
            // moves 2 down to index 1, which is checked next.
            for (int i = 0; i < allPeepe.Count; i++)
            {
                if (allPeepe[i].RemoveFromWorld)
                {
                    allPeepe[i].Dispose();
                    allPeepe.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Added enemies join the same update, draw, removal and dispose cycle as the initial
        /// three.
        /// </summary>
        public override void AddNewPeepe(PeepeTheVicious newPeepe)
        {
            allPeepe.Add(newPeepe);
        }

        public override int GetPeepeCount()
        {
            return allPeepe.Count;
        }

        /// <summary>
        /// True once no Rynth is in a cell, including when the list is empty.
        /// </summary>
        public override bool isLevelFinished()
        {
            bool bFinished = true;
            foreach (BasicRynth current in allRynths)
            {
                if (current.bIsInCell) { bFinished = false; }
            }
            return bFinished;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            nextLevel = new Level13(myGame);
        }

        /// <summary>
        /// The ship starts at the level center, inside the ring of Rynths.
        /// </summary>
        public override Vector3 GetShipSpawnPoint()
        {
            return Center;
        }
    }
}
