/*
 * Sets up and runs level 24. It places five Rynths on a 5 by 5 grid, four rotating half-eye
 * switches between them that damage shadows, and a zone that spawns explosions every 1.1 seconds.
 * StartLevel builds everything and is called from the constructor. Rynths and eyes are updated
 * only while the level runs, drawn after the base layer, and disposed and cleared on both teardown
 * paths. Only the full Dispose drops the instruction texture. The level is won once no Rynth
 * reports being in its cell, and Level25 follows.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Gameplay;
using Peldaro.Ennemies;
using Peldaro.Gameplay.Rynth;

#endregion Using Statements

namespace Peldaro.Levels
{

    public class Level24 : LevelBase
    {

        public List<BasicRynth> allRynths = new List<BasicRynth>();
        /// <summary>
        /// Order in this list is the update and draw order of the switches.
        /// </summary>
        public List<TheHalfEye> allHalfEye = new List<TheHalfEye>();
        //-----------------------------------
        public Level24(Peldaro in_game)
            : base(in_game)
        {
            StartLevel();
        }

        public override void StartLevel()
        {
            base.StartLevel();
            BuildHDLevel();
            CreateSimpleBonusSpawner();

            
            Vector3 pos;
            float angle; 

            // Rynths
            pos = GetPositionOnGrid(5, 5, 5f, 5f);
            allRynths.Add(new BlueRynth(myGame, pos, Vector2.One));
            pos = GetPositionOnGrid(5,5, 1f, 1f);
            allRynths.Add(new GreenRynth(myGame, pos, Vector2.One));
            pos = GetPositionOnGrid(5, 5, 5f, 1f);
            allRynths.Add(new RedRynth(myGame, pos, Vector2.One));
            pos = GetPositionOnGrid(5, 5, 1f, 5f);
            allRynths.Add(new YellowRynth(myGame, pos, Vector2.One));
            // The indigo Rynth sits halfway between grid positions (3,4) and (3,5), found by
            // averaging the two vectors.
            pos = (GetPositionOnGrid(5, 5, 3f, 4f) + GetPositionOnGrid(5, 5, 3f, 5f)) / 2f;
            allRynths.Add(new IndigoRynth(myGame, pos, Vector2.One));

            
            // Switches of Rotation
            Vector3 HEPos = GetPositionOnGrid(5, 5, 4f, 2f);
            // All four switches share size, rotation speed, safe range and safe angle. Only
            // position and starting angle differ: the two with first coordinate 4 start at -π/2,
            // and the two with first coordinate 2 start at π.
            Vector2 HESize = Vector2.One;
            float HERotSpeed = 0.008f;
            float HESafeAngle = 25;
            float HESafeRange = 18.5f;
            TheHalfEye switch1 = new TheHalfEye(myGame, HEPos, HESize, 0, HERotSpeed, HESafeRange, HESafeAngle);
            angle = -(float)Math.PI / 2;
            // Angle is set before SetRotation because SetRotation takes switch1.Angle as its third
            // argument. Swapping the two lines would pass whatever Angle held before.
            switch1.Angle = angle;
            switch1.SetRotation(-(float)Math.PI / 2, 0, switch1.Angle);
            switch1.DamagePerTickToShadows = 0.05f; 
            switch1.changeColor(Color.White, 55);

            // Only switch1 uses HEPos. The other switches reuse pos, which held the indigo Rynth's
            // position until it is overwritten here.
            pos = GetPositionOnGrid(5, 5, 2f, 2f);
            TheHalfEye switch2 = new TheHalfEye(myGame, pos, HESize, 0, HERotSpeed, HESafeRange, HESafeAngle);
            angle = (float)Math.PI;
            switch2.Angle = angle;
            switch2.SetRotation(-(float)Math.PI / 2, 0, switch2.Angle);
            switch2.DamagePerTickToShadows = 0.05f; 
            switch2.changeColor(Color.White, 55);

            pos = GetPositionOnGrid(5, 5, 4f, 4f);
            TheHalfEye switch3 = new TheHalfEye(myGame, pos, HESize, 0, HERotSpeed, HESafeRange, HESafeAngle);
            angle = -(float)Math.PI / 2;
            switch3.Angle = angle;
            switch3.SetRotation(-(float)Math.PI / 2, 0, switch3.Angle);
            switch3.DamagePerTickToShadows = 0.05f; 
            switch3.changeColor(Color.White, 55);

            pos = GetPositionOnGrid(5, 5, 2f, 4f);
            TheHalfEye switch4 = new TheHalfEye(myGame, pos, HESize, 0, HERotSpeed, HESafeRange, HESafeAngle);
            angle = (float)Math.PI;
            switch4.Angle = angle;
            switch4.SetRotation(-(float)Math.PI / 2, 0, switch4.Angle);
            switch4.DamagePerTickToShadows = 0.05f; 
            switch4.changeColor(Color.White, 55);

            // Added as 1, 2, 4, 3, so list order does not follow the variable numbers.
            allHalfEye.Add(switch1);
            allHalfEye.Add(switch2);
            allHalfEye.Add(switch4);
            allHalfEye.Add(switch3);

           
            // The five-argument TimeSpan form is days, hours, minutes, seconds and milliseconds,
            // so 1100 gives one spawn every 1.1 seconds.
            SpawnerZone zone = new SpawnerZone(myGame, this, BottomLeftCornerSafe, SizeSafe, SpawnerZone.SpawnType.SpawnExplosionLevel4, 0.25f);
            zone.TimeBetweenSpawns = new TimeSpan(0, 0, 0, 0, 1100);

            allSpawnZone.Add(zone);

            if (textureInstructions == null)
            {
                textureInstructions = myGame.Content.Load<Texture2D>("Images/Level24InstructionsHD");
            }
        }
        
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            foreach (BasicRynth r in allRynths)
            {
                r.Dispose();
            }

            foreach(TheHalfEye eye in allHalfEye)
            {
                eye.Dispose();
            }

            allRynths.Clear();
            allHalfEye.Clear();
            if (textureInstructions != null) { textureInstructions = null; }

        }
        /// <summary>
        /// Same teardown as Dispose except that textureInstructions survives, so the next
        /// StartLevel skips reloading it.
        /// </summary>
        public override void DisposeForRestart()
        {
            base.DisposeForRestart();
            foreach (BasicRynth r in allRynths)
            {
                r.Dispose();
            }
            foreach (TheHalfEye eye in allHalfEye)
            {
                eye.Dispose();
            }
            allRynths.Clear();
            allHalfEye.Clear();
        }

        public override void Draw()
        {
            base.Draw();

            foreach (BasicRynth r in allRynths)
            {
                r.Draw();
            }
            foreach (TheHalfEye eye in allHalfEye)
            {
                eye.Draw();
            }
        }
        /// <summary>
        /// The eyes get their debug drawing, while Rynths get their normal Draw.
        /// </summary>
        public override void DrawDebug()
        {
            base.DrawDebug();

            foreach (BasicRynth r in allRynths)
            {
                r.Draw();
            }

            foreach(TheHalfEye eye in allHalfEye)
            {
                eye.DrawDebug();
            }
        }
        public override void Update(GameTime elapsedTime)
        {

            // Rynths and eyes stay frozen outside LevelRunning. base.Update runs after them in
            // every state.
            if (myState == LevelState.LevelRunning)
            {
                foreach (BasicRynth r in allRynths)
                {
                    r.Update(elapsedTime);
                }
                foreach (TheHalfEye eye in allHalfEye)
                {
                    eye.Update(elapsedTime);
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
            // An empty Rynth list yields true. One Rynth with bIsInCell set is enough to return
            // false.
            bool hasWon = true;
            // if rynths are not in their cells
            foreach (BasicRynth r in allRynths)
            {
                if (r.bIsInCell)
                    hasWon = false;
            }

            return hasWon;
        }

        public override void CreateNextLevel()
        {
            base.CreateNextLevel();
            nextLevel = new Level25(myGame);
        }
        //---------------------------------------------
        public override Vector3 GetShipSpawnPoint()
        {
            // Unlike level 13, the ship spawns exactly at Center.
            return Center;
        }
    }

}
