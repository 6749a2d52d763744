/*
 * A screen button that draws its texture in a fixed rectangle, over a wider highlight texture
 * while held, and dimmed while inactive. The static Initialize loads one shared texture per button
 * image plus the held highlight, and must run before any Draw because Draw always reads
 * texButtonHeld. Each instance keeps its own SpriteBatch and opens and closes it inside Draw.
 * SetAlpha replaces both draw colors, so callers can fade a button while keeping the inactive one
 * dimmer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Peldaro.GUI
{
    public class Button
    {
        private Peldaro Game;
        private SpriteBatch texBatch;
        private Rectangle texPos;
        private Rectangle texHeldPos;
        private Texture2D tex;
        private ButtonContainer container;
        public bool IsHeld;
        public bool IsActive;
        public ButtonType typeButton;

        private Color texColor;
        private Color texColorNotActive;

        //Textures
        public static Texture2D texButtonQuit;
        public static Texture2D texButtonSingle;
        public static Texture2D texButtonScore;
        public static Texture2D texButtonCredit;
        public static Texture2D texButtonChallengeEye;
        public static Texture2D texButtonChallengeClouds;
        public static Texture2D texButtonChallengeShadowers;
        public static Texture2D texButtonChallengeWarz;
        public static Texture2D texButtonReturnMainMenu;
        public static Texture2D texButtonHeld;

        /// <summary>
        /// Loads every shared texture from the game's content manager; button constructors are
        /// expected to receive one of these as in_Tex.
        /// </summary>
        public static void Initialize(Peldaro in_Game)
        {
            texButtonQuit = in_Game.Content.Load<Texture2D>("Images/ButtonQuit");
            texButtonScore = in_Game.Content.Load<Texture2D>("Images/ButtonScores");
            texButtonSingle = in_Game.Content.Load<Texture2D>("Images/ButtonSingle");
            texButtonCredit = in_Game.Content.Load<Texture2D>("Images/ButtonCredits");
            texButtonHeld = in_Game.Content.Load<Texture2D>("Images/ButtonHeld");

            texButtonChallengeClouds = in_Game.Content.Load<Texture2D>("Images/ButtonChallengeClouds");
            texButtonChallengeEye = in_Game.Content.Load<Texture2D>("Images/ButtonChallengeEye");
            texButtonChallengeShadowers = in_Game.Content.Load<Texture2D>("Images/ButtonChallengeShadowers");
            texButtonChallengeWarz = in_Game.Content.Load<Texture2D>("Images/ButtonChallengeWarz");

            texButtonReturnMainMenu = in_Game.Content.Load<Texture2D>("Images/ButtonReturnMainMenu");
        }

        public Button(Peldaro in_Game, ButtonContainer in_container, ButtonType type, Rectangle pos, Texture2D in_Tex, bool IsHeldByDefault, bool bIsActive)
        {
            Game = in_Game;
            texPos = pos;
            tex = in_Tex;
            // The held highlight is 100 pixels wider on each side, with the same Y and height: pos
            // (300, 200, 200, 50) gives (200, 200, 400, 50).
            texHeldPos = new Rectangle(texPos.X - 100, texPos.Y, texPos.Width + 200, texPos.Height);
            texColor = Color.White;
            // Inactive buttons start at half alpha until SetAlpha replaces this color.
            texColorNotActive = new Color(Color.White,0.5f);
            container = in_container;
            typeButton = type;
            IsHeld = IsHeldByDefault;
            // Each button creates its own SpriteBatch on the game's graphics device.
            texBatch = new SpriteBatch(in_Game.GraphicsDevice);
            IsActive = bIsActive;
        }

        public void SetAlpha(float in_NewAlpha)
        {
            texColor = new Color(1f, 1f, 1f, in_NewAlpha);
            // The inactive alpha tracks 65% of the new alpha, for example 0.8 gives 0.52, and
            // Math.Max keeps it from going below zero.
            texColorNotActive = new Color(1f, 1f, 1f, Math.Max(0f, in_NewAlpha * 0.65f));
        }

        public void Draw()
        {
            texBatch.Begin();
            
            if(IsHeld)
            {
                // The highlight is drawn first so the button texture lands on top of it.
                texBatch.Draw(texButtonHeld, texHeldPos, texColor);
            }

            if (IsActive)
                texBatch.Draw(tex, texPos, texColor);
            else
                texBatch.Draw(tex, texPos, texColorNotActive);

            texBatch.End();
        }

        /// <summary>
        /// The constructor stores the chosen value in typeButton.
        /// </summary>
        public enum ButtonType
        {
            Single,
            Score,
            Credits,
            Quit,
            ChallengeEye,
            ChallengeShadowers,
            ChallengeClouds,
            ChallengeWarz,
            ReturnMainMenu
        }
    }
}
