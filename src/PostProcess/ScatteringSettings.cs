using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Peldaro.Tools;

namespace Peldaro.PostProcess
{
    /// <summary>
    /// This class manages all the settings of the light scattering effect of the game.
    /// </summary>
    public class ScatteringSettings
    {
        #region Variables
        /// <summary>
        /// true if its running on external release.
        /// </summary>
        bool IsReleaseOnPC = true;

        /// <summary>
        /// The default exposure of the shader in the game.
        /// </summary>
        public float baseExposure = 0.75f;

        /// <summary>
        /// This is the default amount of weight that the light has in the shader.
        /// </summary>
        public float baseWeight;

        /// <summary>
        /// The base weight of the light when the shadows are at all. 
        /// </summary>
        float baseStealthWeight;

        /// <summary>
        /// The default decay of the shader of the game.
        /// </summary>
        public float baseDecay = 0.85f;

        /// <summary>
        /// The default sample length of the shader of the game.
        /// </summary>
        public float baseSampleLength = 0.1f;

        /// <summary>
        /// The current amount of exposure of the light scattering postprocess.
        /// </summary>
        public float EXPOSURE;

        /// <summary>
        /// The current amount of weight of the light scattering postprocess.
        /// </summary>
        public float WEIGHT;

        /// <summary>
        /// The current decay of the light scattering postprocess.
        /// </summary>
        public float DECAY;

        /// <summary>
        /// The current sample length of the light scattering postprocess.
        /// </summary>
        public float SAMPLE_LENGTH;

        /// <summary>
        /// The current X position of the camera.
        /// </summary>
        public float cameraX;

        /// <summary>
        /// The current Y position of the camera.
        /// </summary>
        public float cameraY;

        /// <summary>
        /// The posistion of the text on the screen.
        /// </summary>
        private Vector2 posDebugText = new Vector2(10, 45);

        /// <summary>
        /// Wanted exposure, changes over time between the current exposure and this one until reaching it.
        /// </summary>
        float WantedExposure;

        /// <summary>
        /// Wanted weight, changes over time between the current weight and this one until reaching it.
        /// </summary>
        float WantedWeight;

        /// <summary>
        /// Wanted decay, changes over time between the current decay and this one until reaching it.
        /// </summary>
        float WantedDecay;

        /// <summary>
        /// Wanted sample length, changes over time between the current sample length and this one until reaching it.
        /// </summary>
        float WantedSampleLength;

        /// <summary>
        /// This is the keyboard state of the game.
        /// </summary>
        KeyboardState myKeyboardState;

        /// <summary>
        /// This field is the access of the variables of the game.
        /// </summary>
        Peldaro Game;

        /// <summary>
        /// Determines if the game is in changing mode.
        /// </summary>
        public enum SettingState { OnHold, Changing, ChangingSlowly };
        /// <summary>
        /// Initializing the state to OnHold.
        /// </summary>
        public SettingState myState;

        /// <summary>
        /// This is the wanted time to change the parameters.
        /// </summary>
        TimeSpan timerWantedTimeToChangeParams;

        /// <summary>
        /// This is the time that has already been used in the timer.
        /// </summary>
        TimeSpan timerElapsedChangeParams;

        /// <summary>
        /// This is a parameter that indicates if the life warning has already been triggered.
        /// </summary>
        bool bDoneLifeWarning;

        /// <summary>
        /// This is a parameter that indicates how fast or slow the progression to the new values has to be.
        /// </summary>
        float damping;

        /// <summary>
        /// This is the factor that give the level of progression from the old value to the new one.
        /// </summary>
        public float factor;

        /// <summary>
        /// This is the time for the fade in of the scattering from the stealth.
        /// </summary>
        TimeSpan timeFadeStealth = new TimeSpan(0, 0, 0, 0, 750);

        /// <summary>
        /// This is the time for each step of the fringe redish when ship gets hurt.
        /// </summary>
        TimeSpan timeLifeWarningStep = new TimeSpan(0, 0, 0, 0, 650);

        /// <summary>
        /// This is the time since last warning step begin.
        /// </summary>
        TimeSpan timeSinceLastStepBegin = TimeSpan.Zero;

        /// <summary>
        /// This determines the state of the warning when the ship gets damages.
        /// </summary>
        enum LifeWarningState { Nothing, FirstStep, SecondStep };

        /// <summary>
        /// This is the life factor where the warning appear.
        /// </summary>
        float lifeFactorDisplayWarning = 0.45f;

