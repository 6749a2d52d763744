using System;
using Microsoft.Xna.Framework;
using Peldaro.Environment;
using Peldaro.Gameplay;
using Peldaro.Gameplay.Rynth;
using Peldaro.Tools;
using Xunit;

namespace Peldaro.Tests
{
    /// <summary>The game objects a challenge run rests on: rynth cells and wall collisions.</summary>
    public class ObjectFindsTests
    {
        [Fact]
        public void CirclingACellKeepsAnAngleWhenTheShipMovesSlightly()
        {
            using (GameRun run = new GameRun())
            {
                run.Play(GameRun.ToChallengeMenu + ";" + GameRun.ToRunning);
                RynthExplosion rynth = RynthExplosion.allRynthExplosion.Find(r => !GameRun.Field<bool>(r, "IsInWorld"));
                Assert.True(RynthExplosion.CreateNewRynthExplosionAt(new Vector3(16, 16, 0)));
                Contestant contestant = run.Game.myWorld.GetMainContestant();
                Vector3 cell = rynth.myCell.GetCenter();

                // The ship comes within the cell's radius, then moves up by 1/2048: the two
                // directions differ by rounding only.
                contestant.mySpaceShip.SetPosition(new Vector3(cell.X + 1f, cell.Y + 1.5f, cell.Z));
                run.Play("wait 1");
                Assert.Same(rynth.myCell, contestant.cellCloseTo);
                contestant.mySpaceShip.SetPosition(new Vector3(cell.X + 1f, cell.Y + 1.5f + 1f / 2048, cell.Z));
                run.Play("wait 1");
                Assert.False(float.IsNaN(contestant.AngleDoneByShipForRynth));
            }
        }

        [Fact]
        public void CollisionNormalIsNeverNaN()
        {
            using (GameRun run = new GameRun())
            {
                run.Play("wait 1");
                PhysicObject2D wall = new PhysicObject2D(run.Game, Vector3.Zero, new Vector2(4, 4), null);
                PhysicObject2D box = new PhysicObject2D(run.Game, Vector3.Zero, Vector2.One, null);

                // Inside the wall on both axes, then on its top edge with overlap along X only.
                Vector3 inside = box.CollideInfos(wall, new Vector3(1, 1, 0), true).collisionNormal;
                Vector3 onEdge = box.CollideInfos(wall, new Vector3(3.5f, 4, 0), true).collisionNormal;
                Assert.False(float.IsNaN(inside.X) || float.IsNaN(inside.Y));
                Assert.False(float.IsNaN(onEdge.X) || float.IsNaN(onEdge.Y));
            }
        }
    }
}
