/*
 * Manages a spreading shadow built from ShadowNode objects. It keeps every node of the tree in one
 * flat list and keeps a growing bounding box around them. It routes power additions, damage,
 * collision queries, drawing and cleanup to the nodes. New power either merges into a nearby node
 * or becomes a new child of the nearest node, and the nodes widen the shared box as they reshape.
 * Damage lowers node power and can mark nodes destroyMe, and Update must run afterwards to dispose
 * of those nodes and drop them from the list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Peldaro.Tools;

namespace Peldaro.Procedural_Graphics
{
    public class CrawlingShadows : IDisposable
    {
        /// <summary>
        /// Margin, in world units, that IsInRangeToAdd adds around the bounding box on every side.
        /// </summary>
        public const float minDistanceMergeNewNode = 1;

        /// <summary>
        /// Covers everything the nodes have placed. It starts as a 0.1 by 0.1 square at the spawn
        /// position, and ShadowNode.UpdateGraphPhysics only ever enlarges it, so it works as a
        /// cheap first rejection test.
        /// </summary>
        public PhysicObject2D myBoundingBox;
        /// <summary>
        /// Holds every node, roots and descendants alike, because ShadowNode.AddChild appends each
        /// new child here as well as to its parent's children.
        /// </summary>
        public List<ShadowNode> allNodes;

        public CrawlingShadows(Vector2 position)
        {
            allNodes = new List<ShadowNode>();

            myBoundingBox = new PhysicObject2D(ShadowManager.myGame, new Vector3(position, 0.1f), Vector2.Zero, null);
            myBoundingBox.doDebug = true;
            // Gives the box a small nonzero extent at the spawn point, at z 0.1, before any node
            // has widened it.
            myBoundingBox.SetSize(new Vector2(0.1f, 0.1f));
        }

        /// <summary>
        /// The finalizer passes false, so nodes and the box are released only through the explicit
        /// Dispose path.
        /// </summary>
        ~CrawlingShadows()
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
                // Every node in the flat list is disposed directly, so nested children are reached
                // without recursion.
                foreach (ShadowNode node in allNodes)
                {
                    node.Dispose();
                }
                myBoundingBox.Dispose();

                allNodes.Clear();
            }
        }

        /// <summary>
        /// Returns true at the first node whose child triangles' bounds overlap the object. If
        /// Power is positive only that node loses power, and later nodes are not checked.
        /// </summary>
        public bool Collide(PhysicObject2D otherObj, float Power)
        {
            foreach (ShadowNode node in allNodes)
            {
                if (node.Collide(otherObj, Power))
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsInsideNode(Vector2 posToCheck)
        {
            Vector3 myPos = myBoundingBox.GetPosition();
            Vector2 mySize = myBoundingBox.GetSize();

            // Points outside the bounding box, with edges inclusive, are rejected before the
            // per-triangle tests.
            if (myPos.X <= posToCheck.X && posToCheck.X <= myPos.X + mySize.X && myPos.Y <= posToCheck.Y && posToCheck.Y <= myPos.Y + mySize.Y)
            {
                foreach (ShadowNode node in allNodes)
                {
                    // This is an exact point-in-triangle test over each node's child triangles, so
                    // nodes without children never match.
                    if (node.Collide(posToCheck))
                    {
                        return true;
                    }
                }
                return false;
            }
            else
                return false;
        }

        public bool IsInsideNode(Vector2 posToCheck, float radius)
        {
            Vector3 myPos = myBoundingBox.GetPosition();
            Vector2 mySize = myBoundingBox.GetSize();

            // The box is widened by radius on every side. For example, a box from x 0 to 2 with
            // radius 0.5 accepts centres with x from -0.5 to 2.5.
            if (myPos.X <= posToCheck.X + radius && posToCheck.X - radius <= myPos.X + mySize.X && myPos.Y <= posToCheck.Y + radius && posToCheck.Y - radius <= myPos.Y + mySize.Y)
            {
                foreach (ShadowNode node in allNodes)
                {
                    // Unlike the single-point overload, this tests only node centres against the
                    // circle, not the triangles.
                    if (node.IsCircleIntersecting(posToCheck, radius))
                    {
                        return true;
                    }
                }
                return false;
            }
            else
                return false;
        }

        public void Draw()
        {
            foreach (ShadowNode node in allNodes)
            {
                // Only adds triangle vertices to the shadow shader batch; nothing here begins or
                // ends that batch.
                node.Render();
            }
        }

        public void DrawDebug()
        {
            myBoundingBox.Draw();

            foreach (ShadowNode node in allNodes)
            {
                node.DrawDebug();
            }
        }

        public void Update(GameTime elapsedTime)
        {
            // RemoveAt shifts the next node into slot i, so i steps back to check that node too.
            for (int i = 0; i < allNodes.Count; i++)
            {
                if (allNodes[i].destroyMe)
                {
                    // Disposing only clears the node's own lists; this loop never touches any
                    // parent's children list.
                    allNodes[i].Dispose();
                    allNodes.RemoveAt(i);
                    i--;
                }
            }
        }

        public void AddNode(Vector2 position, float power, Vector2 direction, int complexity)
        {
            foreach (ShadowNode node in allNodes)
            {
                // Any node closer than ShadowNode.minDistanceToMerge takes the power instead.
                // Complexity is passed on as the recursion budget, and int.MaxValue stands for the
                // default depth.
                if (node.IsInMergeDistance(position))
                {
                    node.AddPower(power, complexity, direction);
                    return;
                }
            }

            // The constructor takes the power out of ShadowManager's pool at once, before the node
            // is attached anywhere.
            ShadowNode newNode = new ShadowNode(position, power, this);

            float nearestDist = float.PositiveInfinity;
            Vector2 dir;
            float curDist;
            ShadowNode nearestNode = null;
            // A linear scan for the closest node by straight-line distance; with an empty list
            // nearestNode stays null.
            foreach (ShadowNode node in allNodes)
            {
                dir = position - node.Position;
                curDist = dir.Length();
                if (curDist < nearestDist)
                {
                    nearestDist = curDist;
                    nearestNode = node;

                    if (curDist < 0.2f)
                    {
                        nearestNode.AddChild(newNode); 
                        newNode.maxBranchSizeAlways = ShadowNode.maxBranchSizeBase;
                        nearestNode.RefreshP1P2();
                        return;
                    }
                }
            }

            if (nearestNode != null)
            {
                // The newcomer becomes a child of the nearest node. AddChild also puts it in
                // allNodes and scales its hard cap, and the next line sets that cap back to the
                // base value.
                nearestNode.AddChild(newNode);
                newNode.maxBranchSizeAlways = ShadowNode.maxBranchSizeBase;
                // The parent must rebuild its edge points so that allP1 and allP2 line up again
                // with the enlarged children list.
                nearestNode.RefreshP1P2();
            }
            else
            {
                // Reached only when allNodes is empty, so the first node becomes the root and
                // every later new node is attached as a child.
                allNodes.Add(newNode);
            }
        }

        public bool IsInRangeToAdd(Vector2 position)
        {
            float minX = myBoundingBox.GetPosition().X;
            float maxX = myBoundingBox.GetPosition().X + myBoundingBox.GetSize().X;
            float minY = myBoundingBox.GetPosition().Y;
            float maxY = myBoundingBox.GetPosition().Y + myBoundingBox.GetSize().Y;

            // Accepts positions within the bounding box grown by minDistanceMergeNewNode on each
            // side, with edges inclusive. For example, a box at (0,0) with size (2,3) accepts x
            // from -1 to 3 and y from -1 to 4.
            if (position.X > maxX + minDistanceMergeNewNode)
            {
                return false;
            }
            if (position.X < minX - minDistanceMergeNewNode)
            {
                return false;
            }
            if (position.Y > maxY + minDistanceMergeNewNode)
            {
                return false;
            }
            if (position.Y < minY - minDistanceMergeNewNode)
            {
                return false;
            }

            return true;
        }

        public bool IsInRangeToCollide(PhysicObject2D otherObj)
        {
            // A coarse test against the whole bounding box, which can report true where no
            // triangle lies.
            if (otherObj.CollidePhysic(myBoundingBox))
            {
                return true;
            }

            return false;
        }

        public void ApplyConeDamage(Vector2 coneCenter, Vector2 coneLeft, Vector2 coneRight, float intensity, float coneDist)
        {
            // For each child triangle of each node, the first point found inside the cone sets the
            // distance factor, checking the two edge points and then the child centre.
            bool eat = false;
            for (int j = 0; j < allNodes.Count; j++)
            {
                ShadowNode node = allNodes[j];
                for (int i = 0; i < node.children.Count; i++)
                {
                    eat = false;

                    float distFactor = 1;

                    Vector2 p1 = Vector2.Zero;
                    p1.X = node.allP1[i].X;
                    p1.Y = node.allP1[i].Y;
                    if (MathTool.Get().IsInsideTriangle(p1, coneCenter, coneLeft, coneRight))
                    {
                        eat = true;
                        Vector2 dist = p1 - coneCenter;
                        // distFactor is the distance divided by coneDist and is squared below, so
                        // damage rises with distance. At half of coneDist, the node loses a
                        // quarter of intensity.
                        distFactor = dist.Length() / coneDist;                    
                    }

                    Vector2 p2 = Vector2.Zero;
                    p2.X = node.allP2[i].X;
                    p2.Y = node.allP2[i].Y;
                    if (!eat && MathTool.Get().IsInsideTriangle(p2, coneCenter, coneLeft, coneRight))
                    {
                        eat = true;
                        Vector2 dist = p2 - coneCenter;
                        distFactor = dist.Length() / coneDist;
                    }

                    Vector2 center = node.children[i].Position;
                    if (!eat && MathTool.Get().IsInsideTriangle(center, coneCenter, coneLeft, coneRight))
                    {
                        eat = true;
                        Vector2 dist = center - coneCenter;
                        distFactor = dist.Length() / coneDist;
                        
                    }

                    if (eat)
                    {
                        // Power is taken from the parent node, once for each triangle that is hit.
                        node.RemovePower(intensity * distFactor * distFactor);
                    }
                }
            }
        }

        public void ApplyShockwaveDamage(Vector2 posShockwave, float innerDist, float outerDist, float intensity)
        {
            float dist = 0;
            Vector2 posToShockwave;
            foreach (ShadowNode node in allNodes)
            {
                posToShockwave = posShockwave - node.Position;
                dist = posToShockwave.Length();
                // Only nodes whose centre lies in the ring between innerDist and outerDist, both
                // inclusive, take the full intensity.
                if ( innerDist <= dist && dist <= outerDist)
                {
                    node.RemovePower(intensity);
                }
            }
        }

        public void ApplySquareDamage(PhysicObject2D otherObj, float intensity)
        {
            foreach (ShadowNode node in allNodes)
            {
                // Passing zero makes Collide a pure overlap test, so the damage is applied here
                // exactly once for each overlapping node.
                if (node.Collide(otherObj, 0))
                {
                    node.RemovePower(intensity);
                }
            }
        }
    }
}