        /// <summary>
        /// Steps through Nothing, then FirstStep, then SecondStep, then back to Nothing. Update()
        /// moves to the next step each time a fade ends (myState returns to OnHold).
        /// </summary>
        LifeWarningState myStateLifeWarning;

        #endregion
        #region Constructor

        /// <summary>
        /// This is the constructor of the class.
        /// </summary>
        /// <param name="in_game"> The access to game variables.</param>

        public ScatteringSettings(Peldaro in_game)
        {
            // All later shader writes go through Game.lightScattering, which may still be null at
            // this point.
            Game = in_game;
            // Starts OnHold, so Update() applies no fade until a ChangeShaderParameters call.
            myState = SettingState.OnHold;
            factor = 0;
            myStateLifeWarning = LifeWarningState.Nothing;
            // The current values start from the base values; WEIGHT takes baseWeight once the
            // base weights are chosen below.
            EXPOSURE = baseExposure;
            DECAY = baseDecay;
            SAMPLE_LENGTH = baseSampleLength;
            cameraX = 0.5f;
            cameraY = 0.5f;
            // Picks the base light weight and the stealth weight. UpdateFromStealth and
            // UpdateFromLife_2 blend between these two.
            if (IsReleaseOnPC)
            {
                baseWeight = 0.1f;
                baseStealthWeight = -0.1f;
            }
            else
            {
                baseWeight = 0.15f;
                baseStealthWeight = -0.05f;
            }
            WEIGHT = baseWeight;
        }
        #endregion

        #region Methods

        /// <summary>
        /// This function is used to update variables after the inputs.
        /// </summary>
        /// <param name="elapsedTime"> The delta time.</param>
        public void Update(GameTime elapsedTime)
        {
            // The keypad adjusts the live values every frame a key is held, in steps of 0.005,
            // with no bounds. While a fade is running, the Lerp below overwrites these changes in
            // the same frame.
            myKeyboardState = Keyboard.GetState();

            if (myKeyboardState.IsKeyDown(Keys.NumPad7))
            {
                EXPOSURE += .005f;
            }
            if (myKeyboardState.IsKeyDown(Keys.NumPad4))
            {
                EXPOSURE -= .005f;
            }

            if (myKeyboardState.IsKeyDown(Keys.NumPad8))
            {
                WEIGHT += .005f;
            }
            if (myKeyboardState.IsKeyDown(Keys.NumPad5))
            {
                WEIGHT -= .005f;
            }

            if (myKeyboardState.IsKeyDown(Keys.NumPad9))
            {
                SAMPLE_LENGTH += .005f;
            }
            if (myKeyboardState.IsKeyDown(Keys.NumPad6))
            {
                SAMPLE_LENGTH -= .005f;
            }

            if (myKeyboardState.IsKeyDown(Keys.NumPad1))
            {
                DECAY += .005f;
            }
            if (myKeyboardState.IsKeyDown(Keys.NumPad2))
            {
                DECAY -= .005f;
            }

            // The shader parameters are pushed before the fade step below, so the values computed
            // in this frame reach the shader one frame later.
            if (Game.lightScattering != null && Game.lightScattering.lightScatteringEffect != null)
            {
                // These parameter names must match the names declared in the
                // VolumetricLightScattering effect, or the lookup will not find them.
                Game.lightScattering.lightScatteringEffect.Parameters["EXPOSURE"].SetValue(EXPOSURE);
                Game.lightScattering.lightScatteringEffect.Parameters["WEIGHT"].SetValue(WEIGHT);
                Game.lightScattering.lightScatteringEffect.Parameters["DECAY"].SetValue(DECAY);
                Game.lightScattering.lightScatteringEffect.Parameters["SAMPLE_LENGTH"].SetValue(SAMPLE_LENGTH);
                Game.lightScattering.lightScatteringEffect.Parameters["CAMERAX"].SetValue(cameraX);
                Game.lightScattering.lightScatteringEffect.Parameters["CAMERAY"].SetValue(cameraY);
            }

            if (myState == SettingState.Changing)
            {
                timerElapsedChangeParams += elapsedTime.ElapsedGameTime;
                // factor is elapsed time divided by fade time, for example 375 ms into a 750 ms
                // fade gives 0.5. It may pass 1 on the last frame.
                factor = (float)((double)timerElapsedChangeParams.Ticks / timerWantedTimeToChangeParams.Ticks);
                // Each value blends from the value it had when the fade started toward its target.
                // The last argument is a tolerance passed to MathTool.Lerp.
                EXPOSURE = MathTool.Get().Lerp(oldExposure, WantedExposure, factor, 0.001f);
                WEIGHT = MathTool.Get().Lerp(oldWeight, WantedWeight, factor, 0.001f);
                DECAY = MathTool.Get().Lerp(oldDecay, WantedDecay, factor, 0.001f);
                SAMPLE_LENGTH = MathTool.Get().Lerp(oldSampleLength, WantedSampleLength, factor, 0.001f);
                // The fade ends once the full time has passed. The values from this last Lerp stay
                // in place.
                if (factor >= 1)
                {
                    myState = SettingState.OnHold;
                }
            }
            if (myState == SettingState.ChangingSlowly)
            {
                timerElapsedChangeParams += elapsedTime.ElapsedGameTime;
                factor = (float)((double)timerElapsedChangeParams.Ticks / timerWantedTimeToChangeParams.Ticks);
                // Raising the factor to the power 1.5 makes the fade start slowly and speed up.
                // Halfway through the time, 0.5^1.5 is about 0.354, and it still reaches 1 at the
                // end.
                factor = (float)Math.Pow(factor, 1.5);
                EXPOSURE = MathTool.Get().Lerp(oldExposure, WantedExposure, factor, 0.001f);
                WEIGHT = MathTool.Get().Lerp(oldWeight, WantedWeight, factor, 0.001f);
                DECAY = MathTool.Get().Lerp(oldDecay, WantedDecay, factor, 0.001f);
                SAMPLE_LENGTH = MathTool.Get().Lerp(oldSampleLength, WantedSampleLength, factor, 0.001f);
                if (factor >= 1)
                {
                    myState = SettingState.OnHold;
                }
            }
            // In the first warning step, once the fade to the warning look has finished, the
            // settings fade back to the base values over another 650 ms.
            if (myStateLifeWarning == LifeWarningState.FirstStep)
            {
                if (myState == SettingState.OnHold)
                {
                    myStateLifeWarning = LifeWarningState.SecondStep;
                    ChangeShaderParameters(baseExposure, baseWeight, baseDecay, baseSampleLength, timeLifeWarningStep);
                }

            }
            else if (myStateLifeWarning == LifeWarningState.SecondStep)
            {
                // The warning finishes once the fade back to the base values ends.
                if (myState == SettingState.OnHold)
                {
                    myStateLifeWarning = LifeWarningState.Nothing;
                }
            }



        }

