/*
 * Represents one joint of the shadow tree: a point whose power sets how wide the shadow is there,
 * plus the child nodes it branches into. RefreshP1P2 turns the power into two edge points for each
 * child, perpendicular to the branch. Those points form the triangles that are drawn and tested,
 * and they also grow the owning CrawlingShadows bounding box. Power comes from the ShadowManager
 * pool and returns to it. AddPower spreads incoming power through the subtree under two size caps
 * and may sprout children, while RemovePower refunds power and, once it drops below zero, removes
 * the node and marks it destroyMe. allP1 and allP2 are indexed like children and line up with it
 * only after RefreshP1P2 runs.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Tools;

namespace Peldaro.Procedural_Graphics
{
    public class ShadowNode : IDisposable
    {
        /// <summary>
        /// Recursion budget that AddPower uses when the caller passes int.MaxValue; with it, power
        /// spreads through at most eleven levels, from 10 down to 0.
        /// </summary>
        public const int defaultRecursiveComplexity = 10;
        public const float minDistanceToMerge = 0.7f;
        public const float maxBranchSizeBase = 0.5f;

        public Vector2 Position;
        /// <summary>
        /// Half-width of the shadow at this node; RefreshP1P2 places the edge points this far to
        /// each side.
        /// </summary>
        public float Power;
        public List<ShadowNode> children;
        /// <summary>
        /// Hard cap on Power. AddChild gives each child 0.93 of its parent's cap, for example 0.5,
        /// then 0.465, then about 0.432.
        /// </summary>
        public float maxBranchSizeAlways = maxBranchSizeBase;
        public float percentMaxBranchSizeToChild = 0.93f;

        /// <summary>
        /// Left and right edge points, one for each child in children order. With no children, each
        /// list holds just the node's own position.
        /// </summary>
        public List<Vector3> allP1;
        public List<Vector3> allP2;
        /// <summary>
        /// Soft cap on Power. It starts at maxBranchSizeBase / 5 = 0.1 and is multiplied by 1.5
        /// each time AddPower absorbs power beyond it.
        /// </summary>
        public float maxBranchSize;
        public float factorPowerTransmitToChild;
        private ShadowNode Parent;
        /// <summary>
        /// Set when the node dies; CrawlingShadows.Update later disposes of it and drops it from
        /// the flat list.
        /// </summary>
        public bool destroyMe = false;
        public float ZValue = 0.01f;
        public float childCreationBaseProbability = 0.45f;
        /// <summary>
        /// Full width of the cone of directions that CreateChild tries, 3π/4 radians, so a child
        /// deviates at most 3π/8 to either side.
        /// </summary>
        public float childCreationAngle = 2.356194490f;
        private CrawlingShadows myCrawlingShadows;
        /// <summary>
        /// Shared by all nodes for branching choices, child placement and picking which child
        /// receives overflow power.
        /// </summary>
        private static Random randomNumber = new Random();

        public ShadowNode(Vector2 in_position, float in_power, CrawlingShadows crawling)
        {
            Position = in_position;
            Power = in_power;
            // Creating a node takes its starting power out of the global pool right away.
            ShadowManager.Get().ShadowAvaiable -= in_power;
            children = new List<ShadowNode>();
            maxBranchSize = maxBranchSizeBase / 5;

            factorPowerTransmitToChild = 0.5f;
            Parent = null;

            allP1 = new List<Vector3>();
            // Both lists start with one point at the node's own position, which matches the leaf
            // layout that RefreshP1P2 produces.
            allP1.Add(new Vector3(in_position, ZValue));
            allP2 = new List<Vector3>();

            myCrawlingShadows = crawling;
            allP2.Add(new Vector3(in_position, ZValue));
        }

        ~ShadowNode()
        {
            Dispose(false);
        }

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the lists are cleared; children are not disposed from here, because
                // CrawlingShadows disposes of every node through its flat list.
                children.Clear();
                allP1.Clear();
                allP2.Clear();
            }
        }

        public void Render()
        {
            // Relies on allP1[i] and allP2[i] matching children[i], which holds after RefreshP1P2.
            for(int i=0; i<children.Count; i++)
            {
                ShadowNode child = children[i];
                if(child.destroyMe)
                {
                    continue;
                }

                // For a leaf child, child.allP2[0] is the child's own position, so a single
                // triangle tapers the branch to a point.
                if (child.children.Count == 0)
                {
                    ShadowManager.shadowBatchShader.AddVertex(allP1[i], Color.Black, Vector2.Zero);
                    ShadowManager.shadowBatchShader.AddVertex(child.allP2[0], Color.Black, Vector2.UnitX + 0.5f * Vector2.UnitY);
                    ShadowManager.shadowBatchShader.AddVertex(allP2[i], Color.Black, Vector2.UnitY);
                }
                else
                {
                    // For an inner child, two triangles form a quad from this node's edge points
                    // to the child's first pair of edge points.
                    ShadowManager.shadowBatchShader.AddVertex(allP1[i], Color.Black, Vector2.Zero);
                    ShadowManager.shadowBatchShader.AddVertex(child.allP2[0], Color.Black, Vector2.UnitX + 0.5f * Vector2.UnitY);
                    ShadowManager.shadowBatchShader.AddVertex(allP2[i], Color.Black, Vector2.UnitY);

                    ShadowManager.shadowBatchShader.AddVertex(allP1[i], Color.Black, Vector2.UnitX + 0.5f * Vector2.UnitY);
                    ShadowManager.shadowBatchShader.AddVertex(child.allP1[0], Color.Black, Vector2.Zero);
                    ShadowManager.shadowBatchShader.AddVertex(child.allP2[0], Color.Black, Vector2.UnitY);
                }
            }
        }

        public void DrawDebug()
        {
            ShadowManager.shadowBatch.Begin(PrimitiveType.LineList);
            for (int i = 0; i < children.Count; i++)
            {
                
                ShadowNode child = children[i];
                // Yellow lines join each edge point to the matching first edge point of the child.
                ShadowManager.shadowBatch.AddVertex(allP1[i], Color.Yellow);
                ShadowManager.shadowBatch.AddVertex(child.allP1[0], Color.Yellow);

                ShadowManager.shadowBatch.AddVertex(allP2[i], Color.Yellow);            
                ShadowManager.shadowBatch.AddVertex(child.allP2[0], Color.Yellow);
                
            }
            ShadowManager.shadowBatch.End();

            ShadowManager.shadowBatch.Begin(PrimitiveType.PointList);
            ShadowManager.shadowBatch.AddVertex(Position, Color.Red);
            ShadowManager.shadowBatch.End();


        }

        public void RefreshP1P2()
        {
            // The lists are rebuilt from scratch so they stay in step with children after any
            // addition or removal.
            allP1.Clear();
            allP2.Clear();

            if (children.Count == 0)
            {
                // Leaf layout: both lists hold the node position, which is also the tip a parent's
                // triangle uses.
                allP1.Add(new Vector3(Position, ZValue));
                allP2.Add(new Vector3(Position, ZValue));

                UpdateGraphPhysics(Position);
                return;
            }


            Vector2 forward;
            Vector2 forward1;
            Vector2 forward2;
            foreach (ShadowNode child in children)
            {
                // For example, a node at (0,0) with a child at (2,0) and Power 0.3 gives forward
                // (1,0), forward1 (0,1) and forward2 (0,-1), so P1 is (0,0.3) and P2 is (0,-0.3).
                forward = child.Position - Position;
                forward.Normalize();
                forward1 = new Vector2(-forward.Y, forward.X);
                forward2 = new Vector2(forward.Y, -forward.X);
                forward1.Normalize();
                forward2.Normalize();

                allP1.Add(new Vector3(Position + forward1 * Power, ZValue));
                // Each edge point enlarges the shared bounding box if it lies outside it.
                UpdateGraphPhysics(Position + forward1 * Power);
                allP2.Add(new Vector3(Position + forward2 * Power, ZValue));
                UpdateGraphPhysics(Position + forward2 * Power);
            }
        }

        /// <summary>
        /// Grows the owner's box to include newPoint and never shrinks it. For example, a box at
        /// (0,0) with size (1,1) and the point (2,-0.5) becomes position (0,-0.5) with size
        /// (2,1.5).
        /// </summary>
        private void UpdateGraphPhysics(Vector2 newPoint)
        {
            Vector3 position = myCrawlingShadows.myBoundingBox.GetPosition();
            Vector2 oldSize = myCrawlingShadows.myBoundingBox.GetSize();

            float minX = position.X;
            float maxX = position.X + oldSize.X;
            float minY = position.Y;
            float maxY = position.Y + oldSize.Y;

            if (newPoint.X < minX)
                minX = newPoint.X;
            if (newPoint.X > maxX)
                maxX = newPoint.X;
            if (newPoint.Y < minY)
                minY = newPoint.Y;
            if (newPoint.Y > maxY)
                maxY = newPoint.Y;

            Vector3 newPosition = new Vector3(minX, minY, position.Z);
            Vector2 newSize = new Vector2(maxX - minX, maxY - minY);

            myCrawlingShadows.myBoundingBox.SetPosition(newPosition);
            myCrawlingShadows.myBoundingBox.SetSize(newSize);
        }


        public bool IsInMergeDistance(Vector2 positionToCheck)
        {
            // The comparison is strict, so a point exactly minDistanceToMerge away does not merge.
            if ((Position - positionToCheck).Length() < minDistanceToMerge)
                return true;
            else
                return false;
        }

        public bool IsCircleIntersecting(Vector2 circleCenter, float circleRadius)
        {
            // Only the node centre is tested, including the circle's edge; the shadow's width is
            // ignored.
            if ((circleCenter - Position).Length() <= circleRadius)
                return true;
            else
                return false;
        }

        public void AddPower(float in_power, int recursiveControl, Vector2 direction)
        {
            // int.MaxValue means "use the default depth". Each recursive call passes one less, and
            // a negative value stops the spread with nothing charged to the pool.
            if (recursiveControl == int.MaxValue)
            {
                recursiveControl = defaultRecursiveComplexity;
            }

            if (recursiveControl < 0)
            {
                return;
            }

            // The node keeps half of the power divided by one more than its child count and passes
            // the rest to its children. For example, in_power 0.3 with two children keeps 0.05
            // here and gives 0.125 to each child.
            float percentForMe = 0.5f / (1 + children.Count);

            float powerForMe = percentForMe * in_power;
            float powerForOthers = in_power - powerForMe;

            // Below the soft cap, the share is simply absorbed and charged to the pool.
            if (Power + powerForMe <= maxBranchSize)
            {
                Power += powerForMe;
                ShadowManager.Get().ShadowAvaiable -= powerForMe;
            }
            else
            {
                // The amount by which this share would exceed the soft cap, computed before the
                // cap grows.
                float powerForChild = Power + powerForMe - maxBranchSize;
                // Still under the hard cap: the share is absorbed anyway and the soft cap grows by
                // half.
                if (Power + powerForMe <= maxBranchSizeAlways)
                {
                    Power += powerForMe;
                    ShadowManager.Get().ShadowAvaiable -= powerForMe;

                    maxBranchSize *= 1.5f;

                    if (children.Count == 0)
                    {
                        // A childless node always tries to sprout. The new child starts with zero
                        // power, and CreateChild may still place no child at all.
                        CreateChild(0, direction);
                        RefreshP1P2();
                    }
                    else
                    {
                        // With n children, the chance of a new child is 0.45 / (n + 1), for
                        // example 0.15 with two children.
                        float createChildProba = childCreationBaseProbability / (1 + children.Count);
                        if (randomNumber.NextDouble() < createChildProba)
                        {
                            CreateChild(0, direction);
                            RefreshP1P2();
                        }
                        else
                        {
                            if (children.Count > 0)
                            {
                                // Otherwise the overflow goes back to the pool and is pushed into
                                // one random child. This leaves this node's Power at the soft cap
                                // it had before the cap grew.
                                Power -= powerForChild;
                                ShadowManager.Get().ShadowAvaiable += powerForChild;
                                int r = randomNumber.Next(0, children.Count);
                                children[r].AddPower(powerForChild, recursiveControl - 1, direction);
                            }
                        }
                    }
                }
                else if (children.Count > 0)
                {
                    // Over the hard cap, this node's Power stays as it is, and only the part above
                    // the soft cap moves on to one random child.
                    int r = randomNumber.Next(0, children.Count);
                    children[r].AddPower(powerForChild, recursiveControl - 1, direction);

                }
            }

            if (children.Count > 0)
            {
                // The remaining share is split evenly over all current children, including any
                // child created just above. With no children it is passed nowhere and the pool is
                // not charged for it.
                float powerForEachChild = powerForOthers / children.Count;
                foreach (ShadowNode child in children)
                {
                    child.AddPower(powerForEachChild, recursiveControl - 1, direction);
                }
            }

            // Edge points are rebuilt because both Power and children may have changed.
            RefreshP1P2();
        }

        public void RemovePower(float in_power)
        {
            // The refund is capped at what the node holds. For example, Power 0.3 with 0.5 removed
            // refunds 0.3 and leaves Power at -0.2, which kills the node.
            if (Power - in_power > 0)
            {
                ShadowManager.Get().ShadowAvaiable += in_power;
            }
            else
            {
                ShadowManager.Get().ShadowAvaiable += Power;
            }

            Power -= in_power;
            RefreshP1P2();
            // Only a strictly negative Power kills the node; exactly zero keeps it alive.
            if (Power < 0)
            {
                foreach (ShadowNode child in children)
                {
                    // Children are cut loose and their hard caps are reset. Leaf children die and
                    // their power is refunded, while inner children each take an equal slice of
                    // the removed amount, which may or may not kill them in turn.
                    child.Parent = null;
                    
                    child.maxBranchSizeAlways = maxBranchSizeBase;
                
                    if(child.children.Count == 0)
                    {
                        ShadowManager.Get().ShadowAvaiable += child.Power;
                        child.destroyMe = true;
                    }
                    else
                    {
                        child.RemovePower(in_power/children.Count);
                    }
                }
                if (Parent != null)
                {
                    // The parent drops this node, resets its own hard cap to the base value and
                    // rebuilds its edge points.
                    Parent.maxBranchSizeAlways = maxBranchSizeBase;
                    Parent.children.Remove(this);
                    Parent.RefreshP1P2();
                }

                // The node stays in CrawlingShadows.allNodes until Update removes it.
                destroyMe = true;
            }
        }

        public void AddChild(ShadowNode newChild)
        {
            // The caller must run RefreshP1P2 afterwards, because allP1 and allP2 do not yet have
            // an entry for the new child.
            newChild.maxBranchSizeAlways = maxBranchSizeAlways * percentMaxBranchSizeToChild;
            newChild.Parent = this;
            children.Add(newChild);
            myCrawlingShadows.allNodes.Add(newChild);
        }

        private void CreateChild(float power, Vector2 direction)
        {
            if (Parent == null && direction == Vector2.Zero)
            {
                // A root given no direction gets a child at a random offset of up to one unit on
                // each axis, with no overlap check.
                float x = (float)randomNumber.NextDouble() * 2 - 1;
                float y = (float)randomNumber.NextDouble() * 2 - 1;
                ShadowNode sn = new ShadowNode(Position + new Vector2(x, y), power, myCrawlingShadows);
                AddChild(sn);
            }
            else
            {
                Vector2 parentToMe;
                if (direction != Vector2.Zero)
                {
                    parentToMe = direction;
                }
                else
                {
                    // Without an explicit direction, the branch continues away from the parent.
                    parentToMe = Position - Parent.Position;
                }
                parentToMe.Normalize();

                Vector2 childDirection = Vector2.Zero;
                Vector2 position = Vector2.Zero;

                double randomAngle;

                int tryNumber = 5;
                bool success = false;
                for (int i = 0; i < tryNumber; i++)
                {
                    // The angle is uniform within plus or minus half of childCreationAngle, and
                    // the next two lines rotate the unit direction by it using the standard 2D
                    // rotation.
                    randomAngle = (childCreationAngle * (randomNumber.NextDouble() - 0.5f));

                    childDirection.X = (float)Math.Cos(randomAngle) * parentToMe.X - (float)Math.Sin(randomAngle) * parentToMe.Y;
                    childDirection.Y = (float)Math.Sin(randomAngle) * parentToMe.X + (float)Math.Cos(randomAngle) * parentToMe.Y;

                    // Candidates sit 0.8 units from this node, and the first one not inside an
                    // existing shadow triangle wins. After five misses, no child is made.
                    position = Position + childDirection * 0.8f;

                    if (!myCrawlingShadows.IsInsideNode(position))
                    {
                        success = true;
                        break;
                    }

                }

                if (success)
                {
                    ShadowNode sn = new ShadowNode(position, power, myCrawlingShadows);
                    AddChild(sn);
                }
            }
        }

        /// <summary>
        /// This tests only the axis-aligned bounds of each child triangle against the box, not the
        /// exact triangle. Passing zero for powerToRemove turns it into a pure overlap test.
        /// </summary>
        public bool Collide(PhysicObject2D otherObj, float powerToRemove)
        {
            float minX;
            float maxX;
            float minY;
            float maxY;

            float bbMinX = otherObj.GetPosition().X;
            float bbMaxX = otherObj.GetPosition().X + otherObj.GetSize().X;
            float bbMinY = otherObj.GetPosition().Y;
            float bbMaxY = otherObj.GetPosition().Y + otherObj.GetSize().Y;

            Vector2 p1;
            Vector2 p2;
            Vector2 center;
            for (int i = 0; i < children.Count; i++)
            {
                p1 = Vector2.Zero;
                p1.X = allP1[i].X;
                p1.Y = allP1[i].Y;

                p2 = Vector2.Zero;
                p2.X = allP2[i].X;
                p2.Y = allP2[i].Y;

                center = children[i].Position;

                minX = Math.Min(p1.X, Math.Min(p2.X, center.X));
                maxX = Math.Max(p1.X, Math.Max(p2.X, center.X));
                minY = Math.Min(p1.Y, Math.Min(p2.Y, center.Y));
                maxY = Math.Max(p1.Y, Math.Max(p2.Y, center.Y));

                // Boxes that merely touch count as overlapping. The first hit returns, so power is
                // removed at most once per call, and a node without children never collides.
                if (maxX >= bbMinX && minX <= bbMaxX && maxY >= bbMinY && minY <= bbMaxY)
                {
                    if (powerToRemove > 0)
                    {
                        RemovePower(powerToRemove);
                    }
                    return true;
                }
            }

            return false;
        }

        public bool Collide(Vector2 posToCheck)
        {
            Vector2 p1 = Vector2.Zero;
            Vector2 p2 = Vector2.Zero;
            Vector2 center = Vector2.Zero;

            // Nodes without children have no triangles to hit, even though their lists still hold
            // one point.
            for (int i = 0; i < children.Count; i++)
            {
                p1.X = allP1[i].X;
                p1.Y = allP1[i].Y;

                p2.X = allP2[i].X;
                p2.Y = allP2[i].Y;

                center = children[i].Position;

                if (MathTool.Get().IsInsideTriangle(posToCheck, p1, p2, center))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Counts all descendants recursively; for example, two children that each have one child
        /// give 4.
        /// </summary>
        private int NbChildTotal()
        {
            int nbChild = children.Count; ;
            foreach (ShadowNode child in children)
            {
                nbChild += child.NbChildTotal();
            }
            return nbChild;
        }

    }
}
