/*
 * Runs an endless challenge where points grow with time and with collected bonuses, and the ship
 * leaves GlowingClouds behind it. On every running frame, Update records a corner position for a
 * square around the ship. After a 0.31 s warm-up, it also removes the oldest recorded position on
 * each frame and moves cloudPhysicZone there. A new cloud is dropped when that delayed square no
 * longer touches the ship and no cloud above half life already covers it. Bonuses spawn anywhere
 * every 0.5 s with maxSpawn 10. The factor from GetIncreaseFromBonuses grows with bonuses taken
 * and scales the zone, the new clouds and the ship's speed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Peldaro.Gameplay;
using Peldaro.Ennemies;
using Peldaro.Gameplay.Rynth;
using Peldaro.Tools;
using System;
using System.Collections.Generic;

namespace Peldaro.Levels
{
    public class LevelChallengeSnake : LevelBase
    {
        /// <summary>
        /// Multiplier of the per-second score: points gained per second equal nbBonusTaken times
        /// this value.
        /// </summary>
        const float pointsPerSeconds = 1f;
       
        SpawnerZone bonusZone;
        SpawnerZone explosionOnShip;
        SpawnerZone spawnWanderes;

        PhysicObject2D cloudPhysicZone;
        float sizeCloud;
        Vector2 sizeAllClouds;
        /// <summary>
        /// Half of sizeAllClouds as a Vector3 with zero Z, used to turn the ship's centre into the
        /// corner of the square.
        /// </summary>
        Vector3 sizeAllCloudsDiv2;
        float currentIncrease;
        /// <summary>
        /// Warm-up length. Positions pile up for just over 0.31 s of game time before the oldest
        /// one starts being used, and this sets how far the zone lags behind the ship.
        /// </summary>
        TimeSpan timeLastPoint = TimeSpan.FromSeconds(0.31);
        /// <summary>
        /// Queue of recorded corners, oldest first.
        /// </summary>
        List<Vector3> allShipPosition;

        SpaceShip currentSpaceShip;
        TimeSpan timeRecording;

        public LevelChallengeSnake(Peldaro in_game) : base(in_game)
        {
            StartLevel();
        }

        public override void StartLevel()
        {
            base.StartLevel();

            allShipPosition = new List<Vector3>();

            timeRecording = TimeSpan.Zero;
            currentIncrease = 1;

            // Starting at 1 makes points accrue at 1 per second from the start and gives
            // GetIncreaseFromBonuses a factor of 1.1^0.2, about 1.019.
            nbBonusTaken = 1;
            nbPoints = 0;
            sizeCloud = 3f;
            sizeAllClouds = sizeCloud * Vector2.One;
            sizeAllCloudsDiv2 = new Vector3(sizeAllClouds / 2f, 0f);

            // Created at the origin, then moved onto the main ship's centre before any position
            // has been recorded.
            cloudPhysicZone = new PhysicObject2D(myGame, Vector3.Zero, sizeAllClouds, null);
            cloudPhysicZone.doDebug = false;

            cloudPhysicZone.SetPosition(myGame.myWorld.GetMainContestant().mySpaceShip.GetCenter());

            BuildHDLevel();

            bonusZone = new SpawnerZone(myGame, this, BottomLeftcorner, Size, SpawnerZone.SpawnType.ShadowBonusAnywhere, 0f);
            bonusZone.maxSpawn = 10;
            bonusZone.TimeBetweenSpawns = TimeSpan.FromSeconds(0.5);
            allSpawnZone.Add(bonusZone);

            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/InstructionChallengeSnake");
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (textureInstructions != null)
                {
                    textureInstructions = null;
                }
            }
        }

        public override void DisposeForRestart()
        {
            base.DisposeForRestart();
        }

        public override void Update(GameTime elapsedTime)
        {
            base.Update(elapsedTime);

            if (myState == LevelState.LevelRunning)
            {
                // Je calcule le nouveau nombre de points
                nbPoints += nbBonusTaken * (float)elapsedTime.ElapsedRealTime.TotalSeconds * pointsPerSeconds;
               
                // Je mets a jour le scale de la padding zone depuis combien de temps on a prit le dernier
                currentSpaceShip = myGame.myWorld.GetMainContestant().mySpaceShip;
                currentIncrease = GetIncreaseFromBonuses();

                // Stores the corner of a square of side 3 times currentIncrease centred on the
                // ship. With factor 1 and the ship at (10, 4, 0), the stored corner is (8.5, 2.5,
                // 0).
                allShipPosition.Add(currentSpaceShip.GetCenter() - sizeAllCloudsDiv2 * currentIncrease);

                // J'ajoute une position dans la liste qui va tout autours du joueur
                // Ce sont ces positions qui me donne un scale.
                if (timeRecording.CompareTo(timeLastPoint) > 0)
                {
                    // After the warm-up, timeRecording stops growing, so each later frame adds one
                    // position and removes one. The queue length, and so the lag in frames, stays
                    // fixed unless OnBonusTaken trims it. A position was just added, so index 0
                    // always exists.
                    Vector3 oldShipPosition = allShipPosition[0];
                        cloudPhysicZone.Update(elapsedTime);
                        // The zone is resized with the current factor but placed at an old corner,
                        // which was computed with the factor of that earlier frame.
                        cloudPhysicZone.SetSize(sizeAllClouds * currentIncrease);
                        cloudPhysicZone.SetPosition(oldShipPosition);
                        allShipPosition.RemoveAt(0);;

                        // Est-ce que le vaisseau est hors de la cloud zone ?
                        // Ne pas  s'inclure soi-même.
                        if (!cloudPhysicZone.Collide(myGame.myWorld.GetMainContestant().mySpaceShip))
                        {
                            // Est-ce que je suis dans un nuage ?
                            bool bIsInCloud = false;
                            // A cloud blocks a new one only while its Life is above half of
                            // MaxLife, so the trail is refilled where older clouds have faded.
                            // Once one hit is found, no further clouds are tested.
                            foreach (var cloud in GlowingCloud.allGlowingClouds)
                            {
                                if (!bIsInCloud && cloud.Life > cloud.MaxLife / 2f)
                                {
                                    if (cloud.Collide(cloudPhysicZone))
                                    {
                                        bIsInCloud = true;
                                    }
                                }
                            }

                            if (!bIsInCloud)
                            {
                                // The new cloud is centred on the zone and has the zone's size.
                                // Its last argument shrinks as the factor grows: factor 1.21 gives
                                // about 0.2975.
                                GlowingCloud.CreateNewCloudToDie(cloudPhysicZone.GetCenter(), sizeAllClouds * currentIncrease
                                , 1f, 0.35999998f / currentIncrease);
                            }
                        }
                }
                else
                {
                    timeRecording += elapsedTime.ElapsedGameTime;
                }
            }
        }

        public override bool isLevelFinished()
        {
            // Never reports the level as finished, so the level does not end through this check.
            return false;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            nextLevel = new Level1(myGame);
        }

        /*
         * DRAW
         */
        public override void Draw()
        {
            base.Draw();
        }

        public override void DrawAfterPostProcess()
        {
            base.DrawAfterPostProcess();
            // Draws the zone after post-processing on each frame.
            cloudPhysicZone.Draw();
        }

        /*
         * EVENT
         */
        public override void OnEnnemyDead(GameplayObject2D ennemyDead)
        {
            base.OnEnnemyDead(ennemyDead);
        }

        public override void OnBonusTaken(Vector3 positionTaken)
        {
            // After the base handling, the ship's Speed is set to 1.1111111e-06 times the factor
            // from the last Update. For example, factor 1.21 gives about 1.344e-06.
            base.OnBonusTaken(positionTaken);
           
            // On accélère le vaisseau
            myGame.myWorld.GetMainContestant().mySpaceShip.Speed = 1.1111111e-06f * currentIncrease;
            
            // With more than 15 queued positions, one extra position is dropped. This shortens the
            // lag, so the zone follows the ship more closely.
            if (allShipPosition.Count > 15)
            {
                allShipPosition.RemoveAt(0);
            }

            if (spawnWanderes != null)
            {
                spawnWanderes.maxSpawn++;
            }

        }

        /// <summary>
        /// Size factor 1.1^(b/5), where b is nbBonusTaken capped at 50. For example, 10 bonuses
        /// give 1.21, and 50 or more give 1.1^10, about 2.594.
        /// </summary>
        float GetIncreaseFromBonuses()
        {
            int maxBonus = 50;
            int bonusIncrement = 5;

            int b = Math.Min(nbBonusTaken, maxBonus);
            return (float)(Math.Pow(1.1, ((double)b / (double)bonusIncrement)));
        }

        /*
         * DRAW DEBUG.
         */
        public override void DrawDebug()
        {
            base.DrawDebug();
        }

        public override void RemoveEntitiesFromWorld()
        {
            base.RemoveEntitiesFromWorld();
        }

        public override Vector3 GetShipSpawnPoint()
        {
            // The ship starts at the world origin, not at a position relative to Center.
            return new Vector3(0f, 0f, 0f);
        }

        public override void OnContestantDeath(bool fromTrialMode)
        {
            base.OnContestantDeath(fromTrialMode);
        }
    }
}