        /// <summary>
        /// These hold the values captured when a fade starts; they are the start point of every
        /// Lerp.
        /// </summary>
        float oldExposure, oldWeight, oldDecay, oldSampleLength;

        /// <summary>
        /// This function is used to update scattering parameters according to the stealth factor of the ship.
        /// </summary>
        public void UpdateFromStealth(float stealthFactor)
        {
            // Only factors in (0, 0.5] change the light. A factor of 0 or above 0.5 leaves the
            // current fade running.
            if (0 < stealthFactor && stealthFactor <= 0.5)
            {
                // Clearing the warning state keeps a running life warning from fading back to the
                // base values and overriding this stealth fade.
                myStateLifeWarning = LifeWarningState.Nothing;
                // With the PC values (base 0.1, stealth -0.1), weight = -0.4·s + 0.1. For example
                // s = 0.25 gives 0, and s = 0.5 gives -0.1.
                ChangeShaderParameters(baseExposure, 2 * (baseStealthWeight - baseWeight) * stealthFactor + baseWeight, baseDecay, baseSampleLength, timeFadeStealth);
            }
        }

        /// <summary>
        /// This function is used to update the scattering parameters according to the level of life of the ship with an inversed square.
        /// </summary>
        /// <param name="lifeFactor"></param>
        public void UpdateFromLife_2(float lifeFactor)
        {
            // Clamping at 0.5 and then inverting maps the life factor onto 0..0.5. For example,
            // life 0.8 gives 0.2 and a weight of 0.02, and any life of 0.5 or less gives 0.5 and a
            // weight of -0.1 (PC values).
            lifeFactor = Math.Max(0.5f, lifeFactor);
            lifeFactor = 1 - lifeFactor;
            myStateLifeWarning = LifeWarningState.Nothing;
            ChangeShaderParameters(baseExposure, 2 * (baseStealthWeight - baseWeight) * lifeFactor + baseWeight, baseDecay, baseSampleLength, timeFadeStealth);
        }

