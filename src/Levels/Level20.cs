/*
 * Builds level 20 around Center: five rynths on a star, two rotating eye cones at the middle, a
 * damaging cloud near each rynth, and peepes on an outer ring. StartLevel appends to the three
 * entity lists. Update, Draw, Dispose and DisposeForRestart each walk those lists alongside the
 * base class. The peepe list can also grow through AddNewPeepe and shrink in
 * RemoveEntitiesFromWorld, which disposes any peepe flagged for removal. The level is won once no
 * rynth is still in its cell, after which Level21 is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Peldaro.Gameplay.Rynth;
using Peldaro.Gameplay;
using Peldaro.Ennemies;


namespace Peldaro.Levels
{
    public class Level20 : LevelBase
    {
        #region Fields

        /// <summary>
        /// Created anew in each StartLevel with the default time-based seed, so cloud placement and
        /// spawn timers change between runs.
        /// </summary>
        private Random randomGen;

        /// <summary>
        /// Public and owned by the level: every entry is disposed and the list cleared in Dispose
        /// and DisposeForRestart.
        /// </summary>
        public List<BasicRynth> allRynths = new List<BasicRynth>();
        public List<TheHalfEye> allHalfEye = new List<TheHalfEye>();
        public List<PeepeTheVicious> allPeepe = new List<PeepeTheVicious>();

        #endregion

        #region Initialization

        public Level20(Peldaro in_game)
            : base(in_game)
        {
            StartLevel();
        }


        public override void StartLevel()
        {
            base.StartLevel();

            BuildHDLevel();
            CreateSimpleBonusSpawner();


            // Must exist before CreateCloudNear and the peepe loop, both of which draw random
            // numbers from it.
            randomGen = new Random();

            // add the five rynths
            // in a five spoke star pattern
            double angle = 0.0;
            float distOut = 14.5f;
            // Angles step by 2π/5 (72°) at radius 14.5. Blue sits at Center + (14.5, 0, 0), and
            // green at 72° lands near Center + (4.48, 13.79, 0).
            Vector3 BlueRynthPos = Center + new Vector3((float)Math.Cos(angle) * distOut, (float)Math.Sin(angle) * distOut, 0);
            allRynths.Add(new BlueRynth(myGame, BlueRynthPos, Vector2.One));
            angle += MathHelper.Pi * 2 / 5;

            Vector3 GreenRynthPos = Center + new Vector3((float)Math.Cos(angle) * distOut, (float)Math.Sin(angle) * distOut, 0);
            allRynths.Add(new GreenRynth(myGame, GreenRynthPos, Vector2.One));
            angle += MathHelper.Pi * 2 / 5;

            Vector3 RedRynthPos = Center + new Vector3((float)Math.Cos(angle) * distOut, (float)Math.Sin(angle) * distOut, 0);
            allRynths.Add(new RedRynth(myGame, RedRynthPos, Vector2.One));
            angle += MathHelper.Pi * 2 / 5;

            Vector3 YellowRynthPos = Center + new Vector3((float)Math.Cos(angle) * distOut, (float)Math.Sin(angle) * distOut, 0);
            allRynths.Add(new YellowRynth(myGame, YellowRynthPos, Vector2.One));
            angle += MathHelper.Pi * 2 / 5;

            Vector3 IndigoRynthPos = Center + new Vector3((float)Math.Cos(angle) * distOut, (float)Math.Sin(angle) * distOut, 0);
            allRynths.Add(new IndigoRynth(myGame, IndigoRynthPos, Vector2.One));


            // two central eyes

            float coneWidth = 25f;
            // Each eye's cone reaches coneSize and is coneWidth wide at its far end.
            float coneSize = 45f;
            // Both eyes share these cone settings; only their start angle differs.
            float angularSpeed = 0.012f;
            TheHalfEye firstEye = new TheHalfEye(myGame, Center, new Vector2(1, 1), 0, angularSpeed, coneSize, coneWidth);
            firstEye.Angle = 0;
            firstEye.SetRotation((float)(Math.PI / -2), 0, firstEye.Angle);
            firstEye.DamagePerTickToShadows = 0.16f;
            firstEye.changeColor(Color.White, 45);

            TheHalfEye secondEye = new TheHalfEye(myGame, Center, new Vector2(1, 1), 0, angularSpeed, coneSize, coneWidth);
            // Starting at π puts the second cone opposite the first, so the two sweep the arena
            // half a turn apart.
            secondEye.Angle = MathHelper.Pi;
            secondEye.SetRotation((float)(Math.PI / -2), 0, secondEye.Angle);
            secondEye.DamagePerTickToShadows = 0.16f;
            secondEye.changeColor(Color.White, 45);



            allHalfEye.Add(firstEye);
            allHalfEye.Add(secondEye);


            // the clouds
            //1 near each Rynth
            // close needs to be smaller than appears to be, to allow for easier flying near Rynths
            Vector2 cloudSize = new Vector2(6, 6);
            // Handed straight to GlowingCloud; each cloud spawns 2.2 units from its rynth in a
            // random direction.
            float squishFactor = .5f;
            float dist = 2.2f; // how far to spawn them

            //  blue
            CreateCloudNear(BlueRynthPos, dist, cloudSize, squishFactor);

            //  red
            CreateCloudNear(RedRynthPos, dist, cloudSize, squishFactor);

            //  yellow
            CreateCloudNear(YellowRynthPos, dist, cloudSize, squishFactor);

            //  indigo
            CreateCloudNear(IndigoRynthPos, dist, cloudSize, squishFactor);

            //  green
            CreateCloudNear(GreenRynthPos, dist, cloudSize, squishFactor);


            // add the peepes
            float peepeOrbitSpeed = 0.0023f;
            float peepeViewAngle = 2f;
            float peepeViewDistance = 5f;
            int miniPeepeToSpawn = 3;
            float peepeAngularSpeed = 0.01f;

            int peepeCount = 3;
            angle = 0.0;
            // The spacing is 2π/3 (120°), but the loop below runs only peepeCount - 1 = 2 times.
            // That places peepes at 0° and 120°, 20 units out.
            double angleDiff = 2 * Math.PI / peepeCount;
            float peepeDist = 20;

            for (int i = 0; i < peepeCount - 1; i++)
            {
                Vector3 peepePos = Center + new Vector3((float)Math.Cos(angle) * peepeDist, (float)Math.Sin(angle) * peepeDist, 0);

                PeepeTheVicious newPeepe = new PeepeTheVicious(myGame, peepePos, peepeOrbitSpeed,
                                                               peepeViewAngle, peepeViewDistance, 0);
                newPeepe.bSpawnMiniPeepe = true;
                newPeepe.nbMiniToSpawn = miniPeepeToSpawn;
                newPeepe.AngularSpeed = peepeAngularSpeed;
                // Random.Next excludes its upper bound, so each peepe waits a whole number of
                // seconds from 8 to 15 between spawns.
                newPeepe.timeBetweenSpawns = new TimeSpan(0, 0, randomGen.Next(8, 16));


                // Orientation points from the peepe toward Center. For the peepe at angle 0 this
                // is (-20, 0); atan2 gives π, and subtracting π/2 gives π/2 as its yaw.
                newPeepe.Orientation = Center - peepePos;
                float peepeRotAngle = (float)Math.Atan2(newPeepe.Orientation.Y, newPeepe.Orientation.X);
                peepeRotAngle -= (float)(Math.PI / 2);
                newPeepe.SetRotation((float)(-Math.PI / 2), 0, peepeRotAngle);


                allPeepe.Add(newPeepe);

                angle = angle + angleDiff;
            }



            // Loaded only when absent, so a restart reuses the texture; Dispose clears the
            // reference and a later start loads it again.
            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level20InstructionsHD");
            }

        }

        /// <summary>
        /// creates a GlowingCloud near the specified position
        /// the actual cloud is dist away from positionNear, with a random
        /// direction
        /// </summary>
        /// <param name="positionNear">center of circle the cloud must spawn near</param>
        /// <param name="dist">the distance the actual cloud will appear from the center</param>
        /// <param name="cloudSize">passed into GlowingCloud constructor</param>
        /// <param name="squishFactor">passed into GlowingCloud constructor</param>
        private void CreateCloudNear(Vector3 positionNear, float dist, Vector2 cloudSize, float squishFactor)
        {
            // The angle is uniform over a full turn, so the cloud lands somewhere on a circle of
            // radius dist around positionNear, in the XY plane.
            double angle = randomGen.NextDouble() * MathHelper.Pi * 2;
            Vector3 randomPos = new Vector3(dist * (float)Math.Cos(angle), dist * (float)Math.Sin(angle), 0);

            GlowingCloud newCloud = new GlowingCloud(myGame, positionNear + randomPos,
                                                     cloudSize, squishFactor);

            // Doubles whatever default damage GlowingCloud sets.
            newCloud.DamagePerSecToShip *= 2; //for more tough Level

            allClouds.Add(newCloud);

        }


        #endregion

        #region Overriden Methods

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Runs after base.Dispose; each child is disposed before the lists are emptied, so no
            // disposed entity stays reachable.
            foreach (BasicRynth rynth in allRynths)
                rynth.Dispose();


            foreach (TheHalfEye eye in allHalfEye)
                eye.Dispose();


            foreach (PeepeTheVicious peepe in allPeepe)
                peepe.Dispose();

            allPeepe.Clear();
            allRynths.Clear();
            allHalfEye.Clear();

            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }

        public override void DisposeForRestart()
        {
            base.DisposeForRestart();

            foreach (BasicRynth rynth in allRynths)
                rynth.Dispose();


            foreach (TheHalfEye eye in allHalfEye)
                eye.Dispose();


            foreach (PeepeTheVicious peepe in allPeepe)
                peepe.Dispose();

            // Clearing matters because StartLevel appends; without it, a second StartLevel would
            // double every rynth, eye and peepe.
            allPeepe.Clear();
            allRynths.Clear();
            allHalfEye.Clear();    
        
        }


        public override void Draw()
        {
            base.Draw();


            foreach (BasicRynth rynth in allRynths)
                rynth.Draw();

            foreach (TheHalfEye eye in allHalfEye)
                eye.Draw();

            foreach (PeepeTheVicious peepe in allPeepe)
                peepe.Draw();


        }


        public override void DrawDebug()
        {
            base.DrawDebug();


            foreach (BasicRynth rynth in allRynths)
                rynth.Draw();

            foreach (TheHalfEye eye in allHalfEye)
                eye.DrawDebug();

            foreach (PeepeTheVicious peepe in allPeepe)
                peepe.DrawDebug();

        }


        public override void Update(GameTime elapsedTime)
        {
            // Entities freeze unless the level is running, but base.Update still runs in every
            // state.
            if (myState == LevelState.LevelRunning)
            {
                foreach (BasicRynth rynth in allRynths)
                    rynth.Update(elapsedTime);


                foreach (TheHalfEye eye in allHalfEye)
                    eye.Update(elapsedTime);



                foreach (PeepeTheVicious peepe in allPeepe)
                    peepe.Update(elapsedTime);
            }

            base.Update(elapsedTime);
        }


        public override void RemoveEntitiesFromWorld()
        {
            base.RemoveEntitiesFromWorld();


            // After RemoveAt the next item shifts into index i, so the index steps back to check
            // it.
            for (int i = 0; i < allPeepe.Count; i++)
            {
                if (allPeepe[i].RemoveFromWorld)
                {
                    // Disposed before removal, since the list is the only reference this level
                    // keeps.
                    allPeepe[i].Dispose();
                    allPeepe.RemoveAt(i);
                    i--;
                }
            }
        }


        public override void AddNewPeepe(PeepeTheVicious newPeepe)
        {
            // Peepes added here are updated, drawn, pruned and counted exactly like the two placed
            // in StartLevel.
            allPeepe.Add(newPeepe);
        }


        public override int GetPeepeCount()
        {
            return allPeepe.Count;
        }


        public override bool isLevelFinished()
        {
            // Starts true, so an empty rynth list counts as finished; any rynth still in its cell
            // makes it false.
            bool done = true;

            // free all rynths to beat the level
            foreach (BasicRynth rynth in allRynths)
                if (rynth.bIsInCell)
                    done = false;

            return done;
        }


        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            nextLevel = new Level21(myGame);
        }

        public override Vector3 GetShipSpawnPoint()
        {

            // (1, 1, 0) × -15 places the ship at Center + (-15, -15, 0), about 21.2 units out,
            // beyond the 14.5 rynth ring.
            return Center + (Vector3.UnitY + Vector3.UnitX) * -15f;

        }


        #endregion
    }
}
