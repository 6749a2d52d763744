/*
 * Sets up a level with five creatures, four on the corners of a square around Center and one at
 * Center, plus a bonus spawner and a shelter spawn zone. Creatures update only while the level is
 * running, and each frame they update before the base level does. The level counts as finished
 * once no creature reports bIsInCell. Both Dispose and DisposeForRestart dispose the creatures and
 * empty the list, and Level7 follows.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Peldaro.Gameplay;
using Peldaro.Gameplay.Rynth;

namespace Peldaro.Levels
{
    public class Level6 : LevelBase
    {
        public List<BasicRynth> allRynths = new List<BasicRynth>();

        public Level6(Peldaro in_game)
            : base(in_game)
        {
            // Level construction runs the full setup, so a new Level6 already holds all five
            // creatures.
            StartLevel();
        }
        public override void StartLevel()
        {
            base.StartLevel();

            BuildHDLevel();

            CreateSimpleBonusSpawner();

            // Corner offset along both axes: blue at Center+(17.5,17.5), green (-17.5,17.5), red
            // (-17.5,-17.5), yellow (17.5,-17.5), each about 24.7 units from Center.
            float distToCenter = 17.5f;
            Vector3 positionBlueRynth = Center +  distToCenter* 
                (Vector3.UnitX + Vector3.UnitY);
            allRynths.Add(new BlueRynth(myGame, positionBlueRynth, Vector2.One));

            Vector3 positionGreenRynth = Center + distToCenter *  
                (-Vector3.UnitX + Vector3.UnitY);
            allRynths.Add(new GreenRynth(myGame, positionGreenRynth, Vector2.One));

            Vector3 positionRedRynth = Center + distToCenter *  
                (-Vector3.UnitX - Vector3.UnitY);
            allRynths.Add(new RedRynth(myGame, positionRedRynth, Vector2.One));

            Vector3 positionYellowRynth = Center + distToCenter *  
                (Vector3.UnitX - Vector3.UnitY);
            allRynths.Add(new YellowRynth(myGame, positionYellowRynth, Vector2.One));

            Vector3 positionIndigoRynth = Center;
            allRynths.Add(new IndigoRynth(myGame, positionIndigoRynth, Vector2.One));

            SpawnerZone newSpawnZone = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnShelterLevel6, 0.5f);
            // Arguments are days, hours, minutes, seconds and milliseconds, so spawns are 7.5
            // seconds apart.
            newSpawnZone.TimeBetweenSpawns = new TimeSpan(0, 0, 0, 7,500);
            allSpawnZone.Add(newSpawnZone);

            // Load the instructions
            if (textureInstructions == null)
            {
                // The null check keeps an already loaded texture from being loaded again if
                // StartLevel runs more than once.
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level6InstructionsHD");
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            foreach (BasicRynth aRynth in allRynths)
            {
                aRynth.Dispose();
            }
            // Clearing after disposal keeps a later StartLevel from adding to stale, disposed
            // creatures.
            allRynths.Clear();
            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }

        public override void DisposeForRestart()
        {
            // Unlike Dispose, the instruction texture reference is kept here.
            base.DisposeForRestart();
            foreach (BasicRynth aRynth in allRynths)
            {
                aRynth.Dispose();
            }
            allRynths.Clear();
        }

        public override void Draw()
        {
            base.Draw();
            foreach (BasicRynth aRynth in allRynths)
            {
                aRynth.Draw();
            }

        }

        public override void DrawDebug()
        {
            base.DrawDebug();
            foreach (BasicRynth aRynth in allRynths)
            {
                aRynth.Draw();
            }
        }

        public override void Update(GameTime elapsedTime)
        {
            
            if (myState == LevelState.LevelRunning)
            {
                foreach (BasicRynth aRynth in allRynths)
                {
                    aRynth.Update(elapsedTime);
                }
            }
            base.Update(elapsedTime);
        }

        public override void RemoveEntitiesFromWorld()
        {
   
            base.RemoveEntitiesFromWorld();
        }

        public override bool isLevelFinished()
        {
            // Starts true, so an empty creature list also counts as finished.
            bool toReturn = true;
            foreach (BasicRynth aRynth in allRynths)
            {
                if (aRynth.bIsInCell)
                {
                    toReturn = false;
                }
            }
            return toReturn;
        }

        
        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            nextLevel = new Level7(myGame);
        }

        public override Vector3 GetShipSpawnPoint()
        {
           // Spawn point Center+(10,-10) lies on the same diagonal as the yellow creature at
           // (17.5,-17.5), nearer the centre.
           return Center + 10 * Vector3.UnitX - 10 * Vector3.UnitY;
        }



    }
}
