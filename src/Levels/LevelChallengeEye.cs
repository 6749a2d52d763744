/*
 * Runs an endless score challenge in which difficulty rises through seven timed phases. StartLevel
 * creates three spawner zones: rynth colour explosions and wandering eyes inside the safe area,
 * and bonuses across the whole level. Update adds score for time survived and moves to the next
 * phase every 15 seconds, tightening the spawn timings and raising the caps. Killing a wandering
 * eye adds points, and both kinds of score grow exponentially with the number of bonuses taken.
 * The level never reports completion on its own.
 */
using System;
using Peldaro.Ennemies;
using Peldaro.Gameplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Peldaro.Levels
{
	public class LevelChallengeEye : LevelBase
    {
		SpawnerZone rynthExplosion;
		SpawnerZone bonusZone;
		SpawnerZone spawnWanderingEye;
		
		/// <summary>
		/// Current phase, advanced only forward by Update and never reset except in StartLevel.
		/// </summary>
		private DifficultyLevel difficultyCurrent;
		private TimeSpan timeCurrentPhase;
		private TimeSpan timePhase1;
		private TimeSpan timePhase2;
		private TimeSpan timePhase3;
		private TimeSpan timePhase4;
		private TimeSpan timePhase5;
		private TimeSpan timePhase6;
		
		private enum DifficultyLevel
		{
			DifficultyPhase1,
			DifficultyPhase2,
			DifficultyPhase3,
			DifficultyPhase4,
			DifficultyPhase5,
			DifficultyPhase6,
			DifficultyPhase7
		}
		
        public LevelChallengeEye(Peldaro in_game)
            : base(in_game)
        {
            StartLevel();
			ChallengeType = Tools.ScoreSheet.ChallengeType.ChallengeEye;
        }

        public override void StartLevel()
        {
            base.StartLevel();
			// The bonus count starts at 1, so the multiplier 1.09^nbBonusTaken is 1.09 from the
			// very start.
			nbBonusTaken = 1;
			nbPoints = 0f;
			pointsBonusExpo = 1.09f;
			
			timeCurrentPhase = TimeSpan.Zero;
			difficultyCurrent = DifficultyLevel.DifficultyPhase1;
			timePhase1 = TimeSpan.FromSeconds(15);
			timePhase2 = TimeSpan.FromSeconds(15);
			timePhase3 = TimeSpan.FromSeconds(15);
			timePhase4 = TimeSpan.FromSeconds(15);
			timePhase5 = TimeSpan.FromSeconds(15);
			timePhase6 = TimeSpan.FromSeconds(15);
			
			BuildHDLevel();
			
			// Explosions spawn every 5 seconds with at most 4 at once at first, both values raised
			// in later phases.
			rynthExplosion = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.RynthColorExplosion, 0f);
			rynthExplosion.TimeBetweenSpawns = TimeSpan.FromSeconds(5);
			rynthExplosion.maxSpawn = 4;
            allSpawnZone.Add(rynthExplosion);
			
			// Bonuses spawn across the full level area rather than only the safe area.
			bonusZone = new SpawnerZone(myGame, this, BottomLeftcorner, Size, SpawnerZone.SpawnType.ShadowBonusChallengeEye, 0f);
			bonusZone.maxSpawn = 15;
			bonusZone.TimeBetweenSpawns = TimeSpan.FromSeconds(0.75);
			allSpawnZone.Add(bonusZone);
			
			spawnWanderingEye = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnWanderingEyes, 0f);
			spawnWanderingEye.TimeBetweenSpawns = TimeSpan.FromSeconds(0.25);
			spawnWanderingEye.maxSpawn = 12;
            allSpawnZone.Add(spawnWanderingEye);
			
			if (textureInstructions == null)
                textureInstructions = myGame.Content.Load<Texture2D>("Images/InstructionChallengeEyes");
        }
		
		protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            
            if (disposing && textureInstructions != null)
            {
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
			
			if(myState == LevelState.LevelRunning)
			{
				// The score per second is 16 × 1.09^nbBonusTaken; with one bonus taken that is
				// about 17.44 points per second. Real elapsed time is used, not game time.
				AddScoreFromTime((float)elapsedTime.ElapsedRealTime.TotalSeconds * pointsPerSeconds * (float)Math.Pow(pointsBonusExpo, nbBonusTaken));
				
				// The phase clock resets to zero on each transition, so every phase lasts its own
				// 15 seconds after the previous one ends.
				timeCurrentPhase += elapsedTime.ElapsedRealTime;
				
				if(difficultyCurrent == DifficultyLevel.DifficultyPhase1)
				{
					// CompareTo greater than 0 means strictly longer than the phase duration; at
					// most one phase advances per frame.
					if(timeCurrentPhase.CompareTo(timePhase1) > 0)
					{
						difficultyCurrent = DifficultyLevel.DifficultyPhase2;
						timeCurrentPhase = TimeSpan.Zero;
						rynthExplosion.TimeBetweenSpawns = TimeSpan.FromSeconds(4);
						// The eye spawn interval rises from 0.25 s to 0.35 s here but the cap goes
						// from 12 to 18, so more eyes can be present at once.
						spawnWanderingEye.TimeBetweenSpawns = TimeSpan.FromSeconds(0.35);
						spawnWanderingEye.maxSpawn = 18;
					}
				}
				else if(difficultyCurrent == DifficultyLevel.DifficultyPhase2)
				{
					if(timeCurrentPhase.CompareTo(timePhase2) > 0)
					{
						difficultyCurrent = DifficultyLevel.DifficultyPhase3;
						timeCurrentPhase = TimeSpan.Zero;
						rynthExplosion.TimeBetweenSpawns = TimeSpan.FromSeconds(3);
						rynthExplosion.maxSpawn = 5;
						spawnWanderingEye.TimeBetweenSpawns = TimeSpan.FromSeconds(0.5);
						spawnWanderingEye.maxSpawn = 24;
					}
				}
				else if(difficultyCurrent == DifficultyLevel.DifficultyPhase3)
				{
					if(timeCurrentPhase.CompareTo(timePhase3) > 0)
					{
						difficultyCurrent = DifficultyLevel.DifficultyPhase4;
						timeCurrentPhase = TimeSpan.Zero;
						spawnWanderingEye.TimeBetweenSpawns = TimeSpan.FromSeconds(0.4);
						spawnWanderingEye.maxSpawn = 32;
						bonusZone.TimeBetweenSpawns = TimeSpan.FromSeconds(0.5);
					}
				}
				else if(difficultyCurrent == DifficultyLevel.DifficultyPhase4)
				{
					if(timeCurrentPhase.CompareTo(timePhase4) > 0)
					{
						difficultyCurrent = DifficultyLevel.DifficultyPhase5;
						timeCurrentPhase = TimeSpan.Zero;
						rynthExplosion.maxSpawn = 6;
						spawnWanderingEye.maxSpawn = 38;
					}
				}
				else if(difficultyCurrent == DifficultyLevel.DifficultyPhase5)
				{
					if(timeCurrentPhase.CompareTo(timePhase5) > 0)
					{
						difficultyCurrent = DifficultyLevel.DifficultyPhase6;
						timeCurrentPhase = TimeSpan.Zero;
						spawnWanderingEye.maxSpawn = 41;
					}
				}
				else if(difficultyCurrent == DifficultyLevel.DifficultyPhase6)
				{
					// Phase 7 has no exit branch, so the final values stay in force for the rest
					// of the run.
					if(timeCurrentPhase.CompareTo(timePhase6) > 0)
					{
						difficultyCurrent = DifficultyLevel.DifficultyPhase7;
						timeCurrentPhase = TimeSpan.Zero;
						bonusZone.maxSpawn = 20;
					}
				}
			}
        }
        public override bool isLevelFinished()
        {
            // The challenge never ends by completion; the run ends only through other paths.
            return false;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            // After the challenge the next level is Level1.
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
		
		private const float pointsForWanderingEye = 45f;
		private const float pointsPerSeconds = 16f;
		
		public override void OnEnnemyDead(GameplayObject2D ennemyDead)
		{
			base.OnEnnemyDead(ennemyDead);
			
			if(ennemyDead is WandereringEye)
			{
				
				// Kill reward is 45 × 1.09^nbBonusTaken; with one bonus taken that is 49.05
				// points, shown as "+49" through the f0 format.
				float win = pointsForWanderingEye * (float)Math.Pow(pointsBonusExpo, nbBonusTaken);
				nbPoints += win;
                textFeedbackOnPos(ennemyDead.GetCenter(), "+" + win.ToString("f0"), 4, TimeSpan.FromSeconds(0.8f), Color.White);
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
			// The ship spawns at the world origin.
			return new Vector3(0f,0f,0f);
        }
		
		public override void OnContestantDeath(bool fromTrialMode)
		{
			base.OnContestantDeath(fromTrialMode);
		}
    }
}
