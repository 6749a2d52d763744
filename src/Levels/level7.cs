/*
 * Sets up a level with five rynths and twelve rotating half-eye watchers placed around four grid
 * cells, plus a bonus spawner, a glowing cloud, and instruction and story textures. StartLevel
 * builds everything and is called from the constructor. Update, Draw and both dispose paths walk
 * the two entity lists, and entities are updated only while the level is running. The level counts
 * as finished once no rynth reports being in a cell, and its successor is Level8.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Peldaro.Ennemies;
using Peldaro.Gameplay;



using Peldaro.Gameplay.Rynth;

namespace Peldaro.Levels
{
    public class Level7 : LevelBase
    {
        /// <summary>
        /// Rynths and half-eyes are owned here: both dispose paths dispose every entry and clear
        /// the list.
        /// </summary>
        public List<BasicRynth> allRynths = new List<BasicRynth>();
        public List<TheHalfEye> allHalfEye = new List<TheHalfEye>();

        public Level7(Peldaro in_game)
            : base(in_game)
        {
            // Called from the constructor, so the level is fully populated as soon as it is built.
            this.StartLevel();
        }

        public override void StartLevel()
        {
            base.StartLevel();
            this.BuildHDLevel();
            this.CreateSimpleBonusSpawner(); 


            // Used only for the glowing cloud's position and size.
            float widht = 35;
            float height = 25;

            // Two pairs of grid cells: the rynths are laid out around each pair's midpoint, and
            // the half-eyes sit on the cells themselves.
            Vector3 OrangeCell1 = GetPositionOnGrid(4, 2, 4f, 1f);
            Vector3 OrangeCell2 = GetPositionOnGrid(4, 2, 4f, 2f);

            Vector3 PreviousCell1 = GetPositionOnGrid(4, 2, 1f, 1f);
            Vector3 PreviousCell2 = GetPositionOnGrid(4, 2, 1f, 2f);

            //1
            Vector3 positionRynth = (OrangeCell1 + OrangeCell2) / 2.0f + (3 * Vector3.UnitY);

            // The first four rynths sit 3 units above and below the midpoint of each cell pair
            // along Y.
            this.allRynths.Add(new BlueRynth(myGame, positionRynth, Vector2.One));

            //2
            positionRynth = (OrangeCell1 + OrangeCell2) / 2.0f - (3 * Vector3.UnitY);

            this.allRynths.Add(new GreenRynth(myGame, positionRynth, Vector2.One));

            //3
            positionRynth = (PreviousCell1 + PreviousCell2) / 2.0f + (3 * Vector3.UnitY);

            this.allRynths.Add(new RedRynth(myGame, positionRynth, Vector2.One));

            //4
            positionRynth = (PreviousCell1 + PreviousCell2) / 2.0f - (3 * Vector3.UnitY);

            this.allRynths.Add(new YellowRynth(myGame, positionRynth, Vector2.One));

            //5
            positionRynth = (OrangeCell1 + PreviousCell1) / 2.0f;

            // The fifth rynth sits halfway between OrangeCell1 and PreviousCell1.
            this.allRynths.Add(new IndigoRynth(myGame, positionRynth, Vector2.One));





            //Three-eye

            float spinSpeed = 0.008f;

            // View length is 4 * 3 + 0.5 = 12.5. All twelve half-eyes share it, along with spin
            // speed, cone width and alpha.
            float viewLenght = 4.0f * 3.0f + 0.5f;

            float coneWidth = 5.0f;

            byte alphaValue = 40;



            // Each cell gets three half-eyes with angles 0.6666667 * pi * k / 2 for k = 1, 3, 5,
            // that is pi/3, pi and 5pi/3, so the three cones start 2pi/3 apart. The Z rotation is
            // set from the same angle, and each eye deals 0.05 damage per tick to shadows.
            TheHalfEye new0 = new TheHalfEye(myGame, OrangeCell1, Vector2.One, 0.0f, spinSpeed, viewLenght, coneWidth);
            new0.Angle = 0.6666667f * (float)Math.PI * 1.0f / 2.0f;
            new0.SetRotation(-MathHelper.PiOver2, 0.0f, new0.Angle);
            new0.DamagePerTickToShadows = 0.05f;
            new0.changeColor(Color.White, alphaValue);

            TheHalfEye new1 = new TheHalfEye(myGame, OrangeCell1, Vector2.One, 0.0f, spinSpeed, viewLenght, coneWidth);
            new1.Angle = 0.6666667f * (float)Math.PI * 3.0f / 2.0f;
            new1.SetRotation(-MathHelper.PiOver2, 0.0f, new1.Angle);
            new1.DamagePerTickToShadows = 0.05f;
            new1.changeColor(Color.White, alphaValue);

            TheHalfEye new2 = new TheHalfEye(myGame, OrangeCell1, Vector2.One, 0.0f, spinSpeed, viewLenght, coneWidth);
            new2.Angle = 0.6666667f * (float)Math.PI * 5.0f / 2.0f;
            new2.SetRotation(-MathHelper.PiOver2, 0.0f, new2.Angle);
            new2.DamagePerTickToShadows = 0.05f;
            new2.changeColor(Color.White, alphaValue);


            // The same three angles, repeated on OrangeCell2.
            TheHalfEye new3 = new TheHalfEye(myGame, OrangeCell2, Vector2.One, 0.0f, spinSpeed, viewLenght, coneWidth);
            new3.Angle = 0.6666667f * (float)Math.PI * 1.0f / 2.0f;
            new3.SetRotation(-MathHelper.PiOver2, 0.0f, new3.Angle);
            new3.DamagePerTickToShadows = 0.05f;
            new3.changeColor(Color.White, alphaValue);

            TheHalfEye new4 = new TheHalfEye(myGame, OrangeCell2, Vector2.One, 0.0f, spinSpeed, viewLenght, coneWidth);
            new4.Angle = 0.6666667f * (float)Math.PI * 3.0f / 2.0f;
            new4.SetRotation(-MathHelper.PiOver2, 0.0f, new4.Angle);
            new4.DamagePerTickToShadows = 0.05f;
            new4.changeColor(Color.White, alphaValue);

            TheHalfEye new5 = new TheHalfEye(myGame, OrangeCell2, Vector2.One, 0.0f, spinSpeed, viewLenght, coneWidth);
            new5.Angle = 0.6666667f * (float)Math.PI * 5.0f / 2.0f;
            new5.SetRotation(-MathHelper.PiOver2, 0.0f, new5.Angle);
            new5.DamagePerTickToShadows = 0.05f;
            new5.changeColor(Color.White, alphaValue);


            // The same three angles, on PreviousCell1.
            TheHalfEye new6 = new TheHalfEye(myGame, PreviousCell1, Vector2.One, 0.0f, spinSpeed, viewLenght, coneWidth);
            new6.Angle = 0.6666667f * (float)Math.PI * 1.0f / 2.0f;
            new6.SetRotation(-MathHelper.PiOver2, 0.0f, new6.Angle);
            new6.DamagePerTickToShadows = 0.05f;
            new6.changeColor(Color.White, alphaValue);

            TheHalfEye new7 = new TheHalfEye(myGame, PreviousCell1, Vector2.One, 0.0f, spinSpeed, viewLenght, coneWidth);
            new7.Angle = 0.6666667f * (float)Math.PI * 3.0f / 2.0f;
            new7.SetRotation(-MathHelper.PiOver2, 0.0f, new7.Angle);
            new7.DamagePerTickToShadows = 0.05f;
            new7.changeColor(Color.White, alphaValue);

            TheHalfEye new8 = new TheHalfEye(myGame, PreviousCell1, Vector2.One, 0.0f, spinSpeed, viewLenght, coneWidth);
            new8.Angle = 0.6666667f * (float)Math.PI * 5.0f / 2.0f;
            new8.SetRotation(-MathHelper.PiOver2, 0.0f, new8.Angle);
            new8.DamagePerTickToShadows = 0.05f;
            new8.changeColor(Color.White, alphaValue);



            // The same three angles, on PreviousCell2.
            TheHalfEye new9 = new TheHalfEye(myGame, PreviousCell2, Vector2.One, 0.0f, spinSpeed, viewLenght, coneWidth);
            new9.Angle = 0.6666667f * (float)Math.PI * 1.0f / 2.0f;
            new9.SetRotation(-MathHelper.PiOver2, 0.0f, new9.Angle);
            new9.DamagePerTickToShadows = 0.05f;
            new9.changeColor(Color.White, alphaValue);

            TheHalfEye new10 = new TheHalfEye(myGame, PreviousCell2, Vector2.One, 0.0f, spinSpeed, viewLenght, coneWidth);
            new10.Angle = 0.6666667f * (float)Math.PI * 3.0f / 2.0f;
            new10.SetRotation(-MathHelper.PiOver2, 0.0f, new10.Angle);
            new10.DamagePerTickToShadows = 0.05f;
            new10.changeColor(Color.White, alphaValue);

            TheHalfEye new11 = new TheHalfEye(myGame, PreviousCell2, Vector2.One, 0.0f, spinSpeed, viewLenght, coneWidth);
            new11.Angle = 0.6666667f * (float)Math.PI * 5.0f / 2.0f;
            new11.SetRotation(-MathHelper.PiOver2, 0.0f, new11.Angle);
            new11.DamagePerTickToShadows = 0.05f;
            new11.changeColor(Color.White, alphaValue);



            // List order is the order in which the half-eyes are updated and drawn.
            this.allHalfEye.Add(new0);
            this.allHalfEye.Add(new1);
            this.allHalfEye.Add(new2);
            this.allHalfEye.Add(new3);
            this.allHalfEye.Add(new4);
            this.allHalfEye.Add(new5);
            this.allHalfEye.Add(new6);
            this.allHalfEye.Add(new7);
            this.allHalfEye.Add(new8);
            this.allHalfEye.Add(new9);
            this.allHalfEye.Add(new10);
            this.allHalfEye.Add(new11);

            // The cloud is raised 25 * 0.1 = 2.5 along Z above Center and sized 2 * (17.5, 12.5) =
            // (35, 25).
            allClouds.Add(new GlowingCloud(myGame, Center + height * Vector3.UnitZ * 0.1f, 2.0f * new Vector2(widht / 2.0f, height / 2.0f), 0.5f));

            // Instructions are loaded only when the field is null. Dispose clears it but
            // DisposeForRestart does not, so an instance still holding it skips the load; the
            // story texture is loaded on every call.
            if (textureInstructions == null)
            {
                textureInstructions = this.myGame.Content.Load<Texture2D>("Images/Level7InstructionsHD");
            }


            textureStory = this.myGame.Content.Load<Texture2D>("Images/Level7Story");
        }


        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first, then every rynth and half-eye is disposed and both lists
            // are emptied so later loops see nothing.
            base.Dispose(disposing);
            foreach (BasicRynth rtemp in this.allRynths)
            {
                rtemp.Dispose();
            }

            foreach (TheHalfEye h in allHalfEye)
            {
                h.Dispose();
            }

            this.allRynths.Clear();
            this.allHalfEye.Clear();

            if (textureInstructions != null)
            {
                textureInstructions = null;
            }
        }


        public override void DisposeForRestart()
        {
            // Same entity teardown as Dispose, but the instructions texture is kept.
            base.DisposeForRestart();
            foreach (BasicRynth rtemp in this.allRynths)
            {
                rtemp.Dispose();
            }

            foreach (TheHalfEye h in allHalfEye)
            {
                h.Dispose();
            }


            this.allRynths.Clear();
            this.allHalfEye.Clear();
        }


        public override void Draw()
        {
            base.Draw();
            foreach (BasicRynth rtemp in this.allRynths)
            {
                rtemp.Draw();
            }
            foreach (TheHalfEye h in allHalfEye)
            {
                h.Draw();
            }
        }


        /// <summary>
        /// Rynths are drawn with Draw and half-eyes with DrawDebug.
        /// </summary>
        public override void DrawDebug()
        {
            base.DrawDebug();

            foreach (BasicRynth rtemp in this.allRynths)
            {
                rtemp.Draw();
            }
            foreach (TheHalfEye h in allHalfEye)
            {
                h.DrawDebug();
            }
        }

        public override void Update(GameTime elapsedTime)
        {

            // Entities advance only while the level is running, and the base update runs every
            // frame after them.
            if (myState == LevelState.LevelRunning)
            {
                foreach (BasicRynth rtemp in this.allRynths)
                {
                    rtemp.Update(elapsedTime);
                }

                foreach (TheHalfEye h in allHalfEye)
                {
                    h.Update(elapsedTime);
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
            // Finished once no rynth has bIsInCell set, so an empty list reports finished at once.
            // Every rynth is checked, with no early exit.
            bool bIsLevelOver = true;
            foreach (BasicRynth rtemp in this.allRynths)
            {
                if (rtemp.bIsInCell)
                {
                    bIsLevelOver = false;
                }
            }
            return bIsLevelOver;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            // Runs the base step first, then sets Level8 as the next level.
            nextLevel = new Level8(this.myGame);
        }

        public override Vector3 GetShipSpawnPoint()
        {
            // The ship spawns 15 units below Center along Y.
            return Center + new Vector3(0.0f, -15.0f, 0.0f);
        }
    }
}
