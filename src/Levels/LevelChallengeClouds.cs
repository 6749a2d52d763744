/*
 * Runs a score-chasing challenge in which the ship loses life at a steady rate while score builds
 * up with time. A bonus spawner and four cloud spawners fill the arena. Update walks a timed chain
 * of eight phases that raise the cloud caps and spawner difficulty and lower the bonus cap.
 * StartLevel resets the score, the bonus count and the phase clock and creates the spawners, which
 * are kept in fields so each phase change can retune them. Clouds that die other than naturally
 * cost points through OnEnnemyDead, scaled by the same bonus multiplier as the time score.
 * isLevelFinished never reports completion.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using Peldaro.Tools;
using Peldaro.Gameplay;
using Peldaro.Gameplay.Rynth;
using Peldaro.Ennemies;


namespace Peldaro.Levels
{
    public class LevelChallengeClouds : LevelBase
    {
        /// <summary>
        /// Phases advance in declared order, one step per Update once the current phase time is
        /// exceeded. Phase8 has no branch and stays for the rest of the run.
        /// </summary>
        enum DifficultyLevel
        {
            DifficultyPhase1,
            DifficultyPhase2,
            DifficultyPhase3,
            DifficultyPhase4,
            DifficultyPhase5,
            DifficultyPhase6,
            DifficultyPhase7,
            DifficultyPhase8
        }

        /// <summary>
        /// Negative, so each cloud counted in OnEnnemyDead lowers nbPoints. At nbBonusTaken 1 and
        /// pointsBonusExpo 1.055, one cloud costs -63.3, shown as "-63".
        /// </summary>
        const float pointsForCloud = -60;
        /// <summary>
        /// Base rate before the bonus factor. With the start values, 30 × 1.055¹ gives 31.65 points
        /// per real second.
        /// </summary>
        const float pointsPerSeconds = 30;
        /// <summary>
        /// Drained from the main contestant's ship on every running frame, so about 115 life is
        /// gone by the end of Phase1's 10 s.
        /// </summary>
        const float lifeLostEverySecond = 11.5f;
        SpawnerZone bonusZone;
        SpawnerZone spawnCloudsHorizontal;
        SpawnerZone spawnCloudsHorizontalBig;
        SpawnerZone spawnCloudsVertical;
        SpawnerZone spawnCloudsVerticalBig;
        DifficultyLevel difficultyCurrent;
        /// <summary>
        /// Time spent in the current phase. It is reset to zero on every transition except the last
        /// one, into Phase8.
        /// </summary>
        TimeSpan timeCurrentPhase;

        /// <summary>
        /// Durations of Phase1 to Phase7. Ignoring frame overshoot, Phase8 begins after 10 + 10 +
        /// 15 × 5 = 95 s of running time.
        /// </summary>
        TimeSpan timePhase1 = TimeSpan.FromSeconds(10);
        TimeSpan timePhase2 = TimeSpan.FromSeconds(10);
        TimeSpan timePhase3 = TimeSpan.FromSeconds(15);
        TimeSpan timePhase4 = TimeSpan.FromSeconds(15);
        TimeSpan timePhase5 = TimeSpan.FromSeconds(15);
        TimeSpan timePhase6 = TimeSpan.FromSeconds(15);
        TimeSpan timePhase7 = TimeSpan.FromSeconds(15);


        public LevelChallengeClouds(Peldaro in_game) : base(in_game)
        {
            // StartLevel runs before ChallengeType is assigned, so during this first StartLevel
            // the property still holds whatever the base constructor left there.
            StartLevel();
            ChallengeType = ScoreSheet.ChallengeType.ChallengeCloud;

        }
        public override void StartLevel()
        {
            base.StartLevel();
            // Starting at 1 rather than 0 makes the score multiplier 1.055 from the first frame.
            nbBonusTaken = 1;
            nbPoints = 0;
            pointsBonusExpo = 1.055f;
            
            timeCurrentPhase = TimeSpan.Zero;
            difficultyCurrent= DifficultyLevel.DifficultyPhase1;
            BuildHDLevel();

            // The bonus spawner covers the full area from BottomLeftcorner with Size, while the
            // cloud spawners below use the safe area. Its cap falls from 9 to 5 over the phases.
            bonusZone = new SpawnerZone(myGame, this, BottomLeftcorner, Size, SpawnerZone.SpawnType.ShadowBonus, 0);
            bonusZone.maxSpawn = 9;
            bonusZone.TimeBetweenSpawns = TimeSpan.FromSeconds(0.75);
            allSpawnZone.Add(bonusZone);


            // Only the medium horizontal spawner has a non-zero cap at the start. The other three
            // start at 0 and are unlocked by later phases.
            spawnCloudsHorizontal = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.CloudMediumHorizontalPatrol, 0.2f);
            spawnCloudsHorizontal.TimeBetweenSpawns = TimeSpan.FromSeconds(1);
            spawnCloudsHorizontal.maxSpawn = 15;
            allSpawnZone.Add(spawnCloudsHorizontal);

            spawnCloudsHorizontalBig = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.CloudBigHorizontalPatrol, 0.2f);
            spawnCloudsHorizontalBig.TimeBetweenSpawns = TimeSpan.FromSeconds(1);
            spawnCloudsHorizontalBig.maxSpawn = 0;
            allSpawnZone.Add(spawnCloudsHorizontalBig);

            spawnCloudsVertical = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.CloudMediumVerticalPatrol, 0.2f);
            spawnCloudsVertical.TimeBetweenSpawns = TimeSpan.FromSeconds(1);
            spawnCloudsVertical.maxSpawn = 0;
            allSpawnZone.Add(spawnCloudsVertical);

            spawnCloudsVerticalBig = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.CloudBigVerticalPatrol, 0.2f);
            spawnCloudsVerticalBig.TimeBetweenSpawns = TimeSpan.FromSeconds(1);
            spawnCloudsVerticalBig.maxSpawn = 0;
            allSpawnZone.Add(spawnCloudsVerticalBig);

            if (textureInstructions == null)
                textureInstructions = myGame.Content.Load<Texture2D>("Images/InstructionChallengeClouds");
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (textureInstructions != null)
                    textureInstructions = null;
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
                // Score per frame is seconds × rate × 1.055^nbBonusTaken. For example, a 0.02 s
                // frame with one bonus adds 0.02 × 30 × 1.055 ≈ 0.63.
                AddScoreFromTime((float)elapsedTime.ElapsedRealTime.TotalSeconds * pointsPerSeconds * (float)Math.Pow(pointsBonusExpo, nbBonusTaken));
                
                timeCurrentPhase += elapsedTime.ElapsedRealTime;
                // Uses ElapsedRealTime like the score above, so the life drain and the score
                // follow the same clock.
                myGame.myWorld.GetMainContestant().mySpaceShip.Life -= lifeLostEverySecond * (float)(elapsedTime.ElapsedRealTime.TotalSeconds);
                if (difficultyCurrent == DifficultyLevel.DifficultyPhase1)
                {
                    // CompareTo > 0 ends the phase only after its duration is strictly exceeded.
                    // The overshoot is dropped because the clock is reset to zero instead of being
                    // reduced.
                    if (timeCurrentPhase.CompareTo(timePhase1) > 0)
                    {
                        difficultyCurrent=DifficultyLevel.DifficultyPhase2;
                        timeCurrentPhase = TimeSpan.Zero;
                        spawnCloudsVertical.maxSpawn = 15;
                        // Phase2 unlocks medium vertical clouds and halves the delay between
                        // horizontal spawns.
                        spawnCloudsHorizontal.TimeBetweenSpawns = TimeSpan.FromSeconds(0.5);
                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase2)
                {
                    if (timeCurrentPhase.CompareTo(timePhase2) > 0)
                    {
                        difficultyCurrent = DifficultyLevel.DifficultyPhase3;
                        timeCurrentPhase = TimeSpan.Zero;
                        // Horizontal caps go 15 → 35 → 42 → 50 → 65 and vertical caps go 0 → 15 →
                        // 35 → 42 → 50 → 65 across the phases. The DifficultyLevel of the medium
                        // spawners climbs 0.2 → 0.4 → 0.5 → 0.6 → 0.7.
                        spawnCloudsVertical.maxSpawn = 35;
                        spawnCloudsVertical.DifficultyLevel = 0.4f;
                        spawnCloudsHorizontal.maxSpawn = 35;
                        spawnCloudsHorizontal.DifficultyLevel = 0.4f;
                        spawnCloudsVertical.TimeBetweenSpawns = TimeSpan.FromSeconds(0.5);
                        bonusZone.maxSpawn = 8;

                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase3)
                {
                    if (timeCurrentPhase.CompareTo(timePhase3) > 0)
                    {
                        difficultyCurrent = DifficultyLevel.DifficultyPhase4;
                        timeCurrentPhase = TimeSpan.Zero;
                        
                        spawnCloudsVertical.DifficultyLevel = 0.5f;
                        spawnCloudsHorizontal.DifficultyLevel = 0.5f;
                        // Big horizontal clouds unlock in Phase4 and big vertical clouds in
                        // Phase5, each capped at 6. Both caps rise to 8 in Phase6.
                        spawnCloudsHorizontalBig.maxSpawn = 6;
                        spawnCloudsHorizontalBig.DifficultyLevel = 0.5f;
                        bonusZone.maxSpawn = 7;

                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase4)
                {
                    if (timeCurrentPhase.CompareTo(timePhase4) > 0)
                    {
                        difficultyCurrent = DifficultyLevel.DifficultyPhase5;
                        timeCurrentPhase = TimeSpan.Zero;
                        spawnCloudsVerticalBig.maxSpawn = 6;
                        spawnCloudsVerticalBig.DifficultyLevel = 0.5f;
                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase5)
                {
                    if (timeCurrentPhase.CompareTo(timePhase5) > 0)
                    {
                        difficultyCurrent = DifficultyLevel.DifficultyPhase6;
                        timeCurrentPhase = TimeSpan.Zero;

                        spawnCloudsHorizontal.maxSpawn = 42;
                        spawnCloudsVertical.maxSpawn = 42;
                        spawnCloudsHorizontalBig.maxSpawn = 8;
                        spawnCloudsVerticalBig.maxSpawn = 8;

                        bonusZone.maxSpawn = 6;

                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase6)
                {
                    if (timeCurrentPhase.CompareTo(timePhase6) > 0)
                    {
                        difficultyCurrent = DifficultyLevel.DifficultyPhase7;
                        timeCurrentPhase = TimeSpan.Zero;
                        spawnCloudsHorizontal.DifficultyLevel = 0.6f;
                        spawnCloudsVertical.DifficultyLevel = 0.6f;
                        spawnCloudsHorizontal.maxSpawn = 50;
                        spawnCloudsVertical.maxSpawn = 50;

                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase7)
                {
                    if (timeCurrentPhase.CompareTo(timePhase7) > 0)
                    {
                        // Final transition. The clock is not reset here, and no branch reads it in
                        // Phase8. The big cloud spawners move to difficulty 0.6.
                        difficultyCurrent = DifficultyLevel.DifficultyPhase8;

                        spawnCloudsHorizontal.DifficultyLevel = 0.7f;
                        spawnCloudsVertical.DifficultyLevel = 0.7f;
                        
                        spawnCloudsVerticalBig.DifficultyLevel = 0.6f;
                        spawnCloudsHorizontalBig.DifficultyLevel = 0.6f;
                        
                        spawnCloudsHorizontal.maxSpawn = 65;
                        spawnCloudsVertical.maxSpawn = 65;

                        bonusZone.maxSpawn = 5;

                    }
                }
                
                
                
            }

        }
        public override bool isLevelFinished()
        {
            // The challenge is never reported finished by this check.
            return false;
        }
        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
           // Leads back to Level1.
           nextLevel = new Level1(myGame);
          
        }
        public override void Draw()
        {
            base.Draw();                

        }
        public override void DrawAfterPostProcess()
        {
            base.DrawAfterPostProcess();
        }
        public override void OnEnnemyDead(GameplayObject2D ennemyDead)
        {
            base.OnEnnemyDead(ennemyDead);

            // Only GlowingCloud deaths are scored here. Any other enemy goes to the base handler
            // alone.
            if (ennemyDead is GlowingCloud)
            { 
                GlowingCloud cloudDead = (GlowingCloud)ennemyDead;
                // Clouds that die naturally cost nothing. Any other cloud death applies the
                // penalty and shows it in black on the ship, with no decimals.
                if (!cloudDead.CauseOfDeathNatural)
                {
                    float pointsGained = pointsForCloud * (float)Math.Pow(pointsBonusExpo, nbBonusTaken);
                    nbPoints += pointsGained;
                    textFeedbackOnShip(pointsGained.ToString("f0"),Color.Black);
                    
                }          
            }

        }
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
            // The ship spawns at the world origin rather than relative to Center.
            return new Vector3(0.0f, 0.0f, 0.0f);
        }

       
        public override void OnContestantDeath(bool fromTrialMode)
        {
            base.OnContestantDeath(fromTrialMode);

        }
    }
}
