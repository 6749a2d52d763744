/*
 * Defines the first regular level. It builds the HD layout, adds a simple bonus spawner and places
 * five coloured rynths at random positions. It then loads the level's instruction and story
 * textures. The level reports itself finished once no rynth is still in its cell, and it then
 * chains to Level2. The rynths are updated, drawn and disposed alongside the base level's own
 * entities.
 */
using Peldaro.Gameplay;
using Microsoft.Xna.Framework;
using Peldaro.Gameplay.Rynth;
using Peldaro.Ennemies;
using System.Collections.Generic;

namespace Peldaro.Levels
{
    public class Level1 : LevelBase
    {
        public List<BasicRynth> allRynths = new List<BasicRynth>();

        public Level1(Peldaro in_game)
            : base(in_game)
        {
            // Setup runs from the constructor, so the level is ready as soon as it is created.
            StartLevel();
        }

        public override void StartLevel()
        {
            // The base setup runs first, then the HD layout is built before the spawner and rynths
            // are placed in it.
            base.StartLevel();
			
			BuildHDLevel();
			
			CreateSimpleBonusSpawner();

            allRynths.Add(new BlueRynth(myGame, getRandomPosition(), Vector2.One));
            allRynths.Add(new GreenRynth(myGame, getRandomPosition(), Vector2.One));
            allRynths.Add(new RedRynth(myGame, getRandomPosition(), Vector2.One));
            allRynths.Add(new YellowRynth(myGame, getRandomPosition(), Vector2.One));
            allRynths.Add(new IndigoRynth(myGame, getRandomPosition(), Vector2.One));
			
            // The instruction texture is loaded only when it is still null, so a restart keeps it;
            // the story texture is reloaded on every start.
            if (textureInstructions == null)
                textureInstructions = myGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Images/Level1InstructionsHD");
            textureStory = myGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Images/Level1Story");
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Dispose();
            }
            allRynths.Clear();

            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }

        public override void DisposeForRestart()
        {
            base.DisposeForRestart();
            // Restart disposes and clears the rynths so that StartLevel can add a fresh set
            // without duplicates.
            foreach (BasicRynth rynth in allRynths)
            {
                rynth.Dispose();
            }
            allRynths.Clear();
        }

        public override bool isLevelFinished()
        {
            bool areRynthsDead = true;

            foreach (BasicRynth rynth in allRynths)
            {
                // Any single rynth still in its cell keeps the level running; an empty list counts
                // as finished.
                if (rynth.bIsInCell == true)
                    areRynthsDead = false;
            }

            return areRynthsDead;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            nextLevel = new Level2(myGame);
        }

		public override void Draw()
		{
			base.Draw();
			foreach (BasicRynth rynth in allRynths)
            {
                rynth.Draw();
            }
		}
		public override void DrawDebug()
		{
			base.DrawDebug();
			foreach (BasicRynth rynth in allRynths)
            {
                // The debug pass also draws the rynths with their normal Draw.
                rynth.Draw();
            }
		}

        public override void Update(GameTime elapsedTime)
        {
            base.Update(elapsedTime);

            // Rynths stay frozen while the level is starting or while the instructions are fading.
            if (myState != LevelState.LevelStarting && myState != LevelState.InstructionsFading)
            {
                foreach (BasicRynth rynth in allRynths)
                {
                    rynth.Update(elapsedTime);
                }
            }
        }

        public override void RemoveEntitiesFromWorld()
        {
            base.RemoveEntitiesFromWorld();
        }

    }
}
