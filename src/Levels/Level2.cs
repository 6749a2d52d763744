/*
 * Sets up an early level with five rynths at random positions and one half-eye at the level
 * center, and hands off to Level3 when it is done. StartLevel fills both lists and loads the
 * instruction and story images. Update advances the entities only while the level is running, and
 * the level finishes once no rynth has bIsInCell set. Dispose and DisposeForRestart both dispose
 * the entities and clear the lists; only Dispose drops the instruction texture.
 */
using System.Collections.Generic;


using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Peldaro.Levels
{
    public class Level2 : LevelBase
    {

        public List<Gameplay.Rynth.BasicRynth> allRynths = new List<Gameplay.Rynth.BasicRynth>();
        public List<Ennemies.TheHalfEye> allHalfEye = new List<Ennemies.TheHalfEye>();

               public Level2( Peldaro in_game) : base(in_game)
        {
            // Building the level in the constructor means each new Level2 starts with its rynths
            // and half-eye already placed.
            StartLevel();
        }

               public override void StartLevel()
               {
                   base.StartLevel();

                   BuildHDLevel();
                   CreateSimpleBonusSpawner();

                   // Each rynth gets its own getRandomPosition call, so the layout changes every
                   // time StartLevel runs.
                   allRynths.Add(new Gameplay.Rynth.BlueRynth(myGame, getRandomPosition(), Vector2.One));
                   allRynths.Add(new Gameplay.Rynth.GreenRynth(myGame, getRandomPosition(), Vector2.One));
                   allRynths.Add(new Gameplay.Rynth.RedRynth(myGame, getRandomPosition(), Vector2.One));
                   allRynths.Add(new Gameplay.Rynth.YellowRynth(myGame, getRandomPosition(), Vector2.One));
                   allRynths.Add(new Gameplay.Rynth.IndigoRynth(myGame, getRandomPosition(), Vector2.One));

                   // In the argument slots Level19 names speed, cone size and cone width, this
                   // half-eye gets 0.01, 25 and 8: a longer, narrower cone than Level19's 17.5 by
                   // 15.
                   allHalfEye.Add(new Ennemies.TheHalfEye(myGame, Center, new Vector2(1, 1), 0, 0.01f, 25, 8));

                   if (textureInstructions == null)
                   {
                       textureInstructions = myGame.Content.Load<Texture2D>("Images/Level2InstructionsHD");
                   }

                   // Unlike the instructions, the story image is loaded on every StartLevel call.
                   textureStory = myGame.Content.Load<Texture2D>("Images/Level2Story");
              }

        /// <summary>
        /// Base clean-up runs first, then every entity is disposed and both lists are emptied; the
        /// texture field is only set to null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
                   base.Dispose(disposing);

                   foreach (var rynth in allRynths)
                   {
                       rynth.Dispose();
                   }
                   foreach (var hE in allHalfEye)
                   {
                       hE.Dispose();
                   }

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


            foreach (var rynth in allRynths)
            {
                rynth.Dispose();
            }
            foreach (var hE in allHalfEye)
            {
                hE.Dispose();
            }

            allRynths.Clear();
            allHalfEye.Clear();
        }

        public override void Draw()
        {
                   base.Draw();

                   foreach (var rynth in allRynths)
                   {
                       rynth.Draw();
                   }

                   foreach (var hE in allHalfEye)
                   {
                       hE.Draw();
                   }

        }

        public override void DrawDebug()
        {
                   base.DrawDebug();


                   // DrawDebug draws rynths normally and switches only the half-eye to its debug
                   // form.
                   foreach (var rynth in allRynths)
                   {
                       rynth.Draw();
                   }

                   foreach (var hE in allHalfEye)
                   {
                       hE.DrawDebug();
                   }
        }

        public override void Update(GameTime elapsedTime)
        {
                   if (myState == LevelState.LevelRunning)
                   {
                       foreach (var rynth in allRynths)
                       {
                           rynth.Update(elapsedTime);
                       }

                       foreach (var hE in allHalfEye)
                       {
                           hE.Update(elapsedTime);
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

            // Any rynth still in its cell keeps this false; with no rynths the level is finished
            // at once.
            bool retval = true;

            foreach (var rynth in allRynths)
            {
                if (rynth.bIsInCell)
                {
                    retval = false;
                }

            }

            return retval;
               }

               public override void CreateNextLevel()
               {
                   base.CreateNextLevel();

                   nextLevel = new Level3(myGame);
              }

               public override Vector3 GetShipSpawnPoint()
               {
                   // The ship appears 10 units below Center on the Y axis.
                   return Center - 10f * Vector3.UnitY;
               }
    }
}
