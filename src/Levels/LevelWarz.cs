/*
 * Runs an endless survival challenge in which the score grows with time survived and with kills,
 * each scaled by pointsBonusExpo raised to nbBonusTaken. StartLevel builds one SpawnerZone per
 * wave kind and tier, plus a bonus zone and an explosion zone, and registers each in allSpawnZone.
 * It then zeroes the wave zones and opens two easy waves. While the level runs, each Update adds
 * real time to a phase timer. When a phase's length is exceeded, the level moves to the next
 * DifficultyLevel, calls DisableAllSpawn and then SpawnWave for a new random mix. The pickers
 * share currentWaves, so a wave type is chosen at most once per phase.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Peldaro.Gameplay;
using Peldaro.Particles;
using Peldaro.Ennemies;

namespace Peldaro.Levels
{    
    public class LevelWarz : LevelBase
    {
        /// <summary>
        /// Kill rewards before the multiplier. A cloud is worth negative points. With nbBonusTaken
        /// at its starting 1 and pointsBonusExpo at 1.06, a cloud shows -57, an eye +38 and a
        /// wanderer +4.
        /// </summary>
        const float pointsForCloud = -54.0f;
        const float pointsForWanderingEye = 36.0f;
        const float pointsForWanderer = 3.6f;

        /// <summary>
        /// Survival score per real second, before the multiplier that Update applies.
        /// </summary>
        const float pointsPerSeconds = 25.0f;

        /// <summary>
        /// One value per timed phase. Update walks them in order from DifficultyPhase1 to
        /// DifficultyPhase10 and then stays on DifficultyPhase10.
        /// </summary>
        private enum DifficultyLevel
        {
            DifficultyPhase1 = 0,
            DifficultyPhase2 = 1,
            DifficultyPhase3 = 2,
            DifficultyPhase4 = 3,
            DifficultyPhase5 = 4,
            DifficultyPhase6 = 5,
            DifficultyPhase7 = 6,
            DifficultyPhase8 = 7,
            DifficultyPhase9 = 8,
            DifficultyPhase10 = 9,
        }

        /// <summary>
        /// Four wave kinds in three tiers. StartLevel gathers each tier's four values into
        /// allWaveEasy, allWaveMedium or allWaveHard, and SpawnWave maps each value to one Set
        /// method.
        /// </summary>
        private enum WaveType
        {
            WandererEasy = 0,
            CloudEasy = 1,
            EyeEasy = 2,
            ExplosionEasy = 3,
            WandererMedium = 4,
            CloudMedium = 5,
            EyeMedium = 6,
            ExplosionMedium = 7,
            WandererHard = 8,
            CloudHard = 9,
            EyeHard = 10,
            ExplosionHard = 11
        }

        Random randomGen;

        /// <summary>
        /// Pools the pickers draw from, refilled by every StartLevel with the four types of each
        /// tier.
        /// </summary>
        List<WaveType> allWaveEasy;
        List<WaveType> allWaveMedium;
        List<WaveType> allWaveHard;
        /// <summary>
        /// Waves active in the current phase. SpawnWave appends to it, DisableAllSpawn clears it,
        /// and GetRandomFromList skips its entries, so a phase never repeats a type.
        /// </summary>
        List<WaveType> currentWaves;
        /// <summary>
        /// Scratch list that every GetRandomFromList call clears and rebuilds, instead of
        /// allocating a new list.
        /// </summary>
        List<WaveType> waveSpawnable;
        DifficultyLevel difficultyCurrent;
        /// <summary>
        /// Real time spent in the current phase, reset to zero at each phase change.
        /// </summary>
        TimeSpan timeCurrentPhase;
        /// <summary>
        /// Length of each phase. A phase ends on the first frame in which its timer is strictly
        /// greater than this value.
        /// </summary>
        TimeSpan timePhase1;
        TimeSpan timePhase2;
        TimeSpan timePhase3;
        TimeSpan timePhase4;
        TimeSpan timePhase5;
        TimeSpan timePhase6;
        TimeSpan timePhase7;
        TimeSpan timePhase8;
        TimeSpan timePhase9;
        TimeSpan timePhase10;

        int   timeToPerformPhase;
        int   timePerformed;

        /// <summary>
        /// Zones outside the wave pools. DisableAllSpawn resets bonusZone's cap and interval, but
        /// it never touches spawnRynthExplosion, whose settings change once, on entering phase 6,
        /// and then hold.
        /// </summary>
        private SpawnerZone bonusZone;
        private SpawnerZone spawnRynthExplosion;

        /// <summary>
        /// One zone per wave tier and kind. Clouds use a horizontal and a vertical zone. The medium
        /// wanderer wave adds a second zone that is switched with IsActive instead of maxSpawn.
        /// </summary>
        SpawnerZone spawnWandererEasy;
        SpawnerZone spawnCloudsVerticalEasy;
        SpawnerZone spawnCloudsHoizontalEasy;
        SpawnerZone spawnEyeEasy;
        SpawnerZone spawnExplosionEasy;

        SpawnerZone spawnWandererMedium;
        SpawnerZone spawnWandererAtEdgeMedium;
        SpawnerZone spawnCloudsVerticalMedium;
        SpawnerZone spawnCloudsHoizontalMedium;
        SpawnerZone spawnEyeMedium;
        SpawnerZone spawnExplosionMedium;

        SpawnerZone spawnWandererHard;
        SpawnerZone spawnCloudsVerticalHard;
        SpawnerZone spawnCloudsHoizontalHard;
        SpawnerZone spawnEyeHard;
        SpawnerZone spawnExplosionHard;

        public LevelWarz(Peldaro in_game)
            : base(in_game)
        {  
            // StartLevel runs inside the constructor, so every zone and list exists before
            // ChallengeType is set.
            StartLevel();

            ChallengeType = Tools.ScoreSheet.ChallengeType.ChallengeWarz;
        }

        /// <summary>
        /// Order matters here. base.StartLevel runs first and the score fields are reset after it.
        /// DisableAllSpawn may only run once every wave zone exists, because it writes to each one.
        /// Each call creates new zones and lists and adds the zones to allSpawnZone.
        /// </summary>
        public override void StartLevel()
        {
            base.StartLevel();
            
 	        // The multiplier starts at 1.06 to the power 1, not at 1, because nbBonusTaken starts
 	        // at 1.
 	        nbBonusTaken = 1;
            nbPoints = 0.0f;

            pointsBonusExpo = 1.06f;

            BuildHDLevel();

            CreateSimpleBonusSpawner();

            // init random

            randomGen = new Random();

            // Phases 1 to 4 last 10 s and phases 5 to 10 last 15 s. The level therefore reaches
            // phase 5 just after 40 s and phase 10 just after 115 s.
            timeCurrentPhase = TimeSpan.Zero;

            difficultyCurrent = DifficultyLevel.DifficultyPhase1;
            timePhase1 = TimeSpan.FromSeconds(10);
            timePhase2 = TimeSpan.FromSeconds(10);
            timePhase3 = TimeSpan.FromSeconds(10);
            timePhase4 = TimeSpan.FromSeconds(10);
            timePhase5 = TimeSpan.FromSeconds(15);
            timePhase6 = TimeSpan.FromSeconds(15);
            timePhase7 = TimeSpan.FromSeconds(15);
            timePhase8 = TimeSpan.FromSeconds(15);
            timePhase9 = TimeSpan.FromSeconds(15);
            timePhase10 = TimeSpan.FromSeconds(15);

            timePerformed = 0;
            timeToPerformPhase = 2;
            
            // Wanderer zones use a rectangle shrunk by this margin on every side. A size of 20 by
            // 12 becomes 19 by 11, shifted 0.5 inward from the bottom-left corner.
            float margin = 0.5f;

            Vector3 marginZ0 = BottomLeftcorner + new Vector3(margin, margin, 0);
            Vector2 marginSizeZ0 = Size - new Vector2(2 * margin, 2 * margin);

            // The bonus zone covers the full level area rather than the safe area. Its 10 spawns
            // at 0.75 s are also the values DisableAllSpawn restores at every phase change.
            bonusZone = new SpawnerZone(myGame, this, BottomLeftcorner, Size, SpawnerZone.SpawnType.ShadowBonusChallengeEye, 0.0f);
            bonusZone.maxSpawn = 10;
            bonusZone.TimeBetweenSpawns = TimeSpan.FromSeconds(0.75f);
            allSpawnZone.Add(bonusZone);

            // DisableAllSpawn leaves this zone alone. It starts at every 5 s with a cap of 4, and
            // the move into phase 6 tightens it to 3.5 s with a cap of 5.
            spawnRynthExplosion = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.RynthColorExplosion, 0);
            spawnRynthExplosion.TimeBetweenSpawns = TimeSpan.FromSeconds(5);
            spawnRynthExplosion.maxSpawn = 4;
            allSpawnZone.Add(spawnRynthExplosion);
            
            currentWaves = new List<WaveType>();
            allWaveEasy = new List<WaveType>();
            allWaveMedium = new List<WaveType>();
            allWaveHard = new List<WaveType>();
            waveSpawnable = new List<WaveType>();

            // Each tier pool holds its four types. GetRandomFromList needs at least one type not
            // yet active, and no phase asks one pool for more than three waves.
            allWaveEasy.Add(WaveType.CloudEasy);
            allWaveEasy.Add(WaveType.ExplosionEasy);
            allWaveEasy.Add(WaveType.EyeEasy);
            allWaveEasy.Add(WaveType.WandererEasy);

            allWaveMedium.Add(WaveType.CloudMedium);
            allWaveMedium.Add(WaveType.ExplosionMedium);
            allWaveMedium.Add(WaveType.EyeMedium);
            allWaveMedium.Add(WaveType.WandererMedium);

            allWaveHard.Add(WaveType.CloudHard);
            allWaveHard.Add(WaveType.ExplosionHard);
            allWaveHard.Add(WaveType.EyeHard);
            allWaveHard.Add(WaveType.WandererHard);

            // Easy and medium clouds use the same medium cloud patrol types and differ only in
            // what SetCloudsToEasy and SetCloudsToMedium apply. The hard tier switches to the big
            // cloud types.
            spawnCloudsHoizontalEasy = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.CloudMediumHorizontalPatrol, 0.2f );
            allSpawnZone.Add(spawnCloudsHoizontalEasy);

            spawnCloudsVerticalEasy = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.CloudMediumVerticalPatrol, 0.2f );
            allSpawnZone.Add(spawnCloudsVerticalEasy);

            // All three wanderer tiers share one spawn type on the inset rectangle. They differ
            // only in the interval and cap set by their Set methods.
            spawnWandererEasy = new SpawnerZone(myGame, this, marginZ0, marginSizeZ0, SpawnerZone.SpawnType.SpawnWanderers, 0.0f );
            allSpawnZone.Add(spawnWandererEasy);

            spawnEyeEasy = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnWanderingEyes, 0.0f );
            allSpawnZone.Add(spawnEyeEasy);

            // Each explosion tier uses its own spawn type: SpawnExplosionLevel4 here, then
            // SpawnExplosionSmallRandom for medium and SpawnExplosionMediumRandom for hard.
            spawnExplosionEasy = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnExplosionLevel4, 0.0f );
            allSpawnZone.Add(spawnExplosionEasy);
            
            spawnCloudsHoizontalMedium = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.CloudMediumHorizontalPatrol, 0.2f );
            allSpawnZone.Add(spawnCloudsHoizontalMedium);

            spawnCloudsVerticalMedium = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.CloudMediumVerticalPatrol, 0.2f );
            allSpawnZone.Add(spawnCloudsVerticalMedium);

            spawnWandererMedium = new SpawnerZone(myGame, this, marginZ0, marginSizeZ0, SpawnerZone.SpawnType.SpawnWanderers, 0.0f );
            allSpawnZone.Add(spawnWandererMedium);

            spawnWandererAtEdgeMedium = new SpawnerZone(myGame, this, marginZ0, marginSizeZ0, SpawnerZone.SpawnType.SpawnWanderersAtEdge, 0.0f );
            allSpawnZone.Add(spawnWandererAtEdgeMedium);

            spawnEyeMedium = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnWanderingEyes, 0.0f );
            allSpawnZone.Add(spawnEyeMedium);

            spawnExplosionMedium = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnExplosionSmallRandom, 0.0f );
            allSpawnZone.Add(spawnExplosionMedium);

            spawnCloudsHoizontalHard= new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.CloudBigHorizontalPatrol, 0.2f );
            allSpawnZone.Add(spawnCloudsHoizontalHard);

            spawnCloudsVerticalHard = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.CloudBigVerticalPatrol, 0.2f );
            allSpawnZone.Add(spawnCloudsVerticalHard);

            spawnWandererHard = new SpawnerZone(myGame, this, marginZ0, marginSizeZ0, SpawnerZone.SpawnType.SpawnWanderers, 0.0f );
            allSpawnZone.Add(spawnWandererHard);

            spawnEyeHard = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnWanderingEyes, 0.0f );
            allSpawnZone.Add(spawnEyeHard);

            spawnExplosionHard = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnExplosionMediumRandom, 0.0f);
            allSpawnZone.Add(spawnExplosionHard);
            
            // Zeroes every wave zone's cap and empties currentWaves before the first two picks.
            // Those two easy waves form phase 1.
            DisableAllSpawn();

            SpawnWave(GetWaveRandomEasy());
            SpawnWave(GetWaveRandomEasy());

            // The texture is loaded only when the field is null, so it is kept across later
            // StartLevel calls until Dispose drops the reference.
            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/InstructionChallengeWarz");
            }
        }

        /// <summary>
        /// Runs base disposal first. When disposing managed state, it drops the instruction texture
        /// reference so that a later StartLevel would load it again.
        /// </summary>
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
    

        /// <summary>
        /// Always false. The challenge has no end condition here, and phase 10 keeps repeating.
        /// </summary>
        public override bool isLevelFinished()
        {
            return false;
        }

        /// <summary>
        /// After the base step, a new Level1 becomes the level that follows this one.
        /// </summary>
        public override void CreateNextLevel()
        {
            base.CreateNextLevel();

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

        /// <summary>
        /// Scores a kill by enemy type, using the same multiplier as the time score. A cloud only
        /// counts when CauseOfDeathNatural is false. Its value is negative and shown in black
        /// without a plus sign. Wanderers and eyes add positive values shown in white with a plus.
        /// Any other enemy type adds nothing here. The floating text rounds to whole numbers, but
        /// nbPoints keeps the fraction.
        /// </summary>
        public override void OnEnnemyDead(GameplayObject2D ennemyDead)
        {
            base.OnEnnemyDead(ennemyDead);

            if (ennemyDead is GlowingCloud)
            {
                if (!((GlowingCloud)ennemyDead).CauseOfDeathNatural)
                {
                    // With nbBonusTaken at 2 the factor is 1.06 squared, 1.1236, so a cloud costs
                    // 54 × 1.1236 ≈ 60.67, shown as -61.
                    float nbPointsFeedback = pointsForCloud * (float)Math.Pow(pointsBonusExpo, nbBonusTaken);
                    nbPoints += nbPointsFeedback;

                    textFeedbackOnPos(ennemyDead.GetCenter(), nbPointsFeedback.ToString("f0"), 4f, TimeSpan.FromSeconds(0.8), Color.Black);
                }
            }
            else if (ennemyDead is Wanderer)
            {
                float nbPointsFeedback = pointsForWanderer * (float)Math.Pow(pointsBonusExpo, nbBonusTaken);
                nbPoints += nbPointsFeedback;
           
                textFeedbackOnPos(ennemyDead.GetCenter(), "+" + nbPointsFeedback.ToString("f0"), 4f, TimeSpan.FromSeconds(0.8), Color.White);
            }
            else if (ennemyDead is WandereringEye)
            {
                float nbPointsFeedback = pointsForWanderingEye * (float)Math.Pow(pointsBonusExpo, nbBonusTaken);
                nbPoints += nbPointsFeedback;

                textFeedbackOnPos(ennemyDead.GetCenter(), "+" + nbPointsFeedback.ToString("f0"), 4f, TimeSpan.FromSeconds(0.8), Color.White);
            }
        }

        public override void DrawDebug()
        {
            base.DrawDebug();
    
        }

        /// <summary>
        /// Time comes from ElapsedRealTime, so the phase timer and the time score follow real
        /// elapsed time. Only the current phase's branch is checked, so at most one phase change
        /// happens per frame. The timer is reset to zero rather than reduced by the phase length,
        /// so that frame's overshoot is dropped.
        /// </summary>
        public override void Update(GameTime elapsedTime)
        {
            base.Update(elapsedTime);
            
            if (myState == LevelState.LevelRunning)
            {
                timeCurrentPhase += elapsedTime.ElapsedRealTime;
                // This frame's score is seconds × 25 × 1.06^nbBonusTaken. With nbBonusTaken at 1,
                // a 0.5 s frame adds 0.5 × 26.5 = 13.25.
                AddScoreFromTime((float)elapsedTime.ElapsedRealTime.TotalSeconds * pointsPerSeconds * (float)Math.Pow(pointsBonusExpo, nbBonusTaken));

                // Phase 1 is the pair of easy waves opened by StartLevel. After more than 10 s it
                // becomes phase 2 with two new easy waves.
                if (difficultyCurrent == DifficultyLevel.DifficultyPhase1)
                {
                    if (timeCurrentPhase.CompareTo(timePhase1) > 0)
                    {
                        difficultyCurrent = DifficultyLevel.DifficultyPhase2;
                        timeCurrentPhase = TimeSpan.Zero;
                        
                        DisableAllSpawn();
                        SpawnWave(GetWaveRandomEasy());
                        SpawnWave(GetWaveRandomEasy());
                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase2)
                {
                    // The mix shifts one tier at a time. Phase 3 is one easy and one medium wave,
                    // and phases 4 and 5 are two medium waves each.
                    if (timeCurrentPhase.CompareTo(timePhase2) > 0)
                    {
                        difficultyCurrent = DifficultyLevel.DifficultyPhase3;
                        timeCurrentPhase = TimeSpan.Zero;

                        DisableAllSpawn();
                        SpawnWave(GetWaveRandomEasy());
                        SpawnWave(GetWaveRandomMedium());
                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase3)
                {
                    if (timeCurrentPhase.CompareTo(timePhase3) > 0)
                    {
                        difficultyCurrent = DifficultyLevel.DifficultyPhase4;
                        timeCurrentPhase = TimeSpan.Zero;

                        DisableAllSpawn();
                        SpawnWave(GetWaveRandomMedium());
                        SpawnWave(GetWaveRandomMedium());
                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase4)
                {
                    if (timeCurrentPhase.CompareTo(timePhase4) > 0)
                    {
                        difficultyCurrent = DifficultyLevel.DifficultyPhase5;
                        timeCurrentPhase = TimeSpan.Zero;

                        DisableAllSpawn();
                        SpawnWave(GetWaveRandomMedium());
                        SpawnWave(GetWaveRandomMedium());
                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase5)
                {
                    if (timeCurrentPhase.CompareTo(timePhase5) > 0)
                    {
                        // Entering phase 6 spawns three waves. The bonus and explosion zones are
                        // set after SpawnWave, so 15 spawns every 1.0 s override any bonus values
                        // from an eye wave just picked. The bonus change lasts only this phase,
                        // since the next DisableAllSpawn restores 10 and 0.75 s. The explosion
                        // change is never reset.
                        difficultyCurrent = DifficultyLevel.DifficultyPhase6;
                        timeCurrentPhase = TimeSpan.Zero;

                        DisableAllSpawn();
                        SpawnWave(GetWaveRandomMedium());
                        SpawnWave(GetWaveRandomMedium());
                        SpawnWave(GetWaveRandomEasy());

                        bonusZone.maxSpawn = 15;
                        bonusZone.TimeBetweenSpawns = TimeSpan.FromSeconds(1.0f);

                        spawnRynthExplosion.TimeBetweenSpawns = TimeSpan.FromSeconds(3.5);
                        spawnRynthExplosion.maxSpawn = 5;
                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase6)
                {
                    if (timeCurrentPhase.CompareTo(timePhase6) > 0)
                    {
                        difficultyCurrent = DifficultyLevel.DifficultyPhase7;
                        timeCurrentPhase = TimeSpan.Zero;

                        DisableAllSpawn();
                        SpawnWave(GetWaveRandomMedium());
                        SpawnWave(GetWaveRandomMedium());
                        SpawnWave(GetWaveRandomMedium());
                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase7)
                {
                    if (timeCurrentPhase.CompareTo(timePhase7) > 0)
                    {
                        timeCurrentPhase = TimeSpan.Zero;

                        DisableAllSpawn();
                        // Phase 8 brings the first hard wave, paired with a medium one. Phase 9
                        // adds an easy wave to that pair.
                        SpawnWave(GetWaveRandomHard());
                        SpawnWave(GetWaveRandomMedium());

                        difficultyCurrent = DifficultyLevel.DifficultyPhase8;
                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase8)
                {
                    if (timeCurrentPhase.CompareTo(timePhase8) > 0)
                    {
                        timeCurrentPhase = TimeSpan.Zero;
                        DisableAllSpawn();
                        SpawnWave(GetWaveRandomHard());
                        SpawnWave(GetWaveRandomMedium());
                        SpawnWave(GetWaveRandomEasy());

                        difficultyCurrent = DifficultyLevel.DifficultyPhase9;
                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase9)
                {
                    if (timeCurrentPhase.CompareTo(timePhase9) > 0)
                    {
                        timeCurrentPhase = TimeSpan.Zero;
                        DisableAllSpawn();
                        // Phase 10 opens with one hard and two medium waves.
                        SpawnWave(GetWaveRandomHard());
                        SpawnWave(GetWaveRandomMedium());
                        SpawnWave(GetWaveRandomMedium());
                        timePerformed++;

                        difficultyCurrent = DifficultyLevel.DifficultyPhase10;
                    }
                }
                else if (difficultyCurrent == DifficultyLevel.DifficultyPhase10)
                {
                    // Phase 10 loops. Each time its 15 s are exceeded, it stays in phase 10 and
                    // rerolls two hard and two medium waves. From just after 115 s, the waves
                    // therefore change every 15 s with no further phase change.
                    if (timeCurrentPhase.CompareTo(timePhase10) > 0)
                    {
                        timeCurrentPhase = TimeSpan.Zero;
                        DisableAllSpawn();
                        SpawnWave(GetWaveRandomHard());
                        SpawnWave(GetWaveRandomHard());
                        SpawnWave(GetWaveRandomMedium());
                        SpawnWave(GetWaveRandomMedium());
                    }
                }
            }
        }

        public override void RemoveEntitiesFromWorld()
        {      
            base.RemoveEntitiesFromWorld();
        }

        public override Vector3 GetShipSpawnPoint()
        {
            // The ship always spawns at the world origin.
            return (new Vector3(0, 0, 0));
        }

        // specific functions

        private void DisableAllSpawn()
        {
            // Ends the current phase's waves. Every wave zone's cap goes to zero, except the
            // medium edge-wanderer zone, which is switched off through IsActive because
            // SetWandererMedium turns it on that way. The bonus zone returns to 10 spawns every
            // 0.75 s. currentWaves is emptied, so the next picks may choose any type again.
            spawnCloudsHoizontalEasy.maxSpawn = 0;
            spawnCloudsVerticalEasy.maxSpawn = 0;
            spawnExplosionEasy.maxSpawn = 0;
            spawnWandererEasy.maxSpawn = 0;
            spawnEyeEasy.maxSpawn = 0;

            spawnCloudsHoizontalMedium.maxSpawn = 0;
            spawnCloudsVerticalMedium.maxSpawn = 0;
            spawnExplosionMedium.maxSpawn = 0;
            spawnWandererMedium.maxSpawn = 0;
            spawnWandererAtEdgeMedium.IsActive = false;
            spawnEyeMedium.maxSpawn = 0;

            spawnCloudsHoizontalHard.maxSpawn = 0;
            spawnCloudsVerticalHard.maxSpawn= 0;
            spawnExplosionHard.maxSpawn = 0;
            spawnEyeHard.maxSpawn = 0;
            spawnWandererHard.maxSpawn = 0;

            bonusZone.maxSpawn = 10;
            bonusZone.TimeBetweenSpawns = TimeSpan.FromSeconds(0.75f);

            currentWaves.Clear();
        }

        private void SetCloudsToEasy()
        {
            // Easy clouds spawn in both directions every second with a cap of 15. Unlike the
            // medium tier, DifficultyLevel is not set here.
            spawnCloudsHoizontalEasy.TimeBetweenSpawns = TimeSpan.FromSeconds(1);
            spawnCloudsHoizontalEasy.maxSpawn = 15;

            spawnCloudsVerticalEasy.TimeBetweenSpawns = TimeSpan.FromSeconds(1);
            spawnCloudsVerticalEasy.maxSpawn = 15;
        }

        private void SetWandererEasy()
        {
            // Easy wanderers come as a short burst capped at 3, one every half second.
            spawnWandererEasy.TimeBetweenSpawns = TimeSpan.FromSeconds(0.5);
            spawnWandererEasy.maxSpawn = 3;
        }

        private void SetEyesEasy()
        {
            // Eye waves also raise the bonus zone cap. If a phase picks two eye tiers, whichever
            // is spawned last sets the bonus values. Easy eyes: 9 at 0.25 s, bonus cap 12.
            spawnEyeEasy.TimeBetweenSpawns = TimeSpan.FromSeconds(0.25);
            spawnEyeEasy.maxSpawn = 9;

            bonusZone.maxSpawn = 12;
            bonusZone.TimeBetweenSpawns = TimeSpan.FromSeconds(0.75f);
        }

        private void SetExplosionsEasy()
        {
            spawnExplosionEasy.TimeBetweenSpawns = TimeSpan.FromSeconds(1.0f);
            spawnExplosionEasy.maxSpawn = 2;
        }
        
        private void SetCloudsToMedium()
        {
            // Medium clouds spawn 25 per direction at 0.75 s, and both zones get a DifficultyLevel
            // of 0.4.
            spawnCloudsHoizontalMedium.TimeBetweenSpawns = TimeSpan.FromSeconds(0.75f);
            spawnCloudsHoizontalMedium.maxSpawn = 25;
            spawnCloudsHoizontalMedium.DifficultyLevel = 0.4f;

            spawnCloudsVerticalMedium.TimeBetweenSpawns = TimeSpan.FromSeconds(0.75f);
            spawnCloudsVerticalMedium.maxSpawn = 25;
            spawnCloudsVerticalMedium.DifficultyLevel = 0.4f;
        }

        private void SetWandererMedium()
        {
            // Medium wanderers also use the edge zone, which gets a 12 s interval and is enabled
            // through IsActive instead of a cap.
            spawnWandererMedium.TimeBetweenSpawns = TimeSpan.FromSeconds(0.5);
            spawnWandererMedium.maxSpawn = 15;

            spawnWandererAtEdgeMedium.TimeBetweenSpawns = TimeSpan.FromSeconds(12);
            spawnWandererAtEdgeMedium.IsActive = true;
        }

        private void SetEyesMedium()
        {
            // Medium eyes: cap of 18 at 0.4 s, with the bonus cap raised to 16.
            spawnEyeMedium.TimeBetweenSpawns = TimeSpan.FromSeconds(0.4);
            spawnEyeMedium.maxSpawn = 18;

            bonusZone.maxSpawn = 16;
            bonusZone.TimeBetweenSpawns = TimeSpan.FromSeconds(0.75f);
        }

        private void SetExplosionsMedium()
        {
           // Medium explosions: up to 5, one every 0.4 s.
           spawnExplosionMedium.TimeBetweenSpawns = TimeSpan.FromSeconds(0.4);
           spawnExplosionMedium.maxSpawn = 5;
        }

        private void SetCloudsToHard()
        {
            // Hard clouds use the big cloud types, with a cap of 8 per direction at one per
            // second.
            spawnCloudsHoizontalHard.TimeBetweenSpawns = TimeSpan.FromSeconds(1.0f);
            spawnCloudsHoizontalHard.maxSpawn = 8;

            spawnCloudsVerticalHard.TimeBetweenSpawns = TimeSpan.FromSeconds(1.0f);
            spawnCloudsVerticalHard.maxSpawn = 8;
        }

        private void SetWandererHard()
        {
            // Hard wanderers: up to 25, one every 0.25 s.
            spawnWandererHard.TimeBetweenSpawns = TimeSpan.FromSeconds(0.25f);
            spawnWandererHard.maxSpawn = 25;
        }

        private void SetEyesHard()
        {
            // Hard eyes: 32 at 0.8 s, with the bonus cap raised to 19.
            spawnEyeHard.TimeBetweenSpawns = TimeSpan.FromSeconds(0.8);
            spawnEyeHard.maxSpawn = 32;

            bonusZone.maxSpawn = 19;
            bonusZone.TimeBetweenSpawns = TimeSpan.FromSeconds(0.75f);
        }

        private void SetExplosionsHard()
        {
            // Hard explosions: cap of 1 with a 2.5 s interval.
            spawnExplosionHard.TimeBetweenSpawns = TimeSpan.FromSeconds(2.5);
            spawnExplosionHard.maxSpawn = 1;
        }

        private WaveType GetWaveRandomEasy()
        {
            // Each picker draws from its tier pool through GetRandomFromList, so the result is
            // never a type already active in this phase.
            return GetRandomFromList(allWaveEasy);
        }

        private WaveType GetWaveRandomMedium()
        {
            return GetRandomFromList(allWaveMedium);
        }

        private WaveType GetWaveRandomHard()
        {
            return GetRandomFromList(allWaveHard);
        }

        private WaveType GetRandomFromList(List<WaveType> listToTakeFrom)
        {
            // Keeps the pool's types that are not in currentWaves and returns one uniformly at
            // random. Random.Next excludes its upper bound, so with 3 candidates the index is 0, 1
            // or 2. The pick is not recorded here. SpawnWave records it, so each pick must be
            // spawned before the next pick, or the same type could be drawn again.
            waveSpawnable.Clear();

            foreach (WaveType type in listToTakeFrom)
            {
                if (!currentWaves.Contains(type))
                {
                    waveSpawnable.Add(type);
                }
            }

            int nbType = waveSpawnable.Count;
            int randomValue = randomGen.Next(0, nbType);

            return waveSpawnable[randomValue];
        }
        
        private void SpawnWave(WaveType waveType)
        {
            // Runs the Set method that matches the wave type and records the type in currentWaves.
            // The final else catches any value outside the twelve named types. It logs that value
            // and leaves currentWaves unchanged.
            bool execited = true;
            
            if (waveType == WaveType.CloudEasy)
            {
                SetCloudsToEasy();
            }
            else if (waveType == WaveType.ExplosionEasy)
            {
                SetExplosionsEasy();
            }
            else if (waveType == WaveType.EyeEasy)
            {
                SetEyesEasy();
            }
            else if (waveType == WaveType.WandererEasy)
            {
                SetWandererEasy();
            }
            else if (waveType == WaveType.CloudMedium)
            {
                SetCloudsToMedium();
            }
            else if (waveType == WaveType.ExplosionMedium)
            {
                SetExplosionsMedium();
            }
            else if (waveType == WaveType.EyeMedium)
            {
                SetEyesMedium();
            }
            else if (waveType == WaveType.WandererMedium)
            {
                SetWandererMedium();
            }
            else if (waveType == WaveType.CloudHard)
            {
                SetCloudsToHard();
            }
            else if (waveType == WaveType.ExplosionHard)
            {
                SetExplosionsHard();
            }
            else if (waveType == WaveType.EyeHard)
            {
                SetEyesHard();
            }
            else if (waveType == WaveType.WandererHard)
            {
                SetWandererHard();
            }
            else
            {
                Console.WriteLine("[SpawnWave]ERROR wrong wave type : " + waveType.ToString());
                execited = false;
            }

            if (execited)
            {
                currentWaves.Add(waveType);
            }
        }

        public override void OnContestantDeath(bool fromTrialMode)
        {
            // Passes straight to the base class. This level adds nothing of its own on a
            // contestant's death.
            base.OnContestantDeath(fromTrialMode);
        }
    }
}
