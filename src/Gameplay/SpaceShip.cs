/*
 * A player ship that reads its own controller each Update, runs its abilities, and moves along the
 * left stick, scaled by Speed and the contestant's stealth. A blocked move is checked against the
 * world once more after being pushed out along the collision normal. The heading is then eased
 * toward the wanted direction, which turns the display. Damage spawns particles and a throttled
 * hit sound, and gained life also flows to attached rynth, which take formation slots behind the
 * ship by list order. Engine volume ramps through a small state machine, and a single static
 * shield effect is shared by every ship.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using Peldaro.Tools;
using Peldaro.Abilities;
using Microsoft.Xna.Framework.Input;
using Peldaro.Gameplay.Rynth;
using Peldaro.Procedural_Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Peldaro.Gameplay
{
	public class SpaceShip : GameplayObject2D
	{
		/// <summary>
		/// Starting and Stoping fade the engine volume between soundVolumeMin and soundVolumeMax
		/// over timeSoundStart or timeSoundStop, while Playing and NotPlaying hold the end values.
		/// </summary>
		enum StateSound
		{
			Starting,
			Playing,
			Stoping,
			NotPlaying,
		}

		/// <summary>
		/// Static, so the first constructed ship builds basicShieldEffect and later ships reuse it.
		/// </summary>
		static bool isInit = false;
		public InputAll shipInput;

		/// <summary>
		/// WantedOrientation takes the stick direction only when a move is accepted, so it stays
		/// unchanged while the ship is blocked.
		/// </summary>
		public Vector3 WantedOrientation = Vector3.Zero;
		/// <summary>
		/// Keeps the last heading long enough to count, so rynth placement still has a direction
		/// after the stick is released; it stays zero until the first move.
		/// </summary>
		public Vector3 WantedOrientationNonZero = Vector3.Zero;

		public static BasicEffect basicShieldEffect = null;

		public SimpleShipDisplay myDisplay;

		private float _angleDirection;

		public Contestant Contestant = null;

		public List<Ability> CurrentAbilities = new List<Ability>();
		public List<BasicRynth> allAttachedRynth;

		public bool bIsImuneToLight = false;

		public float shieldValue = 0.0f;
		public float shieldMaxValue = 0.0f;
		public Sphere shieldPuppet;

		private bool bIsMoving = false;
		private float damageAccuForPartiles = 0.0f;

		private StateSound stateSoundVaisseau;
		private Microsoft.Xna.Framework.Audio.Cue movingSound;
		private float soundVolumeMin;
		private float soundVolumeCurrent;
		private AudioCategory audioCategoryShip;

		public bool bHasYellowBuffToRegenShadowPower = false;

		private float lifeGainedWhenFreeRynth = 35.0f;

		private TimeSpan timeSoundStart = new TimeSpan(0, 0, 0, 0, 350); //350 miliseconds
		private TimeSpan timeSoundStop = new TimeSpan(0, 0, 0, 0, 350);
		private TimeSpan timeSinceLastSoundOp = TimeSpan.Zero;
		private float soundVolumeMax = 13.0f;
		private Random randomGen;
		public float regenRateShadowPowerIfBuffed = 0.03f;

		//attributes for speed improvement when moving the joystick
		//the longer you move it the fastest you go until max speed...
		private PlayerIndex PlayerIndex = PlayerIndex.One;
		/// <summary>
		/// Eased toward the stick's magnitude while moving and toward zero when released, at rate
		/// speedFakeFactorSpeedIncrease.
		/// </summary>
		public float speedFakeFactor;
		private float speedFakeFactorSpeedIncrease = 0.5f; //in percent per sec

		public float shadowModifier = 1.0f;
		public float baseShieldMaxValue = 100.0f;
		public float shieldPupperSizeModifier = 3.25f;
		private Vector3 _wantedOrientationBeforeCollision = Vector3.Zero;
		private Vector3 _nextPositionBeforeCollision = Vector3.Zero;
		private Vector3 _dist = Vector3.Zero;

		//For recoil when the ship gets hit, player can disregard less if he has LifeLost to regain...
		private float lifeLostAccumulated = 0.0f;
		/// <summary>
		/// Hit-sound throttling: ApplyDamage adds to lifeLostAccumulated, and PlayHitSound resets
		/// it along with the timer.
		/// </summary>
		private float lifeNeededToLoseToPlayHitSound = 10.0f;
		private TimeSpan timeSinceLastHitSound = TimeSpan.Zero;
		private TimeSpan timeMinToPlayHitSound = TimeSpan.FromSeconds(0.3);


		//////////////////////////////////////////////////////////////////////////
		//CONSTRUCTO / DESCTRUCTOR
		//////////////////////////////////////////////////////////////////////////
		public SpaceShip(Peldaro in_game, Contestant in_Contestant, PlayerIndex in_PlayerIndex)
			: base(in_game, Vector3.Zero, new Vector2(1.0f, 1.0f))
		{
			shipInput = new InputAll();

			PlayerIndex = in_PlayerIndex;


			this.Contestant = in_Contestant;

			//construcion de son visuel
			myDisplay = new SimpleShipDisplay(in_game);

			// Per-player tint, which Update replaces every frame with a grey level based on life.
			if (in_PlayerIndex == PlayerIndex.One) myDisplay.SpaceShipDisplay.Color = Contestant.colorPlayer1;
			else if (in_PlayerIndex == PlayerIndex.Two) myDisplay.SpaceShipDisplay.Color = Contestant.colorPlayer2;
			else if (in_PlayerIndex == PlayerIndex.Three) myDisplay.SpaceShipDisplay.Color = Contestant.colorPlayer3;
			else if (in_PlayerIndex == PlayerIndex.Four) myDisplay.SpaceShipDisplay.Color = Contestant.colorPlayer4;

			//on met les bases de sa geometrie.
			SetPosition(GetPosition());
			SetSize(GetSize());

			//sa physique
			myPhysics = new List<PhysicObject2D>();
			// One physics body matching the ship's position and size.
			var shipPhysics = new PhysicObject2D(Game, this.GetPosition(), this.GetSize(), this);
			myPhysics.Add(shipPhysics);

			// set base ship speed
			Speed = NormalSpeed;

			//armes de bases
			Ability baseWeapon = new WeaponBasic(this, Game);
			// The basic weapon starts equipped, so the ship can fire from the first frame.
			baseWeapon.currentlyEquiped = true;
			this.CurrentAbilities.Add(baseWeapon);

			//rynth buff ship
			allAttachedRynth = new List<BasicRynth>();

			//~shield
			shieldPuppet = new Sphere(20, 20);
			shieldPuppet.Color = Color.White;
			shieldPuppet.Load(Game.graphics.GraphicsDevice);

			if (!isInit)
			{
				initEffect(in_game.graphics);
				isInit = true;
			}

			//set audio
			stateSoundVaisseau = StateSound.NotPlaying;
			if (SoundManager.IsDeployed)
			{
				audioCategoryShip = SoundManager.Get().CreateCategory("VaisseauCategory");
				// The cue starts playing at zero category volume, so loudness is controlled only
				// by the category volume that UpdateMovingSound sets.
				audioCategoryShip.SetVolume(0);
				movingSound = SoundManager.Get().CreateCue("Vaisseau");
				movingSound.Play();
			}

			randomGen = new Random();
		}
		/// <summary>
		/// The finalizer passes false, so only the base cleanup runs; the display, sphere and cue
		/// are released only by Dispose().
		/// </summary>
		~SpaceShip()
		{
			Dispose(false);
		}

		public override void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Each member is nulled after disposal, so a second call skips it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{

			base.Dispose(disposing);
			if (disposing)
			{
				if (myDisplay != null)
				{
					this.myDisplay.Dispose();
					this.myDisplay = null;
				}

				if (shieldPuppet != null)
				{
					this.shieldPuppet.Dispose();
					this.shieldPuppet = null;
				}

				if (movingSound != null)
				{
					movingSound.Dispose();
					movingSound = null;
				}
			}
		}




		//////////////////////////////////////////////////////////////////////////
		//MISE A JOURS
		//////////////////////////////////////////////////////////////////////////
		public override bool Update(GameTime elapsedTime)
		{
			// Input is read before abilities and movement so both see this frame's stick and
			// buttons.
			base.Update(elapsedTime);

			//input!
			shipInput.Update(elapsedTime);

			//sound
			UpdateMovingSound(elapsedTime);

			timeSinceLastHitSound += elapsedTime.ElapsedGameTime;

			// couleur en fonction de la vie du joueur.
			float shipColorModifier = (Life / MaxLife);
			// Grey from life ratio, e.g. 50/100 gives 0.5, a mid grey; at zero life the ship draws
			// black.
			myDisplay.SpaceShipDisplay.Color = new Color(shipColorModifier, shipColorModifier, shipColorModifier);

			// mise a jour des abilites du joueur
			foreach (Ability a in CurrentAbilities)
			{
				a.Update(elapsedTime, shipInput);
			}

			//mouvement
			if (shipInput.leftStick != Vector2.Zero)
			{
				if (!bIsMoving)
				{
					bIsMoving = true;
					StartMovingSound();
				}

				//boost dx speed up to double it (acceleration)
				speedFakeFactor = MathTool.Get().Damping(
					speedFakeFactor,
					shipInput.leftStick.Length(),
					(float)elapsedTime.ElapsedRealTime.TotalSeconds,
					speedFakeFactorSpeedIncrease);

				_wantedOrientationBeforeCollision.X = shipInput.leftStick.X;
				_wantedOrientationBeforeCollision.Y = shipInput.leftStick.Y;

				// movement
				float furtiveness = 1.0f - Contestant.stealthFactor;
				furtiveness = Math.Min(1.0f, furtiveness + 0.25f);
				// Uses ElapsedGameTime.Ticks, in 100 ns units, so Speed is a distance per tick,
				// and the stick's length also scales the step.
				_nextPositionBeforeCollision = GetPosition() + Speed * furtiveness * elapsedTime.ElapsedGameTime.Ticks * _wantedOrientationBeforeCollision;

				//position evaluated vector to test all our collision vector!
				PhysicObject2D gameplayCollided = Game.myWorld.Collide(this, this._nextPositionBeforeCollision, true, false, true, true);

				//means we collided we had one last test to do to see if it's an angle or a wall
				if (gameplayCollided == null)
				{
					WantedOrientation = _wantedOrientationBeforeCollision;

					if (WantedOrientation.Length() > 0.001f)
					{
						WantedOrientationNonZero = WantedOrientation;
					}

					SetPosition(_nextPositionBeforeCollision);
				}
				else
				{

					//we need to check again collisions with one axis at a time
					CollisionInfo colInfos = CollideInfos(gameplayCollided, _nextPositionBeforeCollision, true);

					//vector is approximate
					Vector3 positionAfterCollision = _nextPositionBeforeCollision + colInfos.collisionNormal * colInfos.CollisionTime * 1.05f;

					//we begin at one position and there's no collision around.
					gameplayCollided = Game.myWorld.Collide(this, positionAfterCollision, true, false, true, true);

					//can we move here?
					if (gameplayCollided == null)
					{
						SetPosition(positionAfterCollision);
						WantedOrientation = _wantedOrientationBeforeCollision;
						if (WantedOrientation.Length() > 0.01f)
						{
							WantedOrientationNonZero = WantedOrientation;
						}
					}
				}
			}
			else
			{
				// No stick input, so the factor decays toward zero.
				speedFakeFactor = MathTool.Get().Damping(
					speedFakeFactor,
					0.0f,
					(float)elapsedTime.ElapsedRealTime.TotalSeconds,
					speedFakeFactorSpeedIncrease);

				if (bIsMoving)
				{
					bIsMoving = false;
					StopMovingSound();
				}
			}

			//orientation courante
			_dist = Orientation - WantedOrientation;
			if (_dist.Length() > 0.005f)
			{
				// Eases 10% of the way per frame, until within the 0.005 threshold.
				Orientation = MathTool.Get().Lerp(Orientation, WantedOrientation, 0.1f, 0.005f);

				_angleDirection = (float)Math.Atan2(Orientation.Y, Orientation.X);
				// Offsets so heading +Y gives rotation 0, e.g. orientation (0,1) gives atan2 =
				// π/2, minus π/2 = 0.
				_angleDirection -= MathHelper.PiOver2;
				myDisplay.SetRotation(0, 0, _angleDirection);
			}

			return true;
		}

		//READ input
		public bool IsConnected()
		{
			return shipInput.IsConnected;
		}

		//GET PLAYER NAME
		public string GetName()
		{
			// Player indexes One to Four map to names; anything else yields "Unknown Player".
			if (PlayerIndex == PlayerIndex.One)
			{
				return "Player 1";
			}
			else if (PlayerIndex == PlayerIndex.Two)
			{
				return "Player 2";
			}
			else if (PlayerIndex == PlayerIndex.Three)
			{
				return "Player 3";
			}
			else if (PlayerIndex == PlayerIndex.Four)
			{
				return "Player 4";
			}

			return "Unknown Player";
		}

		public void CheckIfConnected()
		{
			shipInput.CheckIfConnected();
		}

		public void AttachRynth(BasicRynth rynth)
		{
			// The rynth is added before GainLife, so the 35 life it grants also reaches the new
			// rynth itself.
			allAttachedRynth.Add(rynth);
			rynth.ApplyBonus(this);

			GainLife(lifeGainedWhenFreeRynth);
		}

		public void DetachRynth(BasicRynth rynthToRemove)
		{
			// The bonus is removed first, while the rynth is still listed.
			rynthToRemove.RemoveBonus(this);
			allAttachedRynth.Remove(rynthToRemove);
		}

		public void DetachAllRynth()
		{
			// Removes every bonus before clearing the list, so Restart leaves no rynth effects on
			// the ship.
			foreach (var rynth in allAttachedRynth)
			{
				rynth.RemoveBonus(this);
			}

			allAttachedRynth.Clear();
		}

		public Vector3 GetPositionBehindMe(float dist)
		{
			if (WantedOrientationNonZero != Vector3.Zero)
			{
				// Normalizes the shared field in place; with no heading yet, the point is dist
				// units toward -Y from the center.
				WantedOrientationNonZero.Normalize();
				return GetCenter() - (dist * WantedOrientationNonZero);
			}
			else
			{
				return GetCenter() - dist * Vector3.UnitY;
			}
		}
		public Vector3 GetRynthPositionWanted(BasicRynth in_rynth)
		{
			// Slots are 1-based list positions: 1 and 2 are one unit back, offset by left and
			// right, and 3 to 5 are two units back. A sixth or later rynth, or one not in the
			// list, gets Vector3.Zero.
			int it = 1;

			// Before any movement the heading defaults to +Y, as in GetPositionBehindMe.
			if (WantedOrientationNonZero == Vector3.Zero)
				WantedOrientationNonZero = Vector3.UnitY;
			WantedOrientationNonZero.Normalize();

			// right is the heading rotated +90° about Z, left is rotated -90°. With heading (0,1),
			// right is (-1,0) and left is (1,0), so slot 1 is center + (1,-1).
			Vector3 right = Vector3.Transform(WantedOrientationNonZero, Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.PiOver2));
			Vector3 left = Vector3.Transform(WantedOrientationNonZero, Quaternion.CreateFromAxisAngle(Vector3.UnitZ, -MathHelper.PiOver2));

			foreach (BasicRynth rynth in allAttachedRynth)
			{
				if (rynth.Equals(in_rynth))
				{
					switch (it)
					{
						case 1: return GetCenter() - WantedOrientationNonZero + left;
						case 2: return GetCenter() - WantedOrientationNonZero + right;
						case 3: return GetCenter() - 2 * (WantedOrientationNonZero + right);
						case 4: return GetCenter() - 2 * WantedOrientationNonZero;
						case 5: return GetCenter() - 2 * (WantedOrientationNonZero + left);
						default: return Vector3.Zero;
					}
				}

				it++;
			}

			//we can't be here since we linked them because we had it in a list, being here means the in_rynth was not in the ship list...
			return Vector3.Zero;
		}

		public override void SetPosition(Vector3 newPos)
		{
			base.SetPosition(newPos);
			if (myDisplay != null)
			{
                // The display is placed at the center, not at the corner position stored by the
                // base.
                myDisplay.SetPosition(GetCenter());
			}

			if (shieldPuppet != null)
			{
				// The shield sphere sits 1.5 units behind the current Orientation, so it moves
				// when the ship turns only on the next SetPosition.
				shieldPuppet.SetPosition(GetCenter() - 1.5f * Orientation);					
			}
		}

		public override void SetSize(Vector2 newSize)
		{
			base.SetSize(newSize);
			if (myDisplay != null) myDisplay.SetSize(new Vector3(newSize.X, newSize.Y, 0.0f));
		}

		public Vector3 GetShootingPoint()
		{
			// Projectiles start half a unit ahead of the center along Orientation.
			return (GetCenter() + Orientation * 0.5f);
		}

		public void ApplyDamage(float damage)
		{
			// A dead ship ignores damage, so no particles or sounds play for it.
			if (!bIsDead)
			{
				this.Life = Math.Max(0.0f, this.Life - damage);

				// floor(4 × damage) sparks, capped at 14, e.g. damage 2.5 gives 10 and damage 5
				// gives 20, reduced to 14; each gets a random velocity in [-0.5, 0.5) on X and Y.
				int particleCount = (int)Math.Floor(4.0f * damage);
				particleCount = Math.Min(particleCount, 14);
				for (int i = 0; i < particleCount; ++i)
				{
					this.Contestant.particleShipDamaged.AddParticle(GetCenter(), new Vector3((float)(randomGen.NextDouble() - 0.5), (float)(randomGen.NextDouble() - 0.5), 0.0f));
				}
				damageAccuForPartiles = 0.0f;

				//Sounds
				lifeLostAccumulated += damage;

				//some sound means you died!
				if(this.Life == 0.0f)
				{
					// Reaching zero life always plays the sound, ignoring the throttle.
					PlayHitSound();
				}
				//to avoid spamming sound on hits, this timer is here to do that...
                else if(timeSinceLastHitSound.CompareTo(timeMinToPlayHitSound) > 0 )
				{
					// Otherwise the sound plays only once more than timeMinToPlayHitSound (0.3 s)
					// has passed since the last one.
					PlayHitSound();
				}
				else if(this.lifeLostAccumulated > this.lifeNeededToLoseToPlayHitSound && timeSinceLastHitSound.CompareTo(timeMinToPlayHitSound) > 0)
				{
					PlayHitSound();
				}
			}
		}

		private void PlayHitSound()
		{
			if (SoundManager.IsDeployed)
			{
				SoundManager.Get().PlayShipGetHit();
			}

			this.lifeLostAccumulated = 0.0f;
			timeSinceLastHitSound = TimeSpan.Zero;
		}

		public void GainLife(float lifeGained)
		{
			// Exactly full life sends the gain to the shield, capped at shieldMaxValue. Otherwise
			// life is capped at MaxLife and any overflow is dropped, e.g. 90/100 + 35 gives 100
			// and the other 25 is lost.
			if (Life == MaxLife)
			{
				this.shieldValue = Math.Min(shieldMaxValue, shieldValue + lifeGained);
			}
			else
			{
				this.Life = Math.Min(MaxLife, Life + lifeGained);
			}

			// Every attached rynth receives the full amount, not a share.
			foreach (BasicRynth rynth in allAttachedRynth)
			{
				rynth.GainLife(lifeGained);
			}
		}



		//////////////////////////////////////////////////////////////////////////
		//AFFICHAGE
		//////////////////////////////////////////////////////////////////////////
		public override void Draw()
		{
			// All ability draws run before any on-screen info, so the info text is drawn over the
			// abilities.
			base.Draw();
			myDisplay.Draw();

			// moche mais bon
			foreach (Ability a in CurrentAbilities)
			{
				a.Draw();
			}

			foreach (Ability a in CurrentAbilities)
			{
				a.DrawInfosOnScreen();
			}
		}

		public override String ToString()
		{
			return ("Ship " + base.ToString());
		}



		//////////////////////////////////////////////////////////////////////////
		//EVENEMENTS
		//////////////////////////////////////////////////////////////////////////
		public override void OnDeath()
		{
			base.OnDeath();

			// Reports this death to the level with the flag false.
			this.Game.myWorld.myLevel.OnContestantDeath(false);
		}

		public void Restart()
		{
			// Life is not restored here; StartLevel sets it to MaxLife.
			Contestant.Reset();

			bIsMoving = false;
			StopMovingSound();

			this.bIsDead = false;

			this.DetachAllRynth();

			foreach (Ability ability in CurrentAbilities)
			{
				ability.Reset();
			}

			// Overrides the Stoping state that StopMovingSound just set, so no fade runs and the
			// engine is silent right away.
			stateSoundVaisseau = StateSound.NotPlaying;
			soundVolumeCurrent = 0.0f;
			if (SoundManager.IsDeployed)
				audioCategoryShip.SetVolume(soundVolumeCurrent);

			myDisplay.SpaceShipDisplay.Color = new Color(1.0f, 1.0f, 1.0f);

			// reset speed
			Speed = NormalSpeed;
			
			this.lifeLostAccumulated = 0.0f;

			timeSinceLastHitSound = TimeSpan.Zero;
		}

		/// <summary>
		/// used to asign life at real level start (after pre-level start)
		/// </summary>
		public void StartLevel()
		{
			Life = MaxLife;
			this.bIsDead = false;
		}

		#region audio

		private void StartMovingSound()
		{
			// Only sets the state and clears the timer; UpdateMovingSound changes the volume on
			// later frames.
			stateSoundVaisseau = StateSound.Starting;
			timeSinceLastSoundOp = TimeSpan.Zero;
		}
		private void StopMovingSound()
		{
			stateSoundVaisseau = StateSound.Stoping;
			timeSinceLastSoundOp = TimeSpan.Zero;
		}
		public void StopMovingSoundNOW()
		{
			// Silences the engine without changing the state, so the next UpdateMovingSound sets
			// the volume again from the state.
			soundVolumeCurrent = 0.0f;
			if (SoundManager.IsDeployed)
				audioCategoryShip.SetVolume(soundVolumeCurrent);
		}

		private void UpdateMovingSound(GameTime elapsedTime)
		{
			//update sound
			if (stateSoundVaisseau == StateSound.NotPlaying)
			{
				soundVolumeCurrent = soundVolumeMin;
			}
			else if (stateSoundVaisseau == StateSound.Playing)
			{
				soundVolumeCurrent = soundVolumeMax;
			}
			else if (stateSoundVaisseau == StateSound.Starting)
			{
				timeSinceLastSoundOp += elapsedTime.ElapsedGameTime;
				// progress is elapsed / duration, e.g. 175 ms into 350 ms gives 0.5, so the volume
				// is halfway between min and max; Min and Max clamp any overshoot past 1.
				float progress = (float)(timeSinceLastSoundOp.Ticks / (double)timeSoundStart.Ticks);
				soundVolumeCurrent = Math.Min(soundVolumeMax, (soundVolumeMax) * progress + (1 - progress) * (soundVolumeMin));
				// The state switches only once elapsed exceeds the duration, so the last ramp
				// frame can run slightly past it.
				if (timeSinceLastSoundOp.CompareTo(timeSoundStart) > 0)
				{
					stateSoundVaisseau = StateSound.Playing;
				}
			}
			else if (stateSoundVaisseau == StateSound.Stoping)
			{
				timeSinceLastSoundOp += elapsedTime.ElapsedGameTime;
				float progress = (float)(timeSinceLastSoundOp.Ticks / (double)timeSoundStop.Ticks);
				soundVolumeCurrent = Math.Max(soundVolumeMin, (soundVolumeMin) * progress + (1 - progress) * (soundVolumeMax));
				if (timeSinceLastSoundOp.CompareTo(timeSoundStop) > 0)
				{
					stateSoundVaisseau = StateSound.NotPlaying;
				}

			}
			if (SoundManager.IsDeployed)
				audioCategoryShip.SetVolume(soundVolumeCurrent);
		}


		#endregion

		private static void initEffect(GraphicsDeviceManager in_graphics)
		{
			// Builds the shared yellow, lit, 35% transparent shield material, and CommitChanges
			// applies the settings.
			basicShieldEffect = new BasicEffect(in_graphics.GraphicsDevice, null);
			basicShieldEffect.EnableDefaultLighting();
			basicShieldEffect.LightingEnabled = true;
			basicShieldEffect.DiffuseColor = Color.Yellow.ToVector3();
			basicShieldEffect.SpecularColor = Color.Yellow.ToVector3();
			basicShieldEffect.SpecularPower = 1;
			basicShieldEffect.DirectionalLight0.Enabled = true;
			basicShieldEffect.DirectionalLight0.DiffuseColor = Color.Yellow.ToVector3();
			basicShieldEffect.DirectionalLight0.SpecularColor = Color.Yellow.ToVector3();
			basicShieldEffect.DirectionalLight1.Enabled = true;
			basicShieldEffect.Alpha = 0.35f;

			basicShieldEffect.CommitChanges();
		}
	}
}
