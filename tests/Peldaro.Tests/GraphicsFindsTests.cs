using Microsoft.Xna.Framework;
using Peldaro.Procedural_Graphics;
using Xunit;

namespace Peldaro.Tests
{
    /// <summary>The rules of the shadows and shockwaves that the challenges rest on.</summary>
    public class GraphicsFindsTests
    {
        [Fact]
        public void ShadowOverflowPassedToAChildLeavesTheNodeAndIsTakenFromThePoolOnce()
        {
            using (GameRun run = new GameRun())
            {
                run.Play("wait 1");
                CrawlingShadows patch = new CrawlingShadows(Vector2.Zero);
                ShadowNode node = new ShadowNode(Vector2.Zero, 0.09f, patch);
                ShadowNode child = new ShadowNode(new Vector2(0.8f, 0), 0, patch);
                node.AddChild(child);
                node.childCreationBaseProbability = 0;
                float pool = ShadowManager.Get().ShadowAvaiable;

                // 0.1 gives the node 0.025, past its soft limit of 0.1 by 0.015, which goes to the child.
                node.AddPower(0.1f, 1, Vector2.UnitX);
                Assert.Equal(0.1f, node.Power, 4);
                Assert.Equal(0.045f, child.Power, 4);
                Assert.Equal(0.055f, pool - ShadowManager.Get().ShadowAvaiable, 4);
            }
        }
    }
}
