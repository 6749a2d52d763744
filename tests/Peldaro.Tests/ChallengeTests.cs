/*
 * Drives an unpaid (or, in one theory, paid) game through scripted input with GameRun and checks
 * the challenge path from the trial intro to the end of a run. Each Play call runs a script of
 * button presses, stick values, keys and waits, and returns text that lists the textures drawn.
 * The tests match substrings of that text and read live state through run.Level, run.Game and
 * GameRun.Field. Each test owns its own GameRun and disposes it with using.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Peldaro.Gameplay;
using Peldaro.GameState;
using Peldaro.Levels;
using Peldaro.Tools;
using Xunit;

namespace Peldaro.Tests
{
    /// <summary>The path of an unpaid player: trial intro, challenge menu, a challenge and its ends.</summary>
    public class ChallengeTests
    {
        /// <summary>
        /// Texture sequence of the main menu with the single-player button highlighted, since
        /// ButtonHeld is drawn just before the selected button; it is matched as a substring of
        /// Play's output.
        /// </summary>
        const string Menu = "Images/MainMenu, Images/ButtonHeld, Images/ButtonSingle";
        /// <summary>
        /// Same for the challenge menu, where Shadowers, the first entry, is selected on arrival.
        /// </summary>
        const string ChallengeMenu = "Images/MainMenu, Images/ButtonHeld, Images/ButtonChallengeShadowers";

        [Fact]
        public void TrialIntroOpensTheMarketplaceOnXAndTheChallengeMenuOnA()
        {
            using (GameRun run = new GameRun())
            {
                run.Play("wait 700;A;wait 300");
                // X on the trial intro opens the marketplace guide, and the intro stays up, so A
                // still reaches the challenge menu afterwards.
                Assert.Contains("guide: marketplace for One", run.Play("X"));
                Assert.Contains(ChallengeMenu, run.Play("wait 10;A;wait 300"));
            }
        }

        [Fact]
        public void ChallengeMenuSkipsTheGreyedChallengesAndLeavesOnB()
        {
            using (GameRun run = new GameRun())
            {
                run.Play(GameRun.ToChallengeMenu);
                // Unpaid, the Eye entry is greyed, so one DPadDown goes from Shadowers straight to
                // Clouds.
                Assert.Contains("ButtonHeld, Images/ButtonChallengeClouds", run.Play("DPadDown;wait 60"));
                // The stick is pushed down and then released, so it counts as one step; it skips
                // the greyed War entry and lands on Return to Main Menu.
                Assert.Contains("ButtonHeld, Images/ButtonReturnMainMenu", run.Play("left 0 -1;wait 30;left 0 0;wait 30"));
                // Going up skips War again and lands back on Clouds.
                Assert.Contains("ButtonHeld, Images/ButtonChallengeClouds", run.Play("DPadUp;wait 60"));
                Assert.Contains(Menu, run.Play("B;wait 300"));
            }
        }

        [Fact]
        public void RunFliesTheShipAndScoresWithTime()
        {
            using (GameRun run = new GameRun())
            {
                // A on the menu shows the instructions, and two more A presses start the level.
                string screen = run.Play(GameRun.ToChallengeMenu + ";A;wait 400");
                Assert.Contains("Images/InstructionChallengeShadowe", screen);
                run.Play("A;wait 300;A;wait 100");
                Assert.Equal(LevelBase.LevelState.LevelRunning, run.Level.myState);
                Vector3 start = run.Game.myWorld.GetMainContestant().mySpaceShip.GetCenter();
                // Thrust on the left stick and aim on the right for 150 frames. The ship must
                // move, points must rise, and a "+N" popup must be drawn.
                screen = run.Play("left 1 0;right 0 1;wait 150");
                Assert.NotEqual(start, run.Game.myWorld.GetMainContestant().mySpaceShip.GetCenter());
                Assert.True(run.Level.nbPoints > 0);
                // The regex matches a quoted string made of a plus sign and digits.
                Assert.Matches("\"\\+[0-9]+\"", screen);

                SpaceShip ship = run.Game.myWorld.GetMainContestant().mySpaceShip;
                ShadowBonus bonus = run.Level.allBonus.Find(b => b.stateBonus == ShadowBonus.BonusState.InWorld);
                List<ShadowBonus> others = run.Level.allBonus.FindAll(b => b != bonus && b.stateBonus == ShadowBonus.BonusState.InWorld);
                int taken = run.Level.nbBonusTaken;
                // The ship is moved onto the bonus and given three frames to pick it up.
                ship.SetPosition(bonus.GetPosition());
                run.Play("left 0 0;wait 3");
                // Bonuses spawn at random: one that overlaps the bonus the ship is put on is taken too.
                Assert.NotEqual(ShadowBonus.BonusState.InWorld, bonus.stateBonus);
                // Worked case: if taken was 2 and one other bonus also left the world,
                // nbBonusTaken must be 2 + 1 + 1 = 4.
                Assert.Equal(taken + 1 + others.FindAll(b => b.stateBonus != ShadowBonus.BonusState.InWorld).Count, run.Level.nbBonusTaken);
            }
        }

        [Fact]
        public void PauseResumesOnAOrStartAndLeavesOnB()
        {
            using (GameRun run = new GameRun())
            {
                run.Play(GameRun.ToChallengeMenu + ";" + GameRun.ToRunning);
                // While paused, the Paused texture is the last thing drawn.
                Assert.EndsWith("Images/Paused\n", run.Play("Start;wait 20"));
                // A resumes, the level's scoresheet is drawn again, and the second pause shows
                // that Start resumes as well.
                Assert.Contains("Images/scoresheet", run.Play("A;wait 20"));
                run.Play("Start;wait 20");
                Assert.Contains("Images/scoresheet", run.Play("Start;wait 20"));
                run.Play("Start;wait 20");
                // B on the pause screen leaves for the main menu.
                Assert.Contains(Menu, run.Play("B;wait 300"));
            }
        }

        [Fact]
        public void DeathRecordsTheScoreThenShowsTheSheetThenRetries()
        {
            using (GameRun run = new GameRun())
            {
                run.Play(GameRun.ToChallengeMenu + ";" + GameRun.ToRunning);
                // 1500 idle frames are enough for the ship to die. Unpaid, the score is still
                // recorded in allScores, and the new-highscore screen comes first.
                string screen = run.Play("wait 1500");
                Assert.Contains("Images/NewHighscore", screen);
                Assert.True(LoadSaveManager.allScores.GetHighScore(ScoreSheet.ChallengeType.ChallengeShadower) > 0);
                // A goes from the highscore screen to the death sheet, and the next A retries,
                // showing the instructions again.
                Assert.Contains("Images/DeathBasic", run.Play("A;wait 30"));
                Assert.Contains("Images/InstructionChallengeShadowe", run.Play("A;wait 30"));
            }
        }

        [Fact]
        public void TrialLimitShowsOneScreenAPressThenLeavesOnB()
        {
            using (GameRun run = new GameRun())
            {
                run.Play(GameRun.ToChallengeMenu + ";" + GameRun.ToRunning);
                // Set just under 60 s, so the trial limit is reached inside the next 400 frames.
                run.Level.timeRunning = TimeSpan.FromSeconds(59.9);
                Assert.Contains("Images/TrialTimeIsUp", run.Play("wait 400"));
                Assert.Contains("guide: marketplace for One", run.Play("X;wait 5"));
                // After the limit, A shows the highscore screen without the death sheet in the
                // same output. The next A shows the death sheet, and B returns to the challenge
                // menu, not the main menu.
                string screen = run.Play("A;wait 5");
                Assert.Contains("Images/NewHighscore", screen);
                Assert.DoesNotContain("Images/DeathBasic", screen);
                Assert.Contains("Images/DeathBasic", run.Play("A;wait 5"));
                Assert.Contains(ChallengeMenu, run.Play("B;wait 300"));
            }
        }

        /// <summary>After a death the level starts again at phase 1 with its phase clock at zero.</summary>
        [Theory]
        [InlineData(0, "Images/InstructionChallengeShadowe")]
        [InlineData(1, "Images/InstructionChallengeEyes")]
        [InlineData(2, "Images/InstructionChallengeClouds")]
        public void RetryStartsThePhaseClockAgain(int downs, string instructions)
        {
            // Paid, no entry is greyed, so 0, 1 and 2 downs select Shadowers, Eye and Clouds.
            using (GameRun run = new GameRun(paid: true))
            {
                run.Play(GameRun.ToChallengeMenu);
                for (int i = 0; i < downs; ++i)
                    run.Play("DPadDown;wait 30");
                Assert.Contains(instructions, run.Play(GameRun.ToRunning));
                run.Play("wait 300");
                // After 300 frames of play the private phase clock has advanced. After 2000 more
                // the run has ended on the score sheet and the clock is back at zero.
                Assert.NotEqual(TimeSpan.Zero, GameRun.Field<TimeSpan>(run.Level, "timeCurrentPhase"));
                run.Play("wait 2000");
                Assert.Equal(LevelBase.LevelState.DisplayScoreAndWaitInput, run.Level.myState);
                Assert.Equal(TimeSpan.Zero, GameRun.Field<TimeSpan>(run.Level, "timeCurrentPhase"));
            }
        }

        [Fact]
        public void PatrolCloudsTakeTheirLifeFromTheirZonesDifficulty()
        {
            using (GameRun run = new GameRun())
            {
                // Unpaid, one DPadDown skips the greyed Eye entry and selects Clouds; 200 frames
                // of play let clouds spawn.
                run.Play(GameRun.ToChallengeMenu + ";DPadDown;wait 30;" + GameRun.ToRunning + ";wait 200");
                GlowingCloud cloud = GlowingCloud.allGlowingClouds.Find(c => c.IsInWorld);
                Assert.NotNull(cloud);
                // The Clouds challenge's patrol zones have difficulty 0.2.
                Assert.Equal(120f, cloud.MaxLife);
            }
        }
    }
}
