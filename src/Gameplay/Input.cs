/*
 * Polls one player's gamepad and the shared keyboard, and keeps the latest thumbstick values and
 * connection flag in public fields for other code to read. Update must run each frame to refresh
 * them. CheckIfConnected refreshes only the gamepad state and the flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

using Peldaro.Levels;

using Peldaro.Gameplay;

namespace Peldaro.Gameplay
{
    public class Input
    {
        public Vector2 leftStick;
        public Vector2 rightStick;
        public KeyboardState myKeyboardState;
        public GamePadState myGamePadState;

        PlayerIndex PlayerIndex;

        public bool IsConnected;


        public Input(PlayerIndex in_playerIndex)
        {
            leftStick = Vector2.Zero;
            rightStick = Vector2.Zero;
            // Sets both vibration motors of this player's controller to zero.
            GamePad.SetVibration(in_playerIndex, 0f, 0f);
            PlayerIndex = in_playerIndex;
            IsConnected = false;
        }


        public virtual void CheckIfConnected()
        {
            myGamePadState = GamePad.GetState(PlayerIndex);
            if (myGamePadState.IsConnected)
            {
                IsConnected = true;
            }
            else
            {
                IsConnected = false;
            }
        }
        public void Update(GameTime elapsedTime)
        {
            myKeyboardState = Keyboard.GetState();
            myGamePadState = GamePad.GetState(PlayerIndex);

            // The right stick is zeroed every frame, so it reads zero while the pad is
            // disconnected. The left stick keeps its last value instead.
            rightStick.X = 0f;
            rightStick.Y = 0f;
            if (myGamePadState.IsConnected)
            {
                rightStick = myGamePadState.ThumbSticks.Right;
                leftStick = myGamePadState.ThumbSticks.Left;

                IsConnected = true;
            }
            else
            {
                IsConnected = false;
            }


        }
    }
}
