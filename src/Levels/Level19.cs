/*
 * Builds and runs one level on a 6-by-9 grid. The level holds five rynths at fixed cells, four
 * half-eyes with identical cone settings, and four rows of glowing clouds that deal double damage
 * to the ship. StartLevel fills the lists. Update advances every rynth and half-eye only while the
 * level is running, and Draw and DrawDebug render them after the base level. The level counts as
 * finished once no rynth reports bIsInCell, and CreateNextLevel then builds Level20. Dispose and
 * DisposeForRestart both release the entities and empty the lists; only Dispose drops the
 * instruction texture.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Peldaro.Levels
{
    public class Level19 : LevelBase
    {
               /// <summary>
               /// Filled by StartLevel and emptied by Dispose and DisposeForRestart;
               /// isLevelFinished scans it for rynths still in a cell.
               /// </summary>
               public List<Gameplay.Rynth.BasicRynth> allRynths = new List<Gameplay.Rynth.BasicRynth>();
               public List<Ennemies.TheHalfEye> allHalfEye = new List<Ennemies.TheHalfEye>();
               
        public Level19(Peldaro in_game) : base(in_game)
        {
            // The constructor builds the whole layout at once, so a new Level19 is ready to update
            // as soon as it exists.
            StartLevel();
        }

               public override void StartLevel()
               {
                   base.StartLevel();

                   BuildHDLevel();

                   CreateBonusSpawnerAroundShip(4, 2);

                   {
                       Vector3 pos = GetPositionOnGrid(6, 9, 6f, 1f);
                       allRynths.Add(new Gameplay.Rynth.BlueRynth(myGame, pos, Vector2.One));

                   }

                   {
                       Vector3 pos = GetPositionOnGrid(6, 9, 6f, 9f);
                       allRynths.Add(new Gameplay.Rynth.GreenRynth(myGame, pos, Vector2.One));

                   }

                   {
                       // Averaging the position at column 3, row 7 with the one at column 4, row 7
                       // puts the red rynth halfway between those two grid positions.
                       Vector3 pos =
                           (GetPositionOnGrid(6, 9, 3f, 7f)
                               + GetPositionOnGridSafe(6, 9, 4, 7))/2;
                       allRynths.Add(new Gameplay.Rynth.RedRynth(myGame, pos, Vector2.One));

                   }

                   {
                       Vector3 pos = GetPositionOnGrid(6, 9, 3f, 3f) ;
                       allRynths.Add(new Gameplay.Rynth.YellowRynth(myGame, pos, Vector2.One));

                   }

                   {
                       // Same halfway placement as the red rynth, this time between columns 3 and
                       // 4 on row 5.
                       Vector3 pos = (GetPositionOnGrid(6, 9, 3f, 5f) +
                           GetPositionOnGridSafe(6, 9, 4, 5) ) / 2;
                       allRynths.Add(new Gameplay.Rynth.IndigoRynth(myGame, pos, Vector2.One));

                   }

                   // All four half-eyes share these values: each cone reaches 17.5 units and is
                   // 15 units wide at its far end.
                   float coneWidth = 15;
                   float coneSize = 17.5f;
                   // Passed to every half-eye in the constructor slot after the zero; Level2
                   // passes 0.01 in that slot.
                   float speedAccross = 0.009f;
                   // Byte alpha, out of 255, passed together with white to each half-eye's
                   // changeColor.
                   byte alphaPointy = 15;

                   {
                       Vector3 pos = GetPositionOnGrid(6, 9, 3f, 8f);
                       Ennemies.TheHalfEye hE = new Ennemies.TheHalfEye(myGame, pos, new Vector2(1, 1), 0, speedAccross, coneSize, coneWidth);
                       // Angle must be set before SetRotation, because that call reads it back as
                       // the Z rotation; all four half-eyes get Pi.
                       hE.Angle = MathHelper.Pi;
                       hE.SetRotation(-MathHelper.PiOver2, 0, hE.Angle);
                       // Damage each half-eye deals to shadows per tick; all four use the same
                       // 0.16.
                       hE.DamagePerTickToShadows = 0.16f;
                       hE.changeColor(Color.White, alphaPointy);

                       allHalfEye.Add(hE);
                   }
                   
                      {
                       Vector3 pos = GetPositionOnGrid(6, 9, 5f, 6f);
                       Ennemies.TheHalfEye hE = new Ennemies.TheHalfEye(myGame, pos, new Vector2(1, 1), 0, speedAccross, coneSize, coneWidth);
                       hE.Angle = MathHelper.Pi;
                       hE.SetRotation(-MathHelper.PiOver2, 0, hE.Angle);
                       hE.DamagePerTickToShadows = 0.16f;
                       hE.changeColor(Color.White, alphaPointy);

                       allHalfEye.Add(hE);
                   }
                   
                   {
                       Vector3 pos = GetPositionOnGrid(6, 9, 2f, 4f);
                       Ennemies.TheHalfEye hE = new Ennemies.TheHalfEye(myGame, pos, new Vector2(1, 1), 0, speedAccross, coneSize, coneWidth);
                       hE.Angle = MathHelper.Pi;
                       hE.SetRotation(-MathHelper.PiOver2, 0, hE.Angle);
                       hE.DamagePerTickToShadows = 0.16f;
                       hE.changeColor(Color.White, alphaPointy);

                       allHalfEye.Add(hE);
                   }
                   
                   {
                       Vector3 pos = GetPositionOnGrid(6, 9, 4f, 2f);
                       Ennemies.TheHalfEye hE = new Ennemies.TheHalfEye(myGame, pos, new Vector2(1, 1), 0, speedAccross, coneSize, coneWidth);
                       hE.Angle = MathHelper.Pi;
                       hE.SetRotation(-MathHelper.PiOver2, 0, hE.Angle);
                       hE.DamagePerTickToShadows = 0.16f;
                       hE.changeColor(Color.White, alphaPointy);

                       allHalfEye.Add(hE);
                   }


                   // Each cloud is one grid cell in size. Rows 8 and 4 cover columns 1 to 5, and
                   // rows 6 and 2 cover columns 2 to 6. This leaves column 6 uncovered on rows 8
                   // and 4 and column 1 uncovered on rows 6 and 2, so the open cell switches sides
                   // from row to row.
                   Vector2 cloudSize = GetSizeFromGrid(6, 9);
                   float squish = 0.75f;
                   CreateCloudAt(GetPositionOnGrid(6, 9, 1, 8), cloudSize,squish);
                   CreateCloudAt(GetPositionOnGrid(6, 9, 2, 8), cloudSize, squish);
                   CreateCloudAt(GetPositionOnGrid(6, 9, 3, 8), cloudSize, squish);
                   CreateCloudAt(GetPositionOnGrid(6, 9, 4, 8), cloudSize, squish);
                   CreateCloudAt(GetPositionOnGrid(6, 9, 5, 8), cloudSize, squish);

                   CreateCloudAt(GetPositionOnGrid(6, 9, 6, 6), cloudSize, squish);
                   CreateCloudAt(GetPositionOnGrid(6, 9, 5, 6), cloudSize, squish);
                   CreateCloudAt(GetPositionOnGrid(6, 9, 4, 6), cloudSize, squish);
                   CreateCloudAt(GetPositionOnGrid(6, 9, 3, 6), cloudSize, squish);
                   CreateCloudAt(GetPositionOnGrid(6, 9, 2, 6), cloudSize, squish);

                   CreateCloudAt(GetPositionOnGrid(6, 9, 1, 4), cloudSize, squish);
                   CreateCloudAt(GetPositionOnGrid(6, 9, 2, 4), cloudSize, squish);
                   CreateCloudAt(GetPositionOnGrid(6, 9, 3, 4), cloudSize, squish);
                   CreateCloudAt(GetPositionOnGrid(6, 9, 4, 4), cloudSize, squish);
                   CreateCloudAt(GetPositionOnGrid(6, 9, 5, 4), cloudSize, squish);

                   CreateCloudAt(GetPositionOnGrid(6, 9, 6, 2), cloudSize, squish);
                   CreateCloudAt(GetPositionOnGrid(6, 9, 5, 2), cloudSize, squish);
                   CreateCloudAt(GetPositionOnGrid(6, 9, 4, 2), cloudSize, squish);
                   CreateCloudAt(GetPositionOnGrid(6, 9, 3, 2), cloudSize, squish);
                   CreateCloudAt(GetPositionOnGrid(6, 9, 2, 2), cloudSize, squish);
                   

                   // Loaded only when null, so repeated StartLevel calls reuse a texture that is
                   // already loaded.
                   if (textureInstructions == null)
                   {
                       textureInstructions = myGame.Content.Load<Texture2D>("Images/Level19InstructionsHD");
                   }
              }

               /// <summary>
               /// Builds one glowing cloud and doubles its DamagePerSecToShip from whatever the
               /// constructor set. It then adds the cloud to the base level's allClouds list, which
               /// this class does not dispose itself.
               /// </summary>
               void CreateCloudAt( Vector3 position, Vector2 cloudSize, float squishFactor)
               {
                   Gameplay.GlowingCloud newCl = new Gameplay.GlowingCloud(myGame,position, cloudSize,squishFactor );
                   newCl.DamagePerSecToShip *= 2;
                   allClouds.Add(newCl);
               }

        /// <summary>
        /// Disposes every rynth and half-eye after the base clean-up, then clears both lists so
        /// later Draw or Update calls find nothing. The instruction texture reference is dropped
        /// but not disposed here.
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

        /// <summary>
        /// Same entity release as Dispose, but the instruction texture is kept.
        /// </summary>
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


                   // Rynths use their normal Draw here, while half-eyes switch to DrawDebug.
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
                   // Entities freeze in any state other than LevelRunning; base.Update still runs
                   // every frame after them.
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

            // Starts true and is cleared by any rynth with bIsInCell set, so an empty list counts
            // as finished.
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

                   nextLevel = new Level20(myGame);
              }

               public override Vector3 GetShipSpawnPoint()
               {
                   // Offsets the spawn from Center by 28 units along -X and 20 along -Y.
                   return Center +
                       -20f * Vector3.UnitY - 28f * Vector3.UnitX;
               }
    }
}
