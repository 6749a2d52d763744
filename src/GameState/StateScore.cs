/*
 * Shows the saved high scores for four challenge types as a lazily created singleton. Initialize
 * loads the background. GetFocus resets the state to Init, so the next Update reads the score
 * texts from LoadSaveManager.allScores and lays them out once, or switches to NoScoreLoaded when
 * no scores are loaded. In both of those states Update pumps audio and the shader settings and
 * goes back to the main menu on A or B. Draw shows either the four texts or a centred error
 * message.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Peldaro.Tools;
using Peldaro.Levels;

namespace Peldaro.GameState
{
    public class StateScore
    {
        Color colorClear = new Color(0, 0, 0);

        private static StateScore instance = null;

        // MEMBERS
        Peldaro Game;
        Vector2 scoreCloudPos;
        Vector2 scoreBalletPos;
        Vector2 scoreEyePos;
        Vector2 scoreWarPos;
        String scoreCloudTxt;
        String scoreBalletTxt;
        String scoreEyeTxt;
        String scoreWarTxt;

        Texture2D texScoreBackground;
        Rectangle texPosition;
        scoreState state;

        // GET
        public static StateScore Get()
        {
            if (instance == null)
            {
                instance = new StateScore();
            }
            return instance;
        }

        // Init
        public void Initialize(Peldaro in_game)
        {
            Game = in_game;

            // Update overwrites this when it lays out the texts.
            scoreCloudPos = new Vector2(10, 10);

            texScoreBackground = in_game.Content.Load<Texture2D>(@"Images/scorebackground");
            texPosition = new Rectangle(0, 0, in_game.GraphicsDevice.Viewport.Width, in_game.GraphicsDevice.Viewport.Height);
        }

        // CTOR
        StateScore()
        {
            state = scoreState.Init;
        }

        // FOCUS
        public void GetFocus()
        {
            // Going back to Init means texts and positions are rebuilt from the current scores on
            // every visit.
            this.state = scoreState.Init;
            GameStateManager.Get().StateGame = GameStateManager.GameState.Score;
        }

        // UPDATE
        public void Update(GameTime elapsedTime)
        {
            if (state == scoreState.Init)
            {
                if (LoadSaveManager.allScores != null)
                {
                    this.scoreCloudTxt = LoadSaveManager.allScores.GetHighScoreDislayText(ScoreSheet.ChallengeType.ChallengeCloud);
                    this.scoreBalletTxt = LoadSaveManager.allScores.GetHighScoreDislayText(ScoreSheet.ChallengeType.ChallengeShadower);
                    this.scoreEyeTxt = LoadSaveManager.allScores.GetHighScoreDislayText(ScoreSheet.ChallengeType.ChallengeEye);
                    this.scoreWarTxt = LoadSaveManager.allScores.GetHighScoreDislayText(ScoreSheet.ChallengeType.ChallengeWarz);

                    float offsety = -20;
                    float xMargin = 50;
                    // The layout is built around the screen centre. Ballet and Cloud share a left
                    // column whose right edge is xMargin left of centre, and the wider of the two
                    // texts sets leftX so neither crosses that edge. Eye and War start xMargin
                    // right of centre. For example, on a 1280-wide screen with texts 300 and 250
                    // wide, leftX = min(290, 340) = 290.
                    float leftX = System.Math.Min(Game.GraphicsDevice.Viewport.Width / 2.0f - xMargin -
                                                FontDrawer.Get().GetPescaSize(scoreCloudTxt).X,
                                                Game.GraphicsDevice.Viewport.Width / 2.0f - xMargin -
                                                FontDrawer.Get().GetPescaSize(scoreBalletTxt).X);
                    // The upper row ends 20 above the centre and the lower row starts 20 below it,
                    // both shifted by offsety. With offsety -20 on a 720-high screen, Cloud and
                    // War start at y 360, and Ballet and Eye end at y 320.
                    this.scoreCloudPos = new Vector2(leftX, Game.GraphicsDevice.Viewport.Height / 2.0f + 20 + offsety);
                    this.scoreBalletPos = new Vector2(leftX, Game.GraphicsDevice.Viewport.Height / 2.0f - 20 -
                                                FontDrawer.Get().GetPescaSize(scoreBalletTxt).Y + offsety);

                    this.scoreEyePos = new Vector2(Game.GraphicsDevice.Viewport.Width / 2.0f + xMargin,
                                                Game.GraphicsDevice.Viewport.Height / 2.0f - 20 -
                                                FontDrawer.Get().GetPescaSize(scoreEyeTxt).Y + offsety);
                    this.scoreWarPos = new Vector2(Game.GraphicsDevice.Viewport.Width / 2.0f + xMargin,
                                                Game.GraphicsDevice.Viewport.Height / 2.0f + 20 + offsety);
                    state = scoreState.Running;
                }
                else
                {
                    state = scoreState.NoScoreLoaded;
                }
            }
            // This check comes after the Init block, so input is read in the same frame the state
            // leaves Init.
            if(state == scoreState.Running || state == scoreState.NoScoreLoaded)
            {
                if (SoundManager.IsDeployed)
                    SoundManager.Get().Update();
                Game.scatteringSettings.Update(elapsedTime);

                // Either face button on any player's pad leaves the screen, with the click sound
                // when audio is deployed.
                if (GameStateManager.Get().IsAnyPlayerPressed(Buttons.A) ||
                    GameStateManager.Get().IsAnyPlayerPressed(Buttons.B)) // Si a ou b
                {
                    if (SoundManager.IsDeployed)
                        SoundManager.Get().PlayClickMenu();
                    StateMainMenu.Get().GetFocus(); // Aller au menu
                }
            }
        }

        // DRAW
        public void Draw(GameTime gameTime)
        {
            Game.graphics.GraphicsDevice.Clear(Color.Black);

            LevelBase.BackgroundBatch.Begin();
            LevelBase.BackgroundBatch.Draw(texScoreBackground, texPosition, Color.White);
            LevelBase.BackgroundBatch.End();

            // Only the backgrounds are drawn while the state is still Init.
            if (state == scoreState.Running)
            {
                FontDrawer.Get().DrawPesca(scoreCloudTxt, scoreCloudPos, Color.White);
                FontDrawer.Get().DrawPesca(scoreWarTxt, scoreWarPos, Color.White);
                FontDrawer.Get().DrawPesca(scoreEyeTxt, scoreEyePos, Color.White);
                FontDrawer.Get().DrawPesca(scoreBalletTxt, scoreBalletPos, Color.White);
            }
            if (state == scoreState.NoScoreLoaded)
            {
                string error = "No storage device found to load scores";
                // The message is centred horizontally by subtracting half its measured width in
                // the big font.
                Vector2 Position = new Vector2(Game.GraphicsDevice.Viewport.Width / 2.0f - FontDrawer.Get().GetFontSize(error,
                                                FontDrawer.Get().fontBatchPescaBig).X / 2,
                                                Game.GraphicsDevice.Viewport.Height / 2.0f);

                FontDrawer.Get().DrawFont(error, Position, Color.White, FontDrawer.Get().fontBatchPescaBig);
            }
            Game.DrawBase(gameTime);

            // This is drawn after DrawBase, so the continue image sits above everything else.
            LevelBase.BackgroundBatch.Begin();
            LevelBase.BackgroundBatch.Draw(LevelBase.textureContinue, LevelBase.texContinuePos, Color.White);
            LevelBase.BackgroundBatch.End();
        }
        private enum scoreState
        {
            Init,
            Running,
            NoScoreLoaded
        }
    }

}
