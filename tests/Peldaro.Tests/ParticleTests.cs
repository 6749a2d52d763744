/*
 * Checks the white trail of the main contestant's ship. It must gain particles while the ship
 * thrusts, hold at most 550, and drop each particle after its lifetime. The live count is read
 * from the system's private particles list.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Peldaro.Particles;
using Xunit;

namespace Peldaro.Tests
{
    public class ParticleTests
    {
        static int Live(ParticleSystem system)
        {
            return GameRun.Field<IList>(system, "particles").Count;
        }

        [Fact]
        public void TrailAddsWhileFlyingCapsAtMaxParticlesAndRetiresAfterDuration()
        {
            using (GameRun run = new GameRun())
            {
                run.Play(GameRun.ToChallengeMenu + ";" + GameRun.ToRunning);
                ParticleSystem trail = run.Game.myWorld.GetMainContestant().particleTrailWhite;
                run.Play("left 1 0;wait 10");
                // 10 frames of thrust give between 2 and 22 live particles.
                Assert.InRange(Live(trail), 2, 22);

                for (int i = 0; i < 600; ++i)
                    trail.AddParticle(Vector3.Zero, Vector3.Zero);
                // 600 particles added directly leave 550, the cap.
                Assert.Equal(550, Live(trail));

                // 2.2 s is 137.5 frames of 16 ms.
                run.Play("left 0 0;wait 130");
                // After 130 frames (2.08 s) some particles remain; 10 more frames (2.24 s) clear
                // them all.
                Assert.NotEqual(0, Live(trail));
                run.Play("wait 10");
                Assert.Equal(0, Live(trail));
            }
        }
    }
}
