/*
 * Models an axis-aligned box in the XY plane that spans Position to Position plus Size and is
 * attached to a GameplayObject2D, with a translucent cube that mirrors it only while doDebug is
 * set. The overlap tests check either the stored position or a proposed next position of this box
 * against each box in another object's myPhysics list, and touching edges count as contact.
 * CollideInfos goes further and returns the contact point, the push-out normal and the penetration
 * fraction in a CollisionInfo. It picks the normal from which of this box's edges lie inside the
 * other box. Z plays no part in any test.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Peldaro;
using Peldaro.Gameplay;
using Peldaro.Tools;
using System.Diagnostics;
using Peldaro.Procedural_Graphics;

namespace Peldaro.Tools
{
    //Represent an AABB for physic Collision Physic Callback => object with which is collision

    public class PhysicObject2D : IDisposable
    {
        private Vector3 posOffsetDebugMesh=new Vector3(-0.05f,-0.05f,-0.5f) ;
        private Vector3 sizeOffsetDebugMesh = new Vector3(0.1f);

        /// <summary>
        /// Reused buffer for SetSize, so resizing the debug mesh builds no new vector. Its Z stays
        /// 0.
        /// </summary>
        private Vector3 Sizev3 = Vector3.Zero;
        private Vector3 Position;
        private Vector2 Size;
        /// <summary>
        /// Scratch field refreshed by GetCenter on each call. Outside that method it holds whatever
        /// was last computed.
        /// </summary>
        private Vector3 Center;
        private Peldaro Game;
        public GameplayObject2D gameplayObject2D;
        public bool doDebug = false;
        private static Color Color=Color.Black;
        private Cube DebugDisplay;
        
        public PhysicObject2D(Peldaro in_game, Vector3 in_pos, Vector2 in_size, GameplayObject2D in_myGameplayObj)
        {
            Position = in_pos;
            Size = in_size;
            Game = in_game;
            gameplayObject2D = in_myGameplayObj;
            // Debug Mesh

            DebugDisplay = new Cube(Cube.CubeAlignMode.Corner);
            
            // The debug cube is built and loaded whatever doDebug is set to. It takes the box's
            // size with a depth of 0.1 and is corner-aligned, so its placement matches Position.
            DebugDisplay.Color = new Color(255, 255, 255, 75);
            DebugDisplay.SetPosition(GetPosition());
            DebugDisplay.SetSize(new Vector3(Size, 0.1f));
            DebugDisplay.Load(Game.GraphicsDevice);
        }

        /// <summary>
        /// Example: Position (2, 4, 1) and Size (2, 6) give a center of (3, 7, 1).
        /// </summary>
        public Vector3 GetCenter()
        {
            Center.X = Position.X + Size.X / 2;
            Center.Y = Position.Y + Size.Y / 2;
            Center.Z = Position.Z;
            return Center;
        }

        /// <summary>
        /// The debug mesh follows the box only while doDebug is true. If doDebug is turned on
        /// later, the mesh stays at its last synced place until the next SetPosition.
        /// </summary>
        public void SetPosition(Vector3 newPos)
        {
            Position = newPos;
            if(doDebug)
                DebugDisplay.SetPosition(Position);
        }
        public Vector3 GetPosition()
        {
            return Position;
        }


        public void SetSize(Vector2 newSize)
        {
            Size = newSize;
            if (doDebug)
            {
                Sizev3.X = Size.X;
                Sizev3.Y = Size.Y;
                
                DebugDisplay.SetSize(Sizev3);
            }
        }
        public Vector2 GetSize()
        {
            return Size;
        }

        /// <summary>
        /// Returns the first box in otherObj.myPhysics, in list order, that this box would overlap
        /// at nextPosition. Returns null when none does or when the list is null.
        /// </summary>
        public PhysicObject2D Collide(GameplayObject2D otherObj, Vector3 nextPosition)
        {
            if (otherObj.myPhysics != null)
            {
                foreach (PhysicObject2D otherPhysic in otherObj.myPhysics)
                {
                    if (CollidePhysic(otherPhysic, nextPosition))
                        return otherPhysic;
                }
                return null;
            }
            else
                return null;
        }
        /// <summary>
        /// Runs the same test at the current position and only reports whether any box matched.
        /// </summary>
        public bool Collide(GameplayObject2D otherObj)
        {
            if (otherObj.myPhysics != null)
            {
                foreach (PhysicObject2D otherPhysic in otherObj.myPhysics)
                {
                    if (CollidePhysic(otherPhysic))
                        return true;
                }
              
            }
            return  false;
        }  
        /// <summary>
        /// Separating-axis test on X and Y with strict comparisons, so boxes that only share an
        /// edge count as colliding. Example: this box at X 0 with width 1 and the other at X 1: 0 +
        /// 1 &lt; 1 is false, so the test returns true.
        /// </summary>
        public bool CollidePhysic(PhysicObject2D otherObj,Vector3 nextPosition)
        {
            if (nextPosition.X > otherObj.Position.X + otherObj.Size.X)
                return false;
            if (nextPosition.X + Size.X < otherObj.Position.X)
                return false;
            if (nextPosition.Y > otherObj.Position.Y + otherObj.Size.Y)
                return false;
            if (nextPosition.Y + Size.Y < otherObj.Position.Y)
                return false;
            return true;
        }
        public bool CollidePhysic(PhysicObject2D otherObj)
        {
           
            Vector3 myPosition = GetPosition();
            if (myPosition.X > otherObj.Position.X + otherObj.Size.X)
                return false;
            if (myPosition.X + Size.X < otherObj.Position.X)
                return false;
            if (myPosition.Y > otherObj.Position.Y + otherObj.Size.Y)
                return false;
            if (myPosition.Y + Size.Y < otherObj.Position.Y)
                return false;
            return true;
        }
        /// <summary>
        /// The overlap runs from maxX to minX and from maxY to minY, and T is that depth divided by
        /// this box's size. isSameX means this box's X span lies inside the other's, and isSameY
        /// means the same on Y.
        /// </summary>
        public CollisionInfo CollideInfos(PhysicObject2D otherObj, Vector3 nextPosition,bool fakeCorners)
        {
            CollisionInfo resultInfo = new CollisionInfo();
            Vector3 normalCollision=Vector3.Zero;
            Vector3 positionCollision=Vector3.Zero;
            float T = 0.0f;

            float myTopEdge = nextPosition.Y;
            float myBottomEdge = nextPosition.Y + Size.Y;
            float otherTopEdge = otherObj.Position.Y;
            float otherBottomEdge = otherObj.Position.Y + otherObj.Size.Y;

            float minY = Math.Min(myBottomEdge, otherBottomEdge);
            float maxY = Math.Max(myTopEdge, otherTopEdge);
            
            float myRightEdge = nextPosition.X + Size.X;
            float myLeftEdge = nextPosition.X;
            float otherLeftEdge = otherObj.Position.X;
            float otherRightEdge = otherObj.Position.X + otherObj.Size.X;

            float minX = Math.Min(myRightEdge, otherRightEdge);
            float maxX = Math.Max(myLeftEdge, otherLeftEdge);


            bool isSameX = false;
            bool isSameY = false;


            if (minX == myRightEdge && maxX == myLeftEdge)
                isSameX = true;
            // If both flags end up true, this box is fully inside the other and the whole branch
            // below is skipped. The result then has a zero normal, a zero position and a T of 0.
            if (minY == myBottomEdge && maxY == myTopEdge)
                isSameY = true;
           //normal collision is else when :
           // top =>  Edges Sides are same and maxY!=myTop
           // bottom => Edges sides are same and minY != myBottom
           // left => top and bottom are same and maxX!=myLeft
           // right => top and bottom are same and MinX!=myRight
           // angle => 4 diffs 
            if (!(isSameX && isSameY))
            {
                if (isSameX && !isSameY)
                {// Y COLLISION
                    // Here this box's high-Y edge is inside the other box and its low-Y edge
                    // reaches beyond it. The normal therefore points to -Y and the contact sits on
                    // the other's low-Y edge.
                    if (minY == myBottomEdge)
                    {
                        normalCollision.Y = -1;
                        positionCollision.Y = maxY;
                    }
                    else if (maxY == myTopEdge)
                    {               
                        normalCollision.Y = 1;
                        positionCollision.Y = minY;
                    }
                    else 
                    {
                        // Reached when the other's Y span lies inside this box's span, so the
                        // direction of motion decides the side. Zero or negative Y motion gives
                        // +1.
                        Vector3 velocity = nextPosition - GetPosition();
                        if (velocity.Y > 0)
                        { // top
                            normalCollision.Y = -1;
                            positionCollision.Y = maxY;
                        }
                        else
                        {// bottom
                            normalCollision.Y = 1;
                            positionCollision.Y = minY;
                        
                        }    
                    }
                    positionCollision.X = (myLeftEdge + myRightEdge) / 2;
                    normalCollision.X = 0;
                    if (minY > maxY)
                    {
                        // Example: this box spans Y 0..2 at nextPosition and the other spans
                        // 1.5..4, giving minY 2, maxY 1.5, normal -1, contact Y 1.5 and T = 0.5 /
                        // 2 = 0.25. Edge contact with no depth leaves T at 0.
                        T = (minY - maxY) / Size.Y;
                    }
                }//end case is same x only 

                if (isSameY && !isSameX)
                {//X COLLISION
                    // Mirrors the Y case on X. The side follows which of this box's X edges lies
                    // inside the other, and the X motion breaks the tie when the other lies within
                    // this box's span.
                    if (minX == myRightEdge)
                    {
                        normalCollision.X = -1;
                        positionCollision.X = maxX;
                    }
                    else if (maxX == myLeftEdge)
                    {
                        normalCollision.X = 1;
                        positionCollision.X = minX;
                    }
                    else if ((nextPosition - GetPosition()).X > 0) {
                        // left to right :  normal x  =-1 
                            normalCollision.X = -1;
                            positionCollision.X = maxX;
                    } else {
                            // right to left : touch left of current
                        normalCollision.X = 1;
                        positionCollision.X = minX;                    
                    } 
                     
                   

                    positionCollision.Y = (myTopEdge + myBottomEdge) / 2;
                    normalCollision.Y = 0;
                    
                    if (minX > maxX)
                    {
                        // Depth over this box's own width: for example, an overlap of 0.3 on a
                        // width of 1.5 gives 0.2.
                        T = (minX - maxX) / Size.X;
                    }
                }//end case isSameY only


                if (!isSameX && !isSameY)
                {// CORNER COLLISION  if minx =my right and maxx=myLeft
                    // Each sign stays 0 when the other's span on that axis lies inside this box,
                    // because neither edge test matches. The contact position on that axis then
                    // also stays 0.
                    int signNormalX = 0;
                    int signNormalY = 0;
                    
                    if (minX == myRightEdge)
                    {
                        signNormalX = -1;
                        positionCollision.X =maxX;
                    }
                    if (maxX == myLeftEdge)
                    {
                        signNormalX = 1;
                        positionCollision.X =  minX;
                    }
                    if (minY == myBottomEdge)
                    {
                        signNormalY = -1;
                        positionCollision.Y = maxY;
                    }
                    if (maxY == myTopEdge)
                    {
                        signNormalY = 1;
                        positionCollision.Y = minY;
                    }
                    if (!fakeCorners)
                    {
                        if (minX > maxX)
                        {
                            // Cross-weighted: the X overlap scales the Y normal, the Y overlap
                            // scales the X normal, and T adds half of each fraction. Example: size
                            // (1,1), overlaps X 0.5 and Y 0.25 and signs (1, -1) give a normal of
                            // (0.25, -0.5) and T 0.375.
                            normalCollision.Y = signNormalY * (minX - maxX) / Size.X;
                            T += 0.5f * (minX - maxX) / Size.X;
                        }

                        if (minY > maxY)
                        {
                            normalCollision.X = signNormalX * (minY - maxY) / Size.Y;
                            T += 0.5f * (minY - maxY) / Size.Y;
                        }
                    }//end fakeCorners false
                    else
                    {//fake corners
                        // Picks a single axis instead. A wider X overlap pushes along Y with T
                        // from the Y depth, otherwise the push is along X, and ties go to X.
                        // Example: overlaps X 0.6 and Y 0.2 give a normal of (0, signY) and T 0.2
                        // / Size.Y. A zero overlap on either axis sets no normal.
                        if(minX>maxX && minY>maxY)
                            if (minX - maxX > minY - maxY)
                            {
                                normalCollision.Y = signNormalY ;
                                T =  (minY - maxY) / Size.Y;
                            }
                            else
                            {
                                normalCollision.X = signNormalX ;
                                T =  (minX - maxX) / Size.X;
                            }
                        
                    }

                }// end iscase is not same

            }// end is collide try
            // The weighted corner normal is turned into a unit direction here. Example: (0.2, 0.6)
            // becomes about (0.32, 0.95). A zero normal, with no side to push out of, stays zero.
            if (normalCollision != Vector3.Zero)
                normalCollision.Normalize();
            // CollidedObj receives the other PhysicObject2D itself, not its gameplay object.
            resultInfo.collisionNormal = normalCollision;
            resultInfo.CollidedObj = otherObj;
            resultInfo.collisionPosition = positionCollision;
            resultInfo.CollisionTime = T;
            return resultInfo;
        }
   
        public void Update(GameTime elapsedTime)
        {
        }

        public void Draw()
        {
            if (doDebug)
            {
                DebugDisplay.Render();
            }
        }

        /// <summary>
        /// The finalizer path passes false, so it releases nothing; only the public Dispose frees
        /// the cube.
        /// </summary>
        ~PhysicObject2D()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (DebugDisplay != null)
                {
                    DebugDisplay.Dispose();
                }
                // Setting the field to null makes a second Dispose call skip the cube.
                DebugDisplay = null;
            }
        }
    }
}
