using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Peldaro.GameState;
using Microsoft.Xna.Framework.GamerServices;

namespace Peldaro.Gameplay
{
    /// <summary> Class used to store the data modified by the device </summary>
    public class InputAll
    {
        /// <summary> 2 axis used to store the device position relative to the horizontal and vertical axis </summary>
        public Vector2 leftStick;

        /// <summary> 2 axis used to store the device position relative to the horizontal and vertical axis </summary>
        public Vector2 rightStick;

        public GamePadState myGamePadState;
        public GamePadState myGamePadState2;
        public GamePadState myGamePadState3;
        public GamePadState myGamePadState4;
        PlayerIndex playerConnected;
        SignedInGamer playerSignedIn;

        /// <summary> If a device was detected</summary>
        public bool IsConnected;

        public string playerConnectedName = "Unknown";

        /// <summary>
        /// Lets CheckIfConnected run once per Update. Later calls in the same frame reuse the
        /// stored result.
        /// </summary>
        bool CheckDoneThisFrame;

        /// <summary> Constructor. Set the stick to the centre, length = 0 </summary>
        public InputAll()
        {
            
            leftStick = new Vector2(0);
            rightStick = new Vector2(0);

            // kill the vibration of any gamepad (if he wasn't stop)
            GamePad.SetVibration(PlayerIndex.One, 0f, 0f);
            GamePad.SetVibration(PlayerIndex.Two, 0f, 0f);
            GamePad.SetVibration(PlayerIndex.Three, 0f, 0f);
            GamePad.SetVibration(PlayerIndex.Four, 0f, 0f);
            IsConnected = false;
        }


        public void CheckIfConnected()
        {

            // Update clears this flag before its own call, so that call always polls the pads.
            if (CheckDoneThisFrame)
                return;

            // Pads are tried in order One to Four, and the first one connected wins. If none is
            // connected, playerConnected keeps its previous value.
            IsConnected = false;

            myGamePadState = GamePad.GetState(PlayerIndex.One);
            if (myGamePadState.IsConnected)
            {
                IsConnected = true;
                playerConnected = PlayerIndex.One;
                return;
            }

            myGamePadState2 = GamePad.GetState(PlayerIndex.Two);
            if (myGamePadState2.IsConnected)
            {
                IsConnected = true;
                playerConnected = PlayerIndex.Two;
                return;
            }

            myGamePadState3 = GamePad.GetState(PlayerIndex.Three);
            if (myGamePadState3.IsConnected)
            {
                IsConnected = true;
                playerConnected = PlayerIndex.Three;
                return;
            }

            myGamePadState4 = GamePad.GetState(PlayerIndex.Four);
            if (myGamePadState4.IsConnected)
            {
                IsConnected = true;
                playerConnected = PlayerIndex.Four;
                return;
            }
        }


        /// <summary> Get and update the data of the device </summary>
        public void Update(GameTime elapsedTime)
        {
            // The flag is cleared, the pads are polled, and the flag is set again, so any other
            // caller this frame skips the poll.
            CheckDoneThisFrame = false;
            CheckIfConnected();
            CheckDoneThisFrame = true;

            leftStick = GameStateManager.Get().GetAnyPlayerLeftStick();
            rightStick = GameStateManager.Get().GetAnyPlayerRightStick();

            // The name is taken from the chosen pad's signed-in profile. If no one is signed in on
            // that pad, the sign-in guide is requested for one pane instead, unless it is already
            // shown.
            playerSignedIn = Gamer.SignedInGamers[playerConnected];
            if (playerSignedIn != null)
            {
                playerConnectedName = playerSignedIn.Gamertag;
            }
            else if (!Guide.IsVisible)
                Guide.ShowSignIn(1,false);
        }
    }
}
