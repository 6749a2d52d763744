/*
 * Sets up a level with the same five coloured Rynths at random positions and a simple bonus
 * spawner. It adds a SpawnExplosionLevel4 spawn zone over the safe area that fires every 2500 ms.
 * Only allRynths is owned here: it is updated while the level runs, drawn, and disposed and
 * cleared on both Dispose paths. Completion ignores bonuses and depends only on no Rynth reporting
 * bIsInCell; the next level is Level5.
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
    public class Level4 : LevelBase
    {
        public List<BasicRynth> allRynths = new List<BasicRynth>();

        public Level4(Peldaro in_game)
            : base(in_game)
        {
            // Constructing the level populates it, and repeated StartLevel calls keep appending
            // Rynths unless the list was emptied first.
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

            SpawnerZone newSpawnZone = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnExplosionLevel4, 0.25f);
            // maxSpawn is left at whatever SpawnerZone sets by itself, unlike Level3, which caps
            // it.
            newSpawnZone.TimeBetweenSpawns = new TimeSpan(0, 0, 0, 0, 2500);
            allSpawnZone.Add(newSpawnZone);

            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level4InstructionsHD");
            }
            textureStory = myGame.Content.Load<Texture2D>("Images/Level4Story");
        }

        protected override void Dispose(Boolean disposing)
        {
            base.Dispose(disposing);

            foreach (BasicRynth curRynthItem in allRynths)
            {
                curRynthItem.Dispose();
            }
            allRynths.Clear();

            // Dropping the reference lets a later StartLevel load the instructions texture anew;
            // DisposeForRestart keeps it instead.
            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }

        public override void DisposeForRestart()
        {
            base.DisposeForRestart();

            // Clear list of dots, and dispose of stuff
            foreach (BasicRynth curRynthItem in allRynths)
            {
                curRynthItem.Dispose();
            }
            allRynths.Clear();
        }

        public override void Draw()
        {
            base.Draw();

            foreach (BasicRynth curRynthItem in allRynths)
            {
                curRynthItem.Draw();
            }
        }

        public override void DrawDebug()
        {
            base.DrawDebug();

            foreach (BasicRynth curRynthItem in allRynths)
            {
                curRynthItem.Draw();
            }
        }

        public override void Update(GameTime elapsedTime)
        {
            // Rynths only move in the running state, while base.Update runs every frame after
            // them.
            if (myState == LevelState.LevelRunning)
            {
                // Update list of dots
                foreach (BasicRynth curRynthItem in allRynths)
                {
                    curRynthItem.Update(elapsedTime);
                }
            }

            // Base Update
            base.Update(elapsedTime);
        }

        public override void RemoveEntitiesFromWorld()
        {
            // Nothing level-specific is pruned here; all removal is left to the base class.
            base.RemoveEntitiesFromWorld();
        }

        public override Boolean isLevelFinished()
        {
            // True on an empty list; otherwise one Rynth with bIsInCell set keeps the level from
            // ending, and taken bonuses play no part.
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

            // The base call runs before nextLevel is set to a fresh Level5.
            nextLevel = new Level5(myGame);
        }
    }
}
