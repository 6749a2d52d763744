/*
 * Checks the main menu and the screens it leads to: the fade-in and wrapping selection, the score
 * tables, the credits, quitting paid and unpaid, high scores saved to and read from disk,
 * ScoreSheet ranking, and the light-scattering keys. Scripts and expected texture pairs are built
 * by two small helpers and run through GameRun.Play. Main-menu order, as the tests prove it, is
 * Single, Scores, Credits, Quit, and the selection wraps at both ends.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.GameState;
using Peldaro.GUI;
using Peldaro.Levels;
using Peldaro.Tools;
using Xunit;

namespace Peldaro.Tests
{
    /// <summary>The main menu and what hangs off it: scores, credits, quit, and the kept high scores.</summary>
    public class MenuTests
    {
        /// <summary>From the start to the main menu: the challenge menu's B unpaid, straight from the title paid.</summary>
        static string ToMainMenu(bool paid)
        {
            // Unpaid, the title leads to the trial intro and then the challenge menu, so B is
            // needed from there. Paid, A on the title goes straight to the main menu.
            return paid ? "wait 700;A;wait 300" : GameRun.ToChallengeMenu + ";B;wait 300";
        }

        static string Held(string button)
        {
            // The highlight texture is drawn just before the selected button, so this pair pins
            // down which button is selected.
            return "Images/ButtonHeld, Images/" + button;
        }

        [Fact]
        public void MainMenuFadesInThenMovesAndWraps()
        {
            using (GameRun run = new GameRun())
            {
                run.Play(GameRun.ToChallengeMenu + ";B;wait 10");
                Button single = GameRun.Field<List<Button>>(StateMainMenu.Get(), "allButtons")[0];
                // Only 10 frames after B, the first button's alpha is strictly between 0 and 255,
                // so the menu is still fading in.
                Assert.InRange(GameRun.Field<Color>(single, "texColor").A, 1, 254);
                run.Play("wait 300");
                Assert.Contains(Held("ButtonScores"), run.Play("DPadDown;wait 30"));
                // From Scores, two downs reach Quit. The stick step down then wraps to Single, and
                // DPadUp wraps back to Quit.
                run.Play("DPadDown;wait 30;DPadDown;wait 30");
                Assert.Contains(Held("ButtonSingle"), run.Play("left 0 -1;wait 30;left 0 0;wait 30"));
                Assert.Contains(Held("ButtonQuit"), run.Play("DPadUp;wait 30"));
            }
        }

        [Fact]
        public void ScoresShowTheFourTablesAndGoBackOnAOrB()
        {
            using (GameRun run = new GameRun())
            {
                run.Play(ToMainMenu(false) + ";DPadDown;wait 30");
                string screen = run.Play("A;wait 300");
                // Each of the four challenge tables has its own quoted "Score for" heading.
                foreach (string challenge in new[] { "Dark Tempest", "The War", "Gears of Shadow", "The Ballet" })
                    Assert.Contains("\"Score for " + challenge, screen);
                // A leaves the scores screen and keeps Scores selected; the next A reopens the
                // screen, and B leaves it the same way.
                Assert.Contains(Held("ButtonScores"), run.Play("A;wait 300"));
                run.Play("A;wait 300");
                Assert.Contains(Held("ButtonScores"), run.Play("B;wait 300"));
            }
        }

        [Fact]
        public void CreditsShowTwoPagesThenTheMainMenu()
        {
            using (GameRun run = new GameRun())
            {
                // Two ups from Single wrap through Quit to Credits.
                run.Play(ToMainMenu(false) + ";DPadUp;wait 30;DPadUp;wait 30");
                Assert.Contains("Images/Credits,", run.Play("A;wait 300"));
                // Each A turns a page, and the third A returns to the menu with Credits still
                // selected.
                Assert.Contains("Images/Credits2,", run.Play("A;wait 300"));
                Assert.Contains(Held("ButtonCredits"), run.Play("A;wait 300"));
            }
        }

        [Fact]
        public void QuitUnpaidOffersTheMarketplaceThenEndsOnB()
        {
            using (GameRun run = new GameRun())
            {
                run.Play(ToMainMenu(false) + ";DPadUp;wait 30");
                Assert.Contains("Images/TrialQuit,", run.Play("A;wait 300"));
                // X opens the marketplace and does not end the game; only B on the trial-quit
                // screen does.
                Assert.Contains("guide: marketplace for One", run.Play("X;wait 30"));
                Assert.False(run.Ended);
                run.Play("B;wait 5");
                Assert.True(run.Ended);
            }
        }

        [Fact]
        public void QuitPaidEndsAtOnce()
        {
            using (GameRun run = new GameRun(paid: true))
            {
                // One up from Single selects Quit, and when paid, A ends the run within 5 frames.
                run.Play(ToMainMenu(true) + ";DPadUp;wait 30;A;wait 5");
                Assert.True(run.Ended);
            }
        }

        /// <summary>
        /// Paid, the Eye and War entries at positions 1 and 3 are selectable and open their own
        /// instructions.
        /// </summary>
        [Theory]
        [InlineData(1, "ButtonChallengeEye", "Images/InstructionChallengeEyes")]
        [InlineData(3, "ButtonChallengeWarz", "Images/InstructionChallengeWarz")]
        public void FullVersionOpensTheEyeAndWarChallenges(int downs, string button, string instructions)
        {
            using (GameRun run = new GameRun(paid: true))
            {
                run.Play(GameRun.ToChallengeMenu);
                string screen = "";
                for (int i = 0; i < downs; ++i)
                    screen = run.Play("DPadDown;wait 30");
                Assert.Contains(Held(button), screen);
                Assert.Contains(instructions, run.Play("A;wait 400"));
            }
        }

        [Fact]
        public void HighScoresAreWrittenOnlyWhenPaidAndReadBackAtTheNextStart()
        {
            // Three runs share this file: an unpaid run must not write it, a paid run must write
            // it, and a paid run that keeps saves must read it back.
            string file = Path.Combine(GameRun.SaveFolder, "Scores", "highscores.xml");
            using (GameRun run = new GameRun())
            {
                run.Play(GameRun.ToChallengeMenu + ";" + GameRun.ToRunning + ";wait 1500");
                Assert.Equal(LevelBase.LevelState.DisplayScoreAndWaitInput, run.Level.myState);
                Assert.False(File.Exists(file));
            }
            float best;
            using (GameRun run = new GameRun(paid: true))
            {
                run.Play(GameRun.ToChallengeMenu + ";" + GameRun.ToRunning + ";wait 1500");
                best = LoadSaveManager.allScores.GetHighScore(ScoreSheet.ChallengeType.ChallengeShadower);
                Assert.True(File.Exists(file));
            }
            using (GameRun run = new GameRun(paid: true, keepSaves: true))
            {
                run.Play(ToMainMenu(true) + ";DPadDown;wait 30");
                // The table shows the kept best with no decimals, so a best of 1234.6 appears as
                // ": 1235".
                Assert.Contains(": " + best.ToString("f0"), run.Play("A;wait 300"));
                run.Play("B;wait 300;DPadUp;wait 30");
                // B returns with Scores selected, and DPadUp moves to Single. Three A presses then
                // go through to a screen that shows the kept best in quotes.
                Assert.Contains("\"Best: " + best.ToString("f0") + "\"", run.Play("A;wait 300;A;wait 300;A;wait 100"));
            }
        }

        [Fact]
        public void ScoreBelowTheLastOfAShortTableIsInTheTopFive()
        {
            ScoreSheet sheet = new ScoreSheet();
            // A first score in an empty table is the top score.
            sheet.AddScore(ScoreSheet.ChallengeType.ChallengeCloud, 100, System.TimeSpan.Zero, 1, "a");
            Assert.Equal(ScoreSheet.LatestScoreType.TopScore, sheet.latestScoreType);
            // 50 is below 100, but the table holds fewer than five scores, so it still ranks in
            // the top five.
            sheet.AddScore(ScoreSheet.ChallengeType.ChallengeCloud, 50, System.TimeSpan.Zero, 1, "b");
            Assert.Equal(ScoreSheet.LatestScoreType.InTop5, sheet.latestScoreType);
            // Three 60s fill the table to five: 100, 60, 60, 60, 50.
            for (int i = 0; i < 3; ++i)
                sheet.AddScore(ScoreSheet.ChallengeType.ChallengeCloud, 60, System.TimeSpan.Zero, 1, "c");
            // 10 is below the last of a full table, so it sets no record.
            sheet.AddScore(ScoreSheet.ChallengeType.ChallengeCloud, 10, System.TimeSpan.Zero, 1, "d");
            Assert.Equal(ScoreSheet.LatestScoreType.NoRecord, sheet.latestScoreType);
        }

        [Fact]
        public void ScreensWaitForTheLightToSettleAndTheNumpadMovesIt()
        {
            using (GameRun run = new GameRun())
            {
                run.Play(ToMainMenu(false) + ";DPadUp;wait 30;DPadUp;wait 30");
                // An A pressed 2 frames after the first credits page opens is ignored while the
                // light settles. After 300 frames, A turns the page.
                Assert.DoesNotContain("Images/Credits2", run.Play("A;wait 2;A;wait 30"));
                Assert.Contains("Images/Credits2", run.Play("wait 300;A;wait 30"));

                run.Play("wait 300");
                global::Peldaro.PostProcess.ScatteringSettings light = run.Game.scatteringSettings;
                float exposure = light.EXPOSURE, weight = light.WEIGHT, decay = light.DECAY, length = light.SAMPLE_LENGTH;
                // The asserts below allow four decimal places, because a float sum such as
                // exposure + 0.01f need not match the stored value exactly.
                run.Play("key NumPad7;key NumPad7;key NumPad5;key NumPad1;key NumPad6;wait 1");
                Assert.Equal(exposure + 0.01f, light.EXPOSURE, 4);
                Assert.Equal(weight - 0.005f, light.WEIGHT, 4);
                Assert.Equal(decay + 0.005f, light.DECAY, 4);
                Assert.Equal(length - 0.005f, light.SAMPLE_LENGTH, 4);
                // The changed exposure must also reach the effect parameter, not only the settings
                // object.
                Assert.Equal(light.EXPOSURE, run.Game.lightScattering.lightScatteringEffect.Parameters["EXPOSURE"].Value);
            }
        }
    }
}
