/*
 * Sets up and runs a level holding five coloured Rynths at random positions, a simple bonus
 * spawner and one SpawnPeepeLevel3 spawn zone over the safe area. That zone is capped at 15 spawns
 * at 300 ms intervals. Peepe enemies enter allPeepe only through AddNewPeepe and leave it in
 * RemoveEntitiesFromWorld once flagged. The level is finished after 8 bonuses are taken and no
 * Rynth reports bIsInCell, and it then builds Level4. Both Dispose paths dispose every Rynth and
 * Peepe and empty the lists.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Peldaro.Gameplay;
using Peldaro.Gameplay.Rynth;
using Peldaro.Ennemies;

namespace Peldaro.Levels
{
    public class Level3 : LevelBase
    {
        public List<BasicRynth> allRynths = new List<BasicRynth>();
        public List<PeepeTheVicious> allPeepe = new List<PeepeTheVicious>();

        /// <summary>
        /// Needed count of taken bonuses; isLevelFinished checks it first and the bottom-center
        /// counter shows it.
        /// </summary>
        private int nbBonusNecessaryToFinish = 8;

        public Level3(Peldaro in_game)
            : base(in_game)
        {
            // StartLevel only appends to allRynths, so a second call without DisposeForRestart
            // emptying the lists first adds another five Rynths.
            StartLevel();
        }

        public override void StartLevel()
        {
            base.StartLevel();

            BuildHDLevel();

            CreateSimpleBonusSpawner();

            allRynths.Add(new BlueRynth(myGame, getRandomPosition(), Vector2.One));
            allRynths.Add(new GreenRynth(myGame, getRandomPosition(), Vector2.One));
            allRynths.Add(new RedRynth(myGame, getRandomPosition(), Vector2.One));
            allRynths.Add(new YellowRynth(myGame, getRandomPosition(), Vector2.One));
            allRynths.Add(new IndigoRynth(myGame, getRandomPosition(), Vector2.One));

            SpawnerZone newSpawnZone = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnPeepeLevel3, 0f);
            newSpawnZone.maxSpawn = 15;
            newSpawnZone.TimeBetweenSpawns = new TimeSpan(0, 0, 0, 0, 300);
            allSpawnZone.Add(newSpawnZone);

            // Instructions load only while the field is null, and Dispose nulls it, so they load
            // again after disposal; the story texture is reloaded on every StartLevel.
            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level3InstructionsHD");
            }
            textureStory = myGame.Content.Load<Texture2D>("Images/Level3Story");
        }

        protected override void Dispose(Boolean disposing)
        {
            // The base level is disposed before this level's own Rynths and Peepe.
            base.Dispose(disposing);

            foreach (BasicRynth curRynthItem in allRynths)
            {
                curRynthItem.Dispose();
            }
            foreach (PeepeTheVicious curPeepeItem in allPeepe)
            {
                curPeepeItem.Dispose();
            }
            allRynths.Clear();
            allPeepe.Clear();

            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }

        public override void DisposeForRestart()
        {
            // Unlike Dispose, this path keeps the instructions texture, so a restart reuses it
            // instead of loading it again.
            base.DisposeForRestart();

            // Clear list of dots, and dispose of stuff
            foreach (BasicRynth curRynthItem in allRynths)
            {
                curRynthItem.Dispose();
            }
            foreach (PeepeTheVicious curPeepeItem in allPeepe)
            {
                curPeepeItem.Dispose();
            }
            allRynths.Clear();
            allPeepe.Clear();
        }

        public override void Draw()
        {
            base.Draw();

            foreach (BasicRynth curRynthItem in allRynths)
            {
                curRynthItem.Draw();
            }
            foreach (PeepeTheVicious curPeepeItem in allPeepe)
            {
                curPeepeItem.Draw();
            }
        }

        public override void DrawDebug()
        {
            base.DrawDebug();

            foreach (BasicRynth curRynthItem in allRynths)
            {
                curRynthItem.Draw();
            }
            foreach (PeepeTheVicious curPeepeItem in allPeepe)
            {
                curPeepeItem.DrawDebug();
            }
        }

        public override void Update(GameTime elapsedTime)
        {
            // Rynths and Peepe only move while the level is running, but base.Update still runs
            // every frame, after them.
            if (myState == LevelState.LevelRunning)
            {
                // Update list of dots
                foreach (BasicRynth curRynthItem in allRynths)
                {
                    curRynthItem.Update(elapsedTime);
                }
                foreach (PeepeTheVicious curPeepeItem in allPeepe)
                {
                    curPeepeItem.Update(elapsedTime);
                }
            }

            // Base Update
            base.Update(elapsedTime);
        }

        public override void RemoveEntitiesFromWorld()
        {
            base.RemoveEntitiesFromWorld();

            // The index steps back after RemoveAt, so the element that shifts into slot i is
            // checked too and adjacent removals take one pass.
            for (int i = 0; i < allPeepe.Count; i++)
            {
                if (allPeepe[i].RemoveFromWorld == true)
                {
                    // Each flagged Peepe is disposed before its reference leaves the list.
                    allPeepe[i].Dispose();
                    allPeepe.RemoveAt(i);
                    i--;
                }
            }
        }

        public override void AddNewPeepe(PeepeTheVicious newPeepe)
        {
            allPeepe.Add(newPeepe);
        }

        public override int GetPeepeCount()
        {
            return allPeepe.Count;
        }

        public override Boolean isLevelFinished()
        {
            // The bonus count gates everything: with 7 of 8 taken, the Rynth positions are not
            // even checked.
            if (nbBonusTaken < nbBonusNecessaryToFinish)
            {
                return false;
            }

            // Starts true, so an empty allRynths leaves the bonus count as the only requirement;
            // any single Rynth still in a cell makes the result false.
            bool AllOnGoal = true;
            foreach (BasicRynth curRynthItem in allRynths)
            {
                if (curRynthItem.bIsInCell == true)
                {
                    AllOnGoal = false;
                }
            }

            return AllOnGoal;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();

            // Level4's constructor calls its StartLevel, so the next level is fully populated as
            // soon as it is created here.
            nextLevel = new Level4(myGame);
        }

        public override void DrawAfterPostProcess()
        {
            base.DrawAfterPostProcess();
            // After 3 bonuses this shows "Bonus : 3 / 8".
            DrawInBottomCenter("Bonus : " + nbBonusTaken + " / " + nbBonusNecessaryToFinish, Color.White);
        }
    }
}
