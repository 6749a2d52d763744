/*
 * Keeps an ordered list of menu buttons and moves a "held" highlight through it in response to
 * gamepad input from any player. Each frame Update polls the shared GameStateManager. Down on the
 * D-pad or left stick steps the highlight forward, up steps it back, and A fires OnClick for the
 * held button. Stepping wraps between the ends of the list and skips buttons whose IsActive is
 * false. Draw and SetAllAlpha pass through to every button in list order, and subclasses react to
 * clicks by overriding OnClick.
 */
using System.Collections.Generic;
using Peldaro.GameState;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Peldaro.GUI
{
    public class ButtonContainer
    {
        /// <summary>
        /// List order is the navigation order. The held flag lives on each Button rather than here,
        /// so the caller must mark one button IsHeld before navigation does anything; with none
        /// held, PressDown and PressUp find nothing and return.
        /// </summary>
        private List<Button> allButtons;

        public ButtonContainer()
        {
            this.allButtons = new List<Button>();
        }

        public void AddButton(Button newButton)
        {
            this.allButtons.Add(newButton);
        }

        /// <summary>
        /// The three checks are independent, so in a frame with both down and A pressed the
        /// highlight moves first and the newly held button is then clicked.
        /// </summary>
        public void Update(GameTime elapsedTime)
        {
            if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.DPadDown) 
                || GameStateManager.Get().IsAnyPlayerPressWithLeftStickDown() )
            {
                PressDown();
            }
            if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.DPadUp) 
                || GameStateManager.Get().IsAnyPlayerPressWithLeftStickUp())
            {
                PressUp();
            }
            if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.A))
            {
                PressClick();
            }
        }  

        /// <summary>
        /// Finds the first held button and moves the flag one step forward. It returns right after
        /// the move so the loop never reaches the newly held button and moves it a second time.
        /// </summary>
        private void PressDown()
        {
            for (int i = 0; i < this.allButtons.Count; ++i)
            {
                if (this.allButtons[i].IsHeld)
                {
                    // normal case
                    if (i != this.allButtons.Count - 1)
                    {
                        if (allButtons[i + 1].IsActive)
                        {
                            this.allButtons[i].IsHeld = false;
                            this.allButtons[i + 1].IsHeld = true;

                            
                            return;
                        }
                        // special case
                        else
                        {
                            this.allButtons[i].IsHeld = false;
                            this.allButtons[i + 1].IsHeld = true;

                            // The next button is inactive, so the flag is parked on it and
                            // PressDown runs again. The rescan from index 0 finds that button as
                            // the held one and steps on. For example, with A held, B inactive and
                            // C active, one press goes A to B, then B to C.
                            PressDown();
                            
                            return;
                        }
                    }
                    // particular case
                    else
                    {
                        // From the last button the step wraps to index 0, skipping an inactive
                        // target in the same way.
                        if (this.allButtons[0].IsActive)
                        {
                            this.allButtons[i].IsHeld = false;
                            this.allButtons[0].IsHeld = true;
                            return;
                        }
                        // special case
                        else
                        {
                            this.allButtons[i].IsHeld = false;
                            this.allButtons[0].IsHeld = true;

                            PressDown();
                            return;
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Mirror of PressDown: steps backward, and from index 0 wraps to the last button.
        /// </summary>
        private void PressUp()
        {
            for (int i = 0; i < this.allButtons.Count; ++i)
            {
                if (this.allButtons[i].IsHeld)
                {
                    // normal case
                    if (i != 0)
                    {
                        if (allButtons[i - 1].IsActive)
                        {
                            this.allButtons[i].IsHeld = false;
                            this.allButtons[i - 1].IsHeld = true;
                            return;
                        }
                        // special case
                        else
                        {
                            this.allButtons[i].IsHeld = false;
                            this.allButtons[i - 1].IsHeld = true;

                            PressUp();
                            return;
                        }
                    }
                    // particular case
                    else
                    {
                        if (this.allButtons[this.allButtons.Count - 1].IsActive)
                        {
                            this.allButtons[i].IsHeld = false;
                            this.allButtons[this.allButtons.Count - 1].IsHeld = true;
                            return;
                        }
                        // special case
                        else
                        {
                            this.allButtons[i].IsHeld = false;
                            this.allButtons[this.allButtons.Count - 1].IsHeld = true;

                            PressUp();
                            return;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Calls OnClick for every button with IsHeld set, not just the first, so two held buttons
        /// give two clicks.
        /// </summary>
        private void PressClick()
        {
            foreach (Button button in this.allButtons)
            {
                if (button.IsHeld)
                {
                    this.OnClick(button);
                }
            }
        }

        public void Draw()
        {
            foreach (Button button in this.allButtons)
            {
                button.Draw();
            }
        }

        public void SetAllAlpha(float in_NewAlpha)
        {
            foreach (Button button in this.allButtons)
            {
                button.SetAlpha(in_NewAlpha);
            }
        }

        public virtual void OnHeld(Button buttonHeld) { }
        /// <summary>
        /// The base version only plays the menu click, and only when SoundManager is deployed. An
        /// override must call base to keep that sound.
        /// </summary>
        public virtual void OnClick(Button buttonClicked) 
        {
            if (SoundManager.IsDeployed)
            {
                SoundManager.Get().PlayClickMenu();
            }
        }

        
    }
}
