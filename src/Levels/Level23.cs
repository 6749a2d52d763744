/*
 * Builds and runs one level: five coloured Rynth creatures on a circle around Center, four
 * damaging clouds that patrol a loop on a grid, and a ring of eight half eyes that the level
 * pushes outward and pulls back in. StartLevel creates everything and fills the two public lists.
 * Update, Draw and both dispose methods then walk those same lists, so anything created here must
 * be added to a list to be updated, drawn and released. The level counts as finished once no Rynth
 * reports bIsInCell, and Level24 follows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using Peldaro.Gameplay;
using Peldaro.Gameplay.Rynth;
using Peldaro.Ennemies;

namespace Peldaro.Levels
{
    public class Level23 : LevelBase
    {
        /// <summary>
        /// Filled by StartLevel in the order blue, green, red, yellow, indigo; isLevelFinished
        /// scans this list, so an empty list reports the level as finished.
        /// </summary>
        public List<BasicRynth> allRynths = new List<BasicRynth>();
        public List<TheHalfEye> allHalfEye = new List<TheHalfEye>();

        /// <summary>
        /// Distance every half eye moves toward or away from Center on each running Update; the
        /// movement ignores elapsedTime, so the step is per call. Example: going from the starting
        /// radius 12.5 out to 20 takes 7.5 / 0.02 = 375 updates.
        /// </summary>
        float circleSpeed = 0.02f;
        /// <summary>
        /// Ring radius band: the direction flips once an eye is found past 20 while growing or
        /// under 10 while shrinking; the eyes start at 12.5, inside this band.
        /// </summary>
        float circleMinDist = 10;
        float circleMaxDist = 20;
        enum StateCircleGrow
        {
            Growing,
            Shrinking
        }
        /// <summary>
        /// One state for the whole ring, so all eyes move in step; StartLevel sets it to Growing.
        /// </summary>
        StateCircleGrow myStateCircleGrow;
        public Level23(Peldaro in_game)
            : base(in_game)
        {
            // The constructor runs StartLevel, so the level is fully populated as soon as it is
            // constructed.
            StartLevel();
        }

        public override void StartLevel()
        {
            base.StartLevel();
           
            BuildHDLevel();
            CreateSimpleBonusSpawner();

            ////////////BASIC RYNTHS////////////////
            double startingAngle = 0;

            // Each Rynth sits 21 units from Center, and the angle advances by 0.4π (72°) after
            // each, so the five land at 0°, 72°, 144°, 216° and 288°. Example: blue goes to Center
            // + (21, 0, 0).
            float radiusSpawner = 21f;
            Vector3 blueRynthPosition = Center + new Vector3((float)Math.Cos(startingAngle) * radiusSpawner,
                        (float)Math.Sin(startingAngle) * radiusSpawner, 0);
            allRynths.Add(new BlueRynth(myGame, blueRynthPosition, Vector2.One));
            startingAngle += 0.4 * Math.PI;

            Vector3 greenRynthPosition = Center + new Vector3((float)Math.Cos(startingAngle) * radiusSpawner,
                        (float)Math.Sin(startingAngle) * radiusSpawner, 0);
            allRynths.Add(new GreenRynth(myGame, greenRynthPosition, Vector2.One));
            startingAngle += 0.4 * Math.PI;


            Vector3 redRynthPosition = Center + new Vector3((float)Math.Cos(startingAngle) * radiusSpawner,
                        (float)Math.Sin(startingAngle) * radiusSpawner, 0);
            allRynths.Add(new RedRynth(myGame, redRynthPosition, Vector2.One));
            startingAngle += 0.4 * Math.PI;


            Vector3 yellowRynthPosition = Center + new Vector3((float)Math.Cos(startingAngle) * radiusSpawner,
                        (float)Math.Sin(startingAngle) * radiusSpawner, 0);
            allRynths.Add(new YellowRynth(myGame, yellowRynthPosition, Vector2.One));
            startingAngle += 0.4 * Math.PI;


            Vector3 indigoRynthPosition = Center + new Vector3((float)Math.Cos(startingAngle) * radiusSpawner,
                        (float)Math.Sin(startingAngle) * radiusSpawner, 0);
            allRynths.Add(new IndigoRynth(myGame, indigoRynthPosition, Vector2.One));


            Vector2 newSizeCloud = GetSizeFromGrid(3, 3);

            float squishFactorLevel23 = 0.75f;
            float patrolSpeedLevel23 = 0.18f;

            // The four patrols run (1,1) to (6,1), (6,1) to (6,6), (6,6) to (1,6), and (1,6) back
            // to (1,1) on the 6 by 6 grid, so together they trace a closed loop.
            CreateCloudPatrol(GetPositionOnGrid(6, 6, 1, 1), GetPositionOnGrid(6, 6, 1, 1),
                  GetPositionOnGrid(6, 6, 6, 1), patrolSpeedLevel23, newSizeCloud, squishFactorLevel23);
            CreateCloudPatrol(GetPositionOnGrid(6, 6, 6, 1), GetPositionOnGrid(6, 6, 6, 1),
                 GetPositionOnGrid(6, 6, 6, 6), patrolSpeedLevel23, newSizeCloud, squishFactorLevel23);
            CreateCloudPatrol(GetPositionOnGrid(6, 6, 6, 6), GetPositionOnGrid(6, 6, 6, 6),
                 GetPositionOnGrid(6, 6, 1, 6), patrolSpeedLevel23, newSizeCloud, squishFactorLevel23);
            CreateCloudPatrol(GetPositionOnGrid(6, 6, 1, 6), GetPositionOnGrid(6, 6, 1, 6),
                GetPositionOnGrid(6, 6, 1, 1), patrolSpeedLevel23, newSizeCloud, squishFactorLevel23);


            // ===========CIRCLE OF THE HALF EYE ===========

            //BASICALLY, the following code will create half eyes, in a circle formation
            //a circle, we need the angle for all the eyes, it will be increased according to the number
            // of halfeyes
            myStateCircleGrow = StateCircleGrow.Growing;

            //this is the shadow damage per tick of each half eye
            float shadowDamagePerTick = 0.01f;
            //this is the initial speed of the growth/shrink
            float initialSpeed = 0.006f;
            //you can change those parameters for better balancing

            //color of halfeye
            byte alphaPointy = 0;

            //the number of halfeyes
            int nbHalfEyes = 8;
            //the angles between the half eyes        
            float deltaAngleHalfEyes = (float)((2 * Math.PI) / nbHalfEyes);//8 eyes
            //the start angle
            float currentAngleHalfEyesCircle = (float)Math.PI / 2f;
            //this is your distance from the center, and is the radius of the circle
            float radiusHalfEyes = 12.5f;


            //then we loop.
            for (int i = 0; i < nbHalfEyes; i++)
            {
                // Polar offset for this eye. With 8 eyes the step is 2π/8 = π/4, starting at π/2,
                // so the first eye sits at Center + (0, 12.5, 0) and the second, at 135°, near
                // Center + (-8.84, 8.84, 0).
                Vector3 circleOfHalfEyesDisposition = new Vector3(radiusHalfEyes * (float)Math.Cos(currentAngleHalfEyesCircle),
                     radiusHalfEyes * (float)Math.Sin(currentAngleHalfEyesCircle), 0);

                //And we create each half blue eye
                TheHalfEye currentHalfEye = new TheHalfEye(myGame,
                    Center + circleOfHalfEyesDisposition,//in the center + the disposition
                    new Vector2(1, 1),

                    0,//Time offset doesn't matter here it's static

                    initialSpeed, //If the speed is change at the block rotation, the half eyes will shrink/grow
                    15, //The maximum distance the half eye can travel
                    5 //The minimum distance, the half eye is still dangerous in this state.
                    );


                //we get the angle
                currentHalfEye.Angle = currentAngleHalfEyesCircle;

                //WE SET THE ROTATION
                currentHalfEye.SetRotation(-MathHelper.PiOver2, 0, currentAngleHalfEyesCircle);

                //change their shadow damage/ tick = equal/tick as SD
                currentHalfEye.DamagePerTickToShadows = shadowDamagePerTick;//the higher the more shadow damage

                //and change the coloration
                currentHalfEye.changeColor(Color.White, alphaPointy);

                //finally stock in the list
                allHalfEye.Add(currentHalfEye);


                //we increment the angle
                currentAngleHalfEyesCircle += deltaAngleHalfEyes;
            }
            // ===========END OF CIRCLE OF HALF EYE ===========
            //=====LEVEL INSTRUCTIONS=====
             if(textureInstructions == null)
            textureInstructions = myGame.Content.Load<Texture2D>("Images/" + "Level23InstructionsHD");
        }

        /// <summary>
        /// Creates a GlowingCloud whose per-second damage to the ship is double what it starts
        /// with, sets its patrol, and stores it in allClouds; this class's own update, draw and
        /// dispose loops never visit allClouds.
        /// </summary>
        private void CreateCloudPatrol(Vector3 cloudStartPos, Vector3 startPosition, Vector3 endPosition, float patrolSpeed, Vector2 cloudSize, float squishFactor)
        {
            GlowingCloud newCloud = new GlowingCloud(myGame, cloudStartPos, cloudSize, squishFactor);
            newCloud.DamagePerSecToShip = 2 * newCloud.DamagePerSecToShip;

            // Every caller here passes the same point as cloudStartPos and startPosition, so each
            // cloud begins at the start of its patrol.
            newCloud.SetPatrol(startPosition, endPosition, patrolSpeed);
            allClouds.Add(newCloud);
        }

        #region BASIC FUNCTIONS
        /// <summary>
        /// Disposes each Rynth and half eye, then clears both lists so no later loop reaches a
        /// disposed object, and drops the instructions texture so a later StartLevel would load it
        /// again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
           
            foreach(BasicRynth basicRynth in allRynths)
            {
                basicRynth.Dispose();
            }
            foreach (TheHalfEye halfEye in allHalfEye)
            {
                halfEye.Dispose();
            }
            allHalfEye.Clear();
            allRynths.Clear();
            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }
        /// <summary>
        /// Same release of Rynths and half eyes as Dispose, but textureInstructions is kept, so if
        /// StartLevel runs again its null check skips reloading the texture.
        /// </summary>
        public override void DisposeForRestart()
        {
            base.DisposeForRestart();
            foreach (BasicRynth basicRynth in allRynths)
            {
                basicRynth.Dispose();
            }
            foreach (TheHalfEye halfEye in allHalfEye)
            {
                halfEye.Dispose();
            }
            allHalfEye.Clear();
            allRynths.Clear();
           
        }
        // 3D //
        public override void Draw()
        {

            base.Draw();
            foreach (BasicRynth basicRynth in allRynths)
            {
                basicRynth.Draw();
            }
            foreach (TheHalfEye halfEye in allHalfEye)
            {
                halfEye.Draw();
            }
        }
        public override void DrawDebug()
        {
            base.DrawDebug();
            foreach (BasicRynth basicRynth in allRynths)
            {
                basicRynth.Draw();
            }
            foreach (TheHalfEye halfEye in allHalfEye)
            {
                halfEye.DrawDebug();
            }
        }


        /// <summary>
        /// Entities and the ring move only while the level is running, yet base.Update runs in
        /// every state. Each half eye's own Update runs before the ring step, and then the ring
        /// moves every eye along its line from Center by circleSpeed.
        /// </summary>
        public override void Update(GameTime elapsedTime)
        {

            if (myState == LevelState.LevelRunning)
            {
                foreach (BasicRynth basicRynth in allRynths)
                {
                    basicRynth.Update(elapsedTime);
                }
                foreach (TheHalfEye halfEye in allHalfEye)
                {
                    halfEye.Update(elapsedTime);
                }

                if (myStateCircleGrow == StateCircleGrow.Growing)
                {
                    foreach (TheHalfEye halfEye in allHalfEye)
                    {
                        Vector3 directionGrowth = halfEye.GetPosition() - Center;
                        // The flip is tested per eye, but this loop still moves every remaining
                        // eye outward in the same update, so the ring crosses 20 slightly before
                        // it turns back.
                        if (directionGrowth.Length() > circleMaxDist)
                            myStateCircleGrow = StateCircleGrow.Shrinking;
                        directionGrowth.Normalize();
                        halfEye.SetPosition(halfEye.GetPosition() + directionGrowth * circleSpeed);
                    }
                }
                else if (myStateCircleGrow == StateCircleGrow.Shrinking)
                {
                    foreach (TheHalfEye halfEye in allHalfEye)
                    {
                        // The direction is negated to point at Center, and growth resumes once an
                        // eye is nearer than 10. The ring therefore sweeps between about 10 and 20
                        // units, taking 10 / 0.02 = 500 updates each way.
                        Vector3 directionGrowth = -(halfEye.GetPosition() - Center);
                        if (directionGrowth.Length() < circleMinDist)
                            myStateCircleGrow = StateCircleGrow.Growing;
                        directionGrowth.Normalize();
                        halfEye.SetPosition(halfEye.GetPosition() + directionGrowth * circleSpeed);
                    }
                }

            }
            base.Update(elapsedTime);
        }
        public override void RemoveEntitiesFromWorld()
        {
            base.RemoveEntitiesFromWorld();
        }
        #endregion




        /// <summary>
        /// True only when no Rynth reports bIsInCell; the loop never stops early, and an empty list
        /// gives true.
        /// </summary>
        public override bool isLevelFinished()
        {
            bool allDone = true;
            foreach (BasicRynth basicRynth in allRynths)
            {
                if (basicRynth.bIsInCell)
                    allDone = false;
            }
            return allDone;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            nextLevel = new Level24(myGame);
        }

        /// <summary>
        /// The ship spawns at Center, inside the ring of half eyes and the circle of Rynths at
        /// radius 21.
        /// </summary>
        public override Vector3 GetShipSpawnPoint()
        {
            return Center;
        }
    }
}
