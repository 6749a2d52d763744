/*
 * Central game-state switch and shared gamepad reader. Get returns the one lazily created
 * instance; Initialize readies each of the eight state singletons and starts in Title. After that,
 * Update and Draw forward each frame to whichever state StateGame names. Update first polls all
 * four pads, then runs the active state, then takes a single left and right stick value from the
 * first connected pad that is pushing it, and finally stores this frame's readings as the previous
 * ones. The press queries compare previous and current readings, so they report a change only
 * during the Update that saw it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Peldaro.Environment;
using Peldaro.Levels;

namespace Peldaro.GameState
{
	public class GameStateManager
	{
		// Singleton
		static GameStateManager instance;

		/// <summary>
		/// Picks the state singleton that Update and Draw forward to; each of the eight values has
		/// its own branch in both.
		/// </summary>
		public enum GameState
		{
			Title,
            MainMenu,
            TrialModeIntro,
            Credits,
            StorySingle,
			GameOver,
			SingleMenu,
			Score
		}
		public GameState StateGame;

		Peldaro Game;

		// Public accessors
		public static GameStateManager Get()
		{
			if (instance == null)
			{
				instance = new GameStateManager();
			}
			return instance;
		}

		/// <summary>
		/// Must run before the first Update: it hands the game to each state singleton and sets the
		/// starting state to Title.
		/// </summary>
		public void Initialize(Peldaro in_Game)
		{
			Game = in_Game;
			StateTitle.Get().Initialize(in_Game);
			StateMainMenu.Get().Initialize(in_Game);
			StateStorySingle.Get().Initialize(in_Game);
			StateCredits.Get().Initialize(in_Game);
			StateGameOver.Get().Initialize(in_Game);
			StateSingleMenu.Get().Initialize(in_Game);
			StateScore.Get().Initialize(in_Game);
			StateTrialIntro.Get().Initialize(in_Game);

			// Set scattering parameters
			Game.scatteringSettings.ChangeShaderParameters(1.135f, -0.039f, 0.959f, 0.1f);

			rightStickAnyPlayer = Vector2.Zero;
			leftStickAnyPlayer = Vector2.Zero;
			StateGame = GameState.Title;
		}
		/// <summary>
		/// Current and previous reading per pad; every press query compares a pair of them.
		/// </summary>
		GamePadState myGamePadState;
		GamePadState myPreviousGamePadState;
		GamePadState myGamePadState2;
		GamePadState myPreviousGamePadState2;
		GamePadState myGamePadState3;
		GamePadState myPreviousGamePadState3;
		GamePadState myGamePadState4;
		GamePadState myPreviousGamePadState4;

		/// <summary>
		/// Stick values from the first connected pad pushing each stick, recomputed at the end of
		/// every Update.
		/// </summary>
		Vector2 leftStickAnyPlayer;
		Vector2 rightStickAnyPlayer;

		/// <summary>
		/// Current and previous are read from the same moment, so no press edge can be reported
		/// before the first Update.
		/// </summary>
		private GameStateManager()
		{
			myGamePadState = GamePad.GetState(PlayerIndex.One);
			myPreviousGamePadState = GamePad.GetState(PlayerIndex.One);

			myGamePadState2 = GamePad.GetState(PlayerIndex.Two);
			myPreviousGamePadState2 = GamePad.GetState(PlayerIndex.Two);

			myGamePadState3 = GamePad.GetState(PlayerIndex.Three);
			myPreviousGamePadState3 = GamePad.GetState(PlayerIndex.Three);

			myGamePadState4 = GamePad.GetState(PlayerIndex.Four);
			myPreviousGamePadState4 = GamePad.GetState(PlayerIndex.Four);
		}

		public void Update(GameTime elapsedTime)
		{
			// Check inputs
			myGamePadState = GamePad.GetState(PlayerIndex.One);
			myGamePadState2 = GamePad.GetState(PlayerIndex.Two);
			myGamePadState3 = GamePad.GetState(PlayerIndex.Three);
			myGamePadState4 = GamePad.GetState(PlayerIndex.Four);

			// The active state runs before the stick values are recomputed, so during its Update
			// GetAnyPlayerLeftStick and GetAnyPlayerRightStick still return last frame's values.
			if (StateGame == GameState.Title)
			{
				StateTitle.Get().Update(elapsedTime);
			}
            else if (StateGame == GameState.TrialModeIntro)
            {
                StateTrialIntro.Get().Update(elapsedTime);
            }
            else if (StateGame == GameState.MainMenu)
            {
                StateMainMenu.Get().Update(elapsedTime);
            }
            else if (StateGame == GameState.StorySingle)
            {
                StateStorySingle.Get().Update(elapsedTime);
            }
            else if (StateGame == GameState.Credits)
            {
                StateCredits.Get().Update(elapsedTime);
            }
			else if (StateGame == GameState.GameOver)
			{
				StateGameOver.Get().Update(elapsedTime);
			}
			else if (StateGame == GameState.SingleMenu)
			{
				StateSingleMenu.Get().Update(elapsedTime);
			}
			else if (StateGame == GameState.Score)
			{
				StateScore.Get().Update(elapsedTime);
			}

			// Left and right are chosen independently, pad One first. Example: pad One's left
			// stick at rest and pad Two's at (0.3, 0) gives a left value of (0.3, 0), while pad
			// One's moved right stick still wins the right value.
			bool IsLeftSet = false;
			bool IsRightSet = false;

			if (!IsLeftSet && myGamePadState.IsConnected)
			{
				if (!myGamePadState.ThumbSticks.Left.Equals(Vector2.Zero))
				{
					leftStickAnyPlayer = myGamePadState.ThumbSticks.Left;
					IsLeftSet = true;
				}
			}

			if (!IsRightSet && myGamePadState.IsConnected)
			{
				if (!myGamePadState.ThumbSticks.Right.Equals(Vector2.Zero))
				{
					rightStickAnyPlayer = myGamePadState.ThumbSticks.Right;
					IsRightSet = true;
				}
			}

			if (!IsLeftSet && myGamePadState2.IsConnected)
			{
				if (!myGamePadState2.ThumbSticks.Left.Equals(Vector2.Zero))
				{
					leftStickAnyPlayer = myGamePadState2.ThumbSticks.Left;
					IsLeftSet = true;
				}
			}

			if (!IsRightSet && myGamePadState2.IsConnected)
			{
				if (!myGamePadState2.ThumbSticks.Right.Equals(Vector2.Zero))
				{
					rightStickAnyPlayer = myGamePadState2.ThumbSticks.Right;
					IsRightSet = true;
				}
			}

			if (!IsLeftSet && myGamePadState3.IsConnected)
			{
				if (!myGamePadState3.ThumbSticks.Left.Equals(Vector2.Zero))
				{
					leftStickAnyPlayer = myGamePadState3.ThumbSticks.Left;
					IsLeftSet = true;
				}
			}

			if (!IsRightSet && myGamePadState3.IsConnected)
			{
				if (!myGamePadState3.ThumbSticks.Right.Equals(Vector2.Zero))
				{
					rightStickAnyPlayer = myGamePadState3.ThumbSticks.Right;
					IsRightSet = true;
				}
			}

			if (!IsLeftSet && myGamePadState4.IsConnected)
			{
				if (!myGamePadState4.ThumbSticks.Left.Equals(Vector2.Zero))
				{
					leftStickAnyPlayer = myGamePadState4.ThumbSticks.Left;
					IsLeftSet = true;
				}
			}

			if (!IsRightSet && myGamePadState4.IsConnected)
			{
				if (!myGamePadState4.ThumbSticks.Right.Equals(Vector2.Zero))
				{
					rightStickAnyPlayer = myGamePadState4.ThumbSticks.Right;
					IsRightSet = true;
				}
			}

			// When no connected pad moves a stick, its value drops to zero rather than keeping the
			// last reading.
			if (!IsLeftSet)
			{
				leftStickAnyPlayer = Vector2.Zero;
			}
			if (!IsRightSet)
			{
				rightStickAnyPlayer = Vector2.Zero;
			}

			// Reset states
			myPreviousGamePadState = myGamePadState;
			// After this copy previous equals current, so a press query made from Draw always
			// answers false.
			myPreviousGamePadState2 = myGamePadState2;
			myPreviousGamePadState3 = myGamePadState3;
			myPreviousGamePadState4 = myGamePadState4;
		}

		/// <summary>
		/// Only the branch for the current state draws, then returns.
		/// </summary>
		public void Draw(GameTime gameTime)
		{
			if (StateGame == GameState.Title)
			{
				StateTitle.Get().Draw(gameTime);
				return;
			}
            else if (StateGame == GameState.TrialModeIntro)
            {
                StateTrialIntro.Get().Draw(gameTime);
                return;
            }
            else if (StateGame == GameState.MainMenu)
            {
                StateMainMenu.Get().Draw(gameTime);
                return;
            }
            else if (StateGame == GameState.StorySingle)
            {
                StateStorySingle.Get().Draw(gameTime);
                return;
            }
            else if (StateGame == GameState.Credits)
            {
                StateCredits.Get().Draw(gameTime);
                return;
            }
			else if (StateGame == GameState.GameOver)
			{
				StateGameOver.Get().Draw(gameTime);
				return;
			}
			else if (StateGame == GameState.SingleMenu)
			{
				StateSingleMenu.Get().Draw(gameTime);
				return;
			}
			else if (StateGame == GameState.Score)
			{
				StateScore.Get().Draw(gameTime);
				return;
			}
        }

		/// <summary>
		/// Stick travel on Y that counts as a menu press, used as 0.75 upward and -0.75 downward.
		/// </summary>
		private const float yValuePress = 0.75f;

		/// <summary>
		/// True on the frame a button goes from up to down on any pad; holding it keeps returning
		/// false after that frame.
		/// </summary>
		public bool IsAnyPlayerPressed(Buttons buttonToTest)
		{
            if (myPreviousGamePadState.IsButtonUp(buttonToTest) && myGamePadState.IsButtonDown(buttonToTest))
            {
                return true;
            }
			if (myPreviousGamePadState2.IsButtonUp(buttonToTest) && myGamePadState2.IsButtonDown(buttonToTest))
			{
				return true;
			}
			if (myPreviousGamePadState3.IsButtonUp(buttonToTest) && myGamePadState3.IsButtonDown(buttonToTest))
			{
				return true;
			}
			if (myPreviousGamePadState4.IsButtonUp(buttonToTest) && myGamePadState4.IsButtonDown(buttonToTest))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Pads are checked in order One to Four, and the first one with a fresh press is returned.
		/// </summary>
		public PlayerIndex IsAnyPlayerPressedWithPlayer(Buttons buttonToTest)
		{
			if (myPreviousGamePadState.IsButtonUp(buttonToTest) && myGamePadState.IsButtonDown(buttonToTest))
			{
				return PlayerIndex.One;
			}
			if (myPreviousGamePadState2.IsButtonUp(buttonToTest) && myGamePadState2.IsButtonDown(buttonToTest))
			{
				return PlayerIndex.Two;
			}
			if (myPreviousGamePadState3.IsButtonUp(buttonToTest) && myGamePadState3.IsButtonDown(buttonToTest))
			{
				return PlayerIndex.Three;
			}
			if (myPreviousGamePadState4.IsButtonUp(buttonToTest) && myGamePadState4.IsButtonDown(buttonToTest))
			{
				return PlayerIndex.Four;
			}

			// PlayerIndex.Four is also returned when nobody pressed, so this result alone cannot
			// tell a press by pad four from no press.
			return PlayerIndex.Four;
		}

		/// <summary>
		/// Counts only the crossing. For example, previous -0.5 and now -0.8 gives true, but
		/// previous -0.8 and now -0.9 gives false, so a held stick fires once.
		/// </summary>
		public bool IsAnyPlayerPressWithLeftStickDown()
		{
			if (myPreviousGamePadState.ThumbSticks.Left.Y > -yValuePress && myGamePadState.ThumbSticks.Left.Y <= -yValuePress)
			{
				return true;
			}

			if (myPreviousGamePadState2.ThumbSticks.Left.Y > -yValuePress && myGamePadState2.ThumbSticks.Left.Y <= -yValuePress)
			{
				return true;
			}

			if (myPreviousGamePadState3.ThumbSticks.Left.Y > -yValuePress && myGamePadState3.ThumbSticks.Left.Y <= -yValuePress)
			{
				return true;
			}

			if (myPreviousGamePadState4.ThumbSticks.Left.Y > -yValuePress && myGamePadState4.ThumbSticks.Left.Y <= -yValuePress)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Mirror of the downward check: true only when Y rises from below 0.75 to 0.75 or more.
		/// </summary>
		public bool IsAnyPlayerPressWithLeftStickUp()
		{
			if (myPreviousGamePadState.ThumbSticks.Left.Y < yValuePress && myGamePadState.ThumbSticks.Left.Y >= yValuePress)
			{
				return true;
			}

			if (myPreviousGamePadState2.ThumbSticks.Left.Y < yValuePress && myGamePadState2.ThumbSticks.Left.Y >= yValuePress)
			{
				return true;
			}

			if (myPreviousGamePadState3.ThumbSticks.Left.Y < yValuePress && myGamePadState3.ThumbSticks.Left.Y >= yValuePress)
			{
				return true;
			}

			if (myPreviousGamePadState4.ThumbSticks.Left.Y < yValuePress && myGamePadState4.ThumbSticks.Left.Y >= yValuePress)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the value from the last Update, or zero before any Update.
		/// </summary>
		public Vector2 GetAnyPlayerLeftStick()
		{
			return leftStickAnyPlayer;
		}

		public Vector2 GetAnyPlayerRightStick()
		{
			return rightStickAnyPlayer;
		}
	}
}