        /// <summary>
        /// This function is used to update the scattering parameters according to the level of life of the ship.
        /// </summary>
        /// <param name="lifeFactor"></param>
        public void UpdateFromLife(float lifeFactor)
        {
            // The warning starts once when the life factor drops below 0.45. It can start again
            // only after the life factor has risen back to 0.45 or more.
            if (lifeFactor < lifeFactorDisplayWarning)
            {
                if (!bDoneLifeWarning)
                {
                    bDoneLifeWarning = true;
                    StartLifeWarning();
                }

            }
            else
            {
                if (bDoneLifeWarning)
                {
                    bDoneLifeWarning = false;
                }
            }
        }

        /// <summary>
        /// This function starts the warning when ship gets hurt.
        /// </summary>
        void StartLifeWarning()
        {
            myStateLifeWarning = LifeWarningState.FirstStep;
            // First step: the weight rises to 0.25 and the sample length goes to -0.1 over 650 ms.
            // Update() then fades back to the base values.
            ChangeShaderParameters(baseExposure, 0.25f, baseDecay, -0.1f, timeLifeWarningStep);
        }

        /// <summary>
        /// This function is used to start the changing state of the class by indicating the new values of the parameters.
        /// </summary>
        /// <param name="in_newExposure"> The new exposure.</param>
        /// <param name="in_newWeight"> The new weight.</param>
        /// <param name="in_newDecay"> The new decay.</param>
        /// <param name="in_newSampleLength"> The new sample length.</param>
        /// <param name="in_timeFade"> The time that settings take to reach thos new values.</param>
        public void ChangeShaderParameters(float in_newExposure, float in_newWeight, float in_newDecay, float in_newSampleLength, TimeSpan in_timeFade)
        {
            // Calling this again while a fade is running restarts the fade from the current
            // values. A zero fade time gives a division by zero in the factor.
            myState = SettingState.Changing;
            WantedExposure = in_newExposure;
            WantedWeight = in_newWeight;
            WantedDecay = in_newDecay;
            WantedSampleLength = in_newSampleLength;

            // The start point is whatever is current now, including any keypad changes, so a new
            // fade has no jump at its start.
            oldExposure = EXPOSURE;
            oldWeight = WEIGHT;
            oldDecay = DECAY;
            oldSampleLength = SAMPLE_LENGTH;

            timerElapsedChangeParams = TimeSpan.Zero;
            timerWantedTimeToChangeParams = in_timeFade;
        }

        public void ChangeShaderParametersSlowly(float in_newExposure, float in_newWeight, float in_newDecay, float in_newSampleLength, TimeSpan in_timeFade)
        {
            ChangeShaderParameters(in_newExposure, in_newWeight, in_newDecay, in_newSampleLength, in_timeFade);
            // Set after the call above, because that call sets myState to Changing.
            myState = SettingState.ChangingSlowly;
        }


        /// <summary>
        /// This function changes the scattering properties of the game.
        /// </summary>
        /// <param name="in_newExposure"> The new exposure of the shader.</param>
        /// <param name="in_newWeight"> The new weight of the shader.</param>
        /// <param name="in_newDecay"> The new decay of the shader.</param>
        /// <param name="in_newSampleLength"> The new sample length of the shader.</param>
        public void ChangeShaderParameters(float in_newExposure, float in_newWeight, float in_newDecay, float in_newSampleLength)
        {
            // Sets the values at once and leaves myState alone. A running fade will overwrite
            // these values on the next Update().
            EXPOSURE = in_newExposure;
            WEIGHT = in_newWeight;
            DECAY = in_newDecay;
            SAMPLE_LENGTH = in_newSampleLength;
        }

        /// <summary>
        /// This function is used to draw the changing on the screen using the FontDrawer class.
        /// </summary>
        public void Draw()
        {
            FontDrawer fontDrawer = FontDrawer.Get();
            fontDrawer.DrawArial("Exposure: " + EXPOSURE + " Weight: " + WEIGHT + " Decay: " + DECAY + " Samp.Length: " + SAMPLE_LENGTH,
             posDebugText, Color.White);
        }

        /// <summary>
        /// Retourns a string of the ScatteringSetiings.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "ScatteringSettings, Exposure: " + EXPOSURE + " Weight: " + WEIGHT + " Decay: " + DECAY + " Samp.Length: " + SAMPLE_LENGTH;
        }

        #endregion
    }
}
