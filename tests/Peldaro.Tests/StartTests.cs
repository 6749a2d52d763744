/*
 * Checks that the presents screen, the title and the trial intro are drawn in that order, and that
 * the quit command ends the run.
 */
using Xunit;

namespace Peldaro.Tests
{
    public class StartTests
    {
        [Fact]
        public void TitleLeadsToTheTrialIntroOnA()
        {
            using (GameRun run = new GameRun())
            {
                string screen = run.Play("wait 700;A;wait 300");
                int presents = screen.IndexOf("Images/IxbeNiaPresents");
                int title = screen.IndexOf("Images/Title, Images/ContinueAlone");
                int intro = screen.IndexOf("Images/TrialPresentation");
                // The screen text is passed as the message, so a failure shows the full output.
                Assert.True(presents >= 0 && presents < title && title < intro, screen);
                run.Play("quit");
                Assert.True(run.Ended);
            }
        }
    }
}
