/*
 * Sets up and runs a level with five Rynths ringed around the level centre and three rotating half
 * eyes, on top of the base level's HD layout and bonus spawner. The level counts as finished once
 * no Rynth reports bIsInCell, and its successor is a Level6. Both Dispose and DisposeForRestart
 * release and clear the Rynths and eyes, and only Dispose also drops the instruction texture.
 */
using System;
using System.Collections.Generic;
using Peldaro.Tools;
using Peldaro.Gameplay;
using Peldaro.Gameplay.Rynth;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro;
using Peldaro.Ennemies;

namespace Peldaro.Levels
{
    public class Level5 : LevelBase
    {
		/// <summary>
		/// StartLevel only appends to these lists, so both disposal paths clear them; a second
		/// StartLevel without a clear would add to the old entities.
		/// </summary>
		public List<BasicRynth> allRynths = new List<BasicRynth>();
		public List<TheHalfEye> allHalfEye = new List<TheHalfEye>();

		public Level5(Peldaro in_game)
            : base(in_game)
        {
            StartLevel();
        }


        public override void StartLevel()
        {
            base.StartLevel();

            BuildHDLevel();

            CreateSimpleBonusSpawner();

			//Rynth!
			double elt = 0;
			// The five Rynths sit 4 units from Center at steps of 2π/5. The first is at
			// Center+(4,0,0), the second about Center+(1.24,3.80,0) since cos 72° ≈ 0.309 and sin
			// 72° ≈ 0.951, and so on round to 288°.
			float dist = 4;
			Vector3 VBlueRynth = Center + new Vector3((float)Math.Cos(elt) * dist, (float)Math.Sin(elt) * dist, 0);
			allRynths.Add(new BlueRynth(myGame, VBlueRynth, Vector2.One));
			elt += (2 * Math.PI) / 5;
			Vector3 VGreenRynth = Center + new Vector3((float)Math.Cos(elt) * dist, (float)Math.Sin(elt) * dist, 0);
			allRynths.Add(new GreenRynth(myGame, VGreenRynth, Vector2.One));
			elt += (2 * Math.PI) / 5;
			Vector3 VRedRynth = Center + new Vector3((float)Math.Cos(elt) * dist, (float)Math.Sin(elt) * dist, 0);
			allRynths.Add(new RedRynth(myGame, VRedRynth, Vector2.One));
			elt += (2 * Math.PI) / 5;
			Vector3 VYellowRynth = Center + new Vector3((float)Math.Cos(elt) * dist, (float)Math.Sin(elt) * dist, 0);
			allRynths.Add(new YellowRynth(myGame, VYellowRynth, Vector2.One));
			elt += (2 * Math.PI) / 5;
			Vector3 VIndigoRynth = Center + new Vector3((float)Math.Cos(elt) * dist, (float)Math.Sin(elt) * dist, 0);
			allRynths.Add(new IndigoRynth(myGame, VIndigoRynth, Vector2.One));

			// The 0.01 value is assigned to each eye's DamagePerTickToShadows.
			float DamagePerSecond = 0.01f;
            float angularSpeed = 0.006f;
            // Zero is passed to changeColor as the alpha of the cone's pointy colour.
            byte alphaPointy = 0;

			// Fake eyes
			TheHalfEye eye1 = new TheHalfEye(myGame, Center, Vector2.One, 0f, angularSpeed, 15, 5f);
            // The three eyes share Center and start at π/3, π and 5π/3, spaced 120° apart. Each
            // eye's own Angle is passed as the third rotation component, so its orientation
            // matches its starting angle.
            eye1.Angle = (float)((1 * Math.PI) / 3f);
            eye1.SetRotation((float)-Math.PI / 2f, 0f, eye1.Angle);
            eye1.DamagePerTickToShadows = DamagePerSecond;
            eye1.changeColor(Color.White, alphaPointy);
			TheHalfEye eye2 = new TheHalfEye(myGame, Center, Vector2.One, 0f, angularSpeed, 15, 5f);
			eye2.Angle = (float)((2 * Math.PI) / 2f);
			eye2.SetRotation((float)-Math.PI / 2f, 0f, eye2.Angle);
			eye2.DamagePerTickToShadows = DamagePerSecond;
            eye2.changeColor(Color.White, alphaPointy);
			TheHalfEye eye3 = new TheHalfEye(myGame, Center, Vector2.One, 0f, angularSpeed, 15, 5f);
			eye3.Angle = (float)((5 * Math.PI) / 3f);
			eye3.SetRotation((float)-Math.PI / 2f, 0f, eye3.Angle);
			eye3.DamagePerTickToShadows = DamagePerSecond;
            eye3.changeColor(Color.White, alphaPointy);

			allHalfEye.Add(eye1);
			allHalfEye.Add(eye2);
			allHalfEye.Add(eye3);

            // Loaded only when not already held; DisposeForRestart keeps the reference, so a
            // restart reuses it, while Dispose clears it.
            if (textureInstructions == null)
                textureInstructions = myGame.Content.Load<Texture2D>(@"Images/Level5InstructionsHD");
        }

		protected override void Dispose(bool disposing)
		{
            base.Dispose(disposing);

			foreach (BasicRynth ry in allRynths)
			{
				ry.Dispose();
			}

			foreach (TheHalfEye halfEye in allHalfEye)
			{
				halfEye.Dispose();
			}

			allRynths.Clear();
			allHalfEye.Clear();

			if (textureInstructions != null)
			{
				textureInstructions = null;
			}
		}

		/// <summary>
		/// Same release as Dispose except that the instruction texture is kept.
		/// </summary>
		public override void DisposeForRestart()
		{
			base.DisposeForRestart();

			foreach (BasicRynth ry in allRynths)
			{
				ry.Dispose();
			}
			foreach (TheHalfEye halfey in allHalfEye)
			{
				halfey.Dispose();
			}

			allRynths.Clear();
			allHalfEye.Clear();
		}

		public override void Draw()
		{
            base.Draw();

			foreach (BasicRynth ry in allRynths)
			{
				ry.Draw();
			}

			foreach (TheHalfEye halfey in allHalfEye)
			{
				halfey.Draw();
			}
		}

		public override void DrawDebug()
		{
            base.DrawDebug();

			// In debug drawing the Rynths still use their normal Draw, while the eyes use
			// DrawDebug.
			foreach (BasicRynth ry in allRynths)
			{
				ry.Draw();
			}

			foreach (TheHalfEye eye in allHalfEye)
			{
				eye.DrawDebug();
			}
		}

		public override void Update(GameTime elapsedTime)
		{
			// Rynths and eyes advance only while the level is running; the base update runs
			// afterwards in every state.
			if (myState == LevelState.LevelRunning)
			{
				foreach (BasicRynth ry in allRynths)
				{
					ry.Update(elapsedTime);
				}
				foreach (TheHalfEye halfEye in allHalfEye)
				{
					halfEye.Update(elapsedTime);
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
			// True when no Rynth has bIsInCell set, and also when the list is empty. For example,
			// with five Rynths and one still in its cell, the result is false.
			bool EverybodyOK = true;
			foreach (BasicRynth ry in allRynths)
			{
				if (ry.bIsInCell == true)
				{
					EverybodyOK = false;
				}
			}

			return EverybodyOK;
		}

		public override void CreateNextLevel()
		{
			base.CreateNextLevel();

			nextLevel = new Level6(myGame);
		}

		public override Vector3 GetShipSpawnPoint()
		{
			// Fixed at (0, 17, 0) rather than offset from Center.
			return 17 * Vector3.UnitY;
		}
    }
}
