/*
 * Builds and runs a level in which five Rynths sit on a ring around Center and eleven
 * PeepeTheVicious enemies start on a slightly wider ring, facing inward. StartLevel fills both
 * lists. Update, Draw and DrawDebug walk those lists each frame. RemoveEntitiesFromWorld disposes
 * and drops flagged Peepes, and AddNewPeepe appends newly spawned ones. The level counts as
 * finished once no Rynth reports being in a cell. Dispose and DisposeForRestart both dispose and
 * empty the lists, but only Dispose also lets go of the instruction texture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Gameplay.Rynth;
using Peldaro.Ennemies;

namespace Peldaro.Levels
{
    public class Level15 : LevelBase
    {
        #region Private Members

        Random randomGen;

        #endregion

        #region Public Members
            public List<BasicRynth> allRynths = new List<BasicRynth>();
            public List<PeepeTheVicious> allPeepe = new List<PeepeTheVicious>();


        #endregion

        #region Construction
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="in_game">The game object</param>
        public Level15(Peldaro in_game) :
            base(in_game)
        {
            // Calling StartLevel here means every Rynth, Peepe and the texture already exist as
            // soon as the level object is constructed.
            StartLevel();
        }
        #endregion

        #region Core Methods
        /// <summary>
        /// Starts the level by loading the graphics, etc
        /// </summary>
        public override void StartLevel()
        {
            base.StartLevel();
            BuildHDLevel();

            CreateSimpleBonusSpawner();

            //create stuff
            randomGen = new Random();

            
            // The five Rynths share this radius, and the angle steps by 0.4π (72°), so they land
            // at 0°, 72°, 144°, 216° and 288°, evenly around the full circle.
            const float MAX_RADIUS = 18.5f;


            double angle = 0f;

            Vector3 location1 = Center + (new Vector3((float)Math.Cos(angle) * MAX_RADIUS, (float)Math.Sin(angle) * MAX_RADIUS, 0));
            allRynths.Add(new BlueRynth(myGame, location1, Vector2.One));
            angle += Math.PI * 0.4;

            Vector3 location2 = Center + (new Vector3((float)Math.Cos(angle) * MAX_RADIUS, (float)Math.Sin(angle) * MAX_RADIUS, 0));
            allRynths.Add(new GreenRynth(myGame, location2, Vector2.One));
            angle += Math.PI * 0.4;

            Vector3 location3 = Center + (new Vector3((float)Math.Cos(angle) * MAX_RADIUS, (float)Math.Sin(angle) * MAX_RADIUS, 0));
            allRynths.Add(new RedRynth(myGame, location3, Vector2.One));
            angle += Math.PI * 0.4;

            Vector3 location4 = Center + (new Vector3((float)Math.Cos(angle) * MAX_RADIUS, (float)Math.Sin(angle) * MAX_RADIUS, 0));
            allRynths.Add(new YellowRynth(myGame, location4, Vector2.One));
            angle += Math.PI * 0.4;

            Vector3 location5 = Center + (new Vector3((float)Math.Cos(angle) * MAX_RADIUS, (float)Math.Sin(angle) * MAX_RADIUS, 0));
            allRynths.Add(new IndigoRynth(myGame, location5, Vector2.One));
            #region Peepe The Vicious creation
            const float SPEED_PEEPE = 0.0023f;
            const float VIEW_ANGLE_PEEPE = 2f;
            const float VIEW_DISTANCE_PEEPE = 5f;
            const int NB_TO_SPAWN = 1;
            const float PEEPE_ANGULAR_SPEED = .010f;
            const int NB_PEEPE = 12;
            angle = 0f;
            const float MAX_SPAWNING_RADIUS = 20f;
            // With twelve slots this is π/6 (30°); the loop below runs i from 0 to 10, so Peepes
            // are placed at 0°, 30°, … 300°, each 20 units from Center, just outside the Rynth
            // ring.
            const double ANGLE_AMONG_EACH_OTHERS = 2 * Math.PI / NB_PEEPE;
            Vector3 spawnLocation;
            PeepeTheVicious peepe;

            for (int i = 0; i < (NB_PEEPE-1); i++)
            {
                spawnLocation = Center + (new Vector3((float)Math.Cos(angle) * MAX_SPAWNING_RADIUS, (float)Math.Sin(angle) * MAX_SPAWNING_RADIUS, 0));
                peepe = new PeepeTheVicious(myGame, spawnLocation, SPEED_PEEPE, VIEW_ANGLE_PEEPE, VIEW_DISTANCE_PEEPE, 0);

                peepe.bSpawnMiniPeepe = true;
                peepe.nbMiniToSpawn = NB_TO_SPAWN;
                peepe.AngularSpeed = PEEPE_ANGULAR_SPEED;

                // Random.Next's upper bound is exclusive, so each Peepe waits a whole number of
                // seconds from 8 to 15 between spawns.
                peepe.timeBetweenSpawns = new TimeSpan(0, 0, randomGen.Next(8, 16));   //randomizes spawning of peepes

                // Subtracting the spawn point from Center gives a vector that points from the
                // Peepe straight at the middle of the level.
                peepe.Orientation = Center - spawnLocation;

                // The funky offset is so they look correct coming towards ya...
                float angleBase = (float)Math.Atan2(peepe.Orientation.Y, peepe.Orientation.X);
                // Example: the Peepe at angle 0 sits at Center + (20,0,0), so its orientation is
                // (-20,0,0). Atan2 then gives π, and subtracting π/2 leaves π/2 as its Z rotation.
                angleBase =  angleBase - MathHelper.PiOver2;

                peepe.SetRotation(-MathHelper.PiOver2, 0, angleBase);

                allPeepe.Add(peepe);


                angle += ANGLE_AMONG_EACH_OTHERS;
            }
            #endregion

            
            // Loading only when the field is null lets a restart, which keeps the texture through
            // DisposeForRestart, skip loading the same asset again.
            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level15InstructionsHD");
            }
        
        }

        /// <summary>
        /// Cleans up anything left in memory
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            //remove all rynths
            foreach (var ryn in allRynths)
            {
                ryn.Dispose();
            }

            //remove all peepe
            foreach (var peepe in allPeepe)
            {
                peepe.Dispose();
            }

            allRynths.Clear();
            allPeepe.Clear();

            // Only the reference is cleared here; the texture object itself is not disposed by
            // this level.
            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }

        /// <summary>
        /// Disposes of everything except textures.
        /// Used for the Restart level code so we don't dispose of all our levels textures.
        /// </summary>
        public override void DisposeForRestart()
        {
            // Unlike Dispose, this leaves textureInstructions set, so the StartLevel that follows
            // a restart reuses it.
            base.DisposeForRestart();
            //remove all rynths
            foreach (var ryn in allRynths)
            {
                ryn.Dispose();
            }

            //remove all peepe
            foreach (var peepe in allPeepe)
            {
                peepe.Dispose();
            }

            allRynths.Clear();
            allPeepe.Clear();
        }

        public override void Draw()
        {
            base.Draw();

            foreach (var ryn in allRynths)
            {
                ryn.Draw();
            }

            foreach (var peepe in allPeepe)
            {
                peepe.Draw();
            }

        }

        public override void DrawDebug()
        {
            base.DrawDebug();

            foreach (var ryn in allRynths)
            {
                ryn.Draw();
            }

            foreach (var peepe in allPeepe)
            {
                peepe.DrawDebug();
            }
        }

        public override void Update(GameTime elapsedTime)
        {
            //update all components
            if (myState == LevelState.LevelRunning)
            {
                // Rynths and Peepes only move while the level state is LevelRunning; in any other
                // state they stay frozen, but they are still drawn.
                foreach (var ryn in allRynths)
                {
                    ryn.Update(elapsedTime);
                    
                }
                foreach (var peepe in allPeepe)
                {
                    
                    peepe.Update(elapsedTime);
                }
            }
            // The base update runs after the entities and in every state, not just while running.
            base.Update(elapsedTime);
        }

        /// <summary>
        /// Removes any entities from the global level that should be removed
        /// </summary>
        public override void RemoveEntitiesFromWorld()
        {
            base.RemoveEntitiesFromWorld();

            for (int peepe = 0; peepe < allPeepe.Count; peepe++)
            {
                // RemoveAt shifts the following items down, so the index steps back to check the
                // element that moves into it.
                if (allPeepe[peepe].RemoveFromWorld)
                {
                    // The Peepe is disposed before it leaves the list, since nothing else in this
                    // class holds it after removal.
                    allPeepe[peepe].Dispose();
                    allPeepe.RemoveAt(peepe);
                    peepe--;
                }
            }
        }

        /// <summary>
        /// Add a newly spawned enemy to the level's control.
        /// </summary>
        public override void AddNewPeepe(PeepeTheVicious newPeepe)
        {
            // The appended Peepe is included in every later Update, Draw, removal pass and count,
            // just like the ones created in StartLevel.
            allPeepe.Add(newPeepe);
        }

        /// <summary>
        /// Gets the number of Peepe that are currently on the board.
        /// </summary>
        /// <returns></returns>
        public override int GetPeepeCount()
        {
            // Peepes flagged RemoveFromWorld still count here until RemoveEntitiesFromWorld has
            // run.
            return allPeepe.Count;
        }
        #endregion

        #region Accessors/Mutators

        /// <summary>
        /// Returns true if the level has finished
        /// </summary>
        /// <returns></returns>
        public override bool isLevelFinished()
        { 
            // The flag starts true and any Rynth still in a cell clears it; the loop does not stop
            // early, and an empty Rynth list leaves the result true.
            bool retVal = true;

            foreach (var ryn in allRynths)
            {
                if (ryn.bIsInCell)
                {
                    retVal = false;
                }
            }

            return retVal;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            // The base work runs first, and the following level is then constructed here and
            // stored in nextLevel.
            nextLevel = new Level16(myGame);
        }

        /// <summary>
        /// Returns our starting point for the ship.
        /// </summary>
        /// <returns></returns>
        public override Vector3 GetShipSpawnPoint()
        {
            // The ship starts at the exact middle, inside the 18.5-unit Rynth ring and the 20-unit
            // Peepe ring.
            return Center;
        }

        #endregion
    }
}
