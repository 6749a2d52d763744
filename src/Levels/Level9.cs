/*
 * Sets up and runs one level: the level layout with a bonus spawner, five coloured Rynths, four
 * sweeping half-eyes and an instructions image. StartLevel, called from the constructor, fills the
 * two public lists. Update, Draw and DrawDebug forward to every entry of both lists, and the two
 * disposal paths dispose and empty them. The level counts as finished once no Rynth reports
 * bIsInCell, and Level10 is queued as the next level.
 */
using System.Collections.Generic;

using Peldaro.Ennemies;
using Peldaro.Environment;
using Peldaro.Gameplay.Rynth;

using Peldaro.Tools;
using Peldaro.Gameplay;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Peldaro.GameState;
using Peldaro.Procedural_Graphics;

namespace Peldaro.Levels
{
    public class Level9 : LevelBase
    {
        public Level9(Peldaro in_game) : base(in_game)
        {
            StartLevel();
        }

        /// <summary>
        /// These are field initialisers, which run before the constructor body, so both lists
        /// already exist when the constructor calls StartLevel.
        /// </summary>
        public List<BasicRynth> allRynths = new List<BasicRynth>();
        public List<TheHalfEye> allHalfEye = new List<TheHalfEye>();

        #region Level Management

        public override void StartLevel()
        {
            base.StartLevel();

            BuildHDLevel();

            CreateSimpleBonusSpawner();

            // The five Rynths use grid arguments (1,1), (1,3), (3,1), (3,3) and (2,2) with 3,3 as
            // the first two arguments. The order they are added is the order they are updated and
            // drawn.
            Vector3 posrynthbleu = GetPositionOnGrid(3, 3, 1, 1);
            allRynths.Add(new BlueRynth(myGame, posrynthbleu, Vector2.One));

            Vector3 posrynthvert = GetPositionOnGrid(3, 3, 1, 3);
            allRynths.Add(new GreenRynth(myGame, posrynthvert, Vector2.One));

            Vector3 posrynthrouge = GetPositionOnGrid(3, 3, 3, 1);
            allRynths.Add(new RedRynth(myGame, posrynthrouge, Vector2.One));

            Vector3 posrynthjaune = GetPositionOnGrid(3, 3, 3, 3);
            allRynths.Add(new YellowRynth(myGame, posrynthjaune, Vector2.One));

            Vector3 posrynthindigo = GetPositionOnGrid(3, 3, 2, 2);
            allRynths.Add(new IndigoRynth(myGame, posrynthindigo, Vector2.One));

            //Neutral zone eyes

            Vector3 posHalfEyeUpLeft = GetPositionOnGrid(5, 5, 1f, 1f);
            // The four eyes use arguments (1,1), (5,1), (1,5) and (5,5) of a 5,5 grid call. eye1
            // at (1,1) and eye3 at (5,5) form one diagonal pair, and eye2 and eye4 form the other.
            Vector3 posHalfEyeDownLeft = GetPositionOnGrid(5, 5, 5f, 1f);
            Vector3 posHalfEyeUpRight = GetPositionOnGrid(5, 5, 1f, 5f);
            Vector3 posHalfEyeDownRight = GetPositionOnGrid(5, 5, 5f, 5f);
            Vector2 sizeHalfEye = Vector2.One;
            // Each cone reaches attackDistance and is coneWidth wide at its far end.
            float coneWidth = 35.0f;
            float attackDistance = 42.0f;
            // All four eyes share these three values and are built with a difficulty of 0.
            float angularSpeed = 0.002f;
            TheHalfEye eye1 = new TheHalfEye(myGame, posHalfEyeUpLeft, sizeHalfEye, in_difficultyLevel: 0.0f, in_angularSpeed:angularSpeed, in_coneSize:attackDistance, in_coneWidth:coneWidth);
            // Only two angles are used: eye1 and eye3 share one, and eye2 and eye4 the other. They
            // differ by exactly pi (0.785398 - (-2.356194) = 3.141593), so the two pairs start
            // facing opposite ways. Angle is set before SetRotation because its value is passed in
            // as the third argument.
            eye1.Angle = -2.35619449f; //-3 PI / 4            -2.35619449f = -3 pi/4          (random angle)
            eye1.SetRotation(-MathHelper.PiOver2, 0, eye1.Angle);
            // Shadow damage and colour are overridden after construction, so these calls must
            // follow the constructor.
            eye1.DamagePerTickToShadows = 0.05f;
            eye1.changeColor(Color.White, 75);

            TheHalfEye eye2 = new TheHalfEye(myGame, posHalfEyeDownLeft, sizeHalfEye, in_difficultyLevel: 0.0f, in_angularSpeed: angularSpeed, in_coneSize: attackDistance, in_coneWidth: coneWidth);
            eye2.Angle = 0.785398224f; //pi/4                0.785398224f = pi/4             (random angle)
            eye2.SetRotation(-MathHelper.PiOver2, 0, eye2.Angle);
            eye2.DamagePerTickToShadows = 0.05f;
            eye2.changeColor(Color.White, 75);

            TheHalfEye eye3 = new TheHalfEye(myGame, posHalfEyeDownRight, sizeHalfEye, in_difficultyLevel: 0.0f, in_angularSpeed: angularSpeed, in_coneSize: attackDistance, in_coneWidth: coneWidth);
            eye3.Angle = -2.35619449f; //-3 PI / 4       (random angle)
            eye3.SetRotation(-MathHelper.PiOver2, 0, eye3.Angle);
            eye3.DamagePerTickToShadows = 0.05f;
            eye3.changeColor(Color.White, 75);

            TheHalfEye eye4 = new TheHalfEye(myGame, posHalfEyeUpRight, sizeHalfEye, in_difficultyLevel: 0.0f, in_angularSpeed: angularSpeed, in_coneSize: attackDistance, in_coneWidth: coneWidth);
            eye4.Angle = 0.785398224f; //pi/4       (random angle)
            eye4.SetRotation(-MathHelper.PiOver2, 0, eye4.Angle);
            eye4.DamagePerTickToShadows = 0.05f;
            eye4.changeColor(Color.White, 75);

            // The eyes are added in the order 1, 2, 4, 3, which sets only the order they are
            // updated and drawn.
            allHalfEye.Add(eye1);
            allHalfEye.Add(eye2);
            allHalfEye.Add(eye4);
            allHalfEye.Add(eye3);

            // The texture is loaded only when null. DisposeForRestart keeps it, so a restart
            // reuses the loaded image. Full Dispose clears the reference, so a later StartLevel
            // loads it again.
            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level9InstructionsHD");
            }

        }
        #region
        /// <summary>
        /// Base disposal runs first. Then every Rynth and eye is disposed and both lists are
        /// emptied, so a second call finds nothing left to dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            foreach (BasicRynth br in allRynths)
            {
                br.Dispose();
            }
            foreach (TheHalfEye the in allHalfEye)
            {
                the.Dispose();
            }
            allRynths.Clear();
            allHalfEye.Clear();

            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }

        /// <summary>
        /// Does the same child cleanup as Dispose but keeps textureInstructions, which StartLevel's
        /// null check then reuses.
        /// </summary>
        public override void DisposeForRestart()
        {
            base.DisposeForRestart();

            foreach (BasicRynth br in allRynths)
            {
                br.Dispose();
            }
            foreach (TheHalfEye the in allHalfEye)
            {
                the.Dispose();
            }
            allRynths.Clear();
            allHalfEye.Clear();
        }
        #endregion
        #endregion


        #region Game Loop

        public override void Draw()
        {
            #region Skywall & objects
            base.Draw();
            #endregion

            foreach (BasicRynth br in allRynths)
            {
                br.Draw();
            }
            foreach (TheHalfEye the in allHalfEye)
            {
                the.Draw();
            }
        }

        public override void DrawDebug()
        {
            base.DrawDebug();
            foreach (BasicRynth br in allRynths)
            {
                br.Draw();
            }
            foreach (TheHalfEye the in allHalfEye)
            {
                the.DrawDebug();
            }
        }

        public override void Update(GameTime elapsedTime)
        {
            // Rynths and eyes advance only while the level is in LevelRunning. base.Update runs in
            // every state, and it runs after the children.
            if (myState == LevelState.LevelRunning)
            {
                foreach (BasicRynth br in allRynths)
                {
                    br.Update(elapsedTime);
                }
                foreach (TheHalfEye the in allHalfEye)
                {
                    the.Update(elapsedTime);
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
            // Starts true and turns false for any Rynth whose bIsInCell is true. For example, with
            // four Rynths out and one in, the result is false. An empty list gives true.
            bool test = true;

            foreach (BasicRynth rynthTest in allRynths)
            {
                if (rynthTest.bIsInCell == true)
                {
                    test = false;
                }
            }

            return test;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            nextLevel = new Level10(myGame);
        }
        #endregion

        #region Getters / Setters

        public override Vector3 GetShipSpawnPoint()
        {
            // Places the ship 14 units along +X from Center. For example, a Center of (0,0,0)
            // gives (14,0,0).
            return Center + 14 * Vector3.UnitX;
        }

        #endregion
    }
}
