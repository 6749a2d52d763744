/*
 * Serves as the base for 2D gameplay objects, holding position, size, life, speed and an optional
 * list of physics shapes that mirror the object's position and size. Setters forward every change
 * to each shape, and the collision queries walk the shapes in list order and return the first hit.
 * Update only turns life at or below zero into a one-time death flag. Derived classes add behavior
 * by overriding Update, Draw, OnDeath and the dispose pattern.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Peldaro.Tools;

namespace Peldaro.Gameplay
{
    public class GameplayObject2D : IDisposable
    {
        /// <summary>
        /// Derived classes multiply Speed by elapsed ticks (100 ns each), so this value moves about
        /// 11.1 units per second along a unit-length direction.
        /// </summary>
        public const float NormalSpeed = 1.1111111e-06f;

        public float Speed;
        public Peldaro Game;
        public bool RemoveFromWorld;
        public float Life;
        public bool bIsDead;

        /// <summary>
        /// May stay null; every method that uses it checks first, and then acts as though there are
        /// no shapes.
        /// </summary>
        public List<PhysicObject2D> myPhysics;
        protected Vector3 Position = Vector3.Zero;
        /// <summary>
        /// Recomputed on every GetCenter call rather than kept in sync by the setters.
        /// </summary>
        private Vector3 Center = Vector3.Zero;
        protected Vector2 Size = Vector2.Zero;

        public Vector3 Orientation = Vector3.Zero;
        /// <summary>
        /// The constructor copies this into Life, so a derived class that changes MaxLife must also
        /// reset Life.
        /// </summary>
        public float MaxLife = 100.0f;
        protected GameplayObject2D(Peldaro in_game, Vector3 in_position, Vector2 in_size)
        {
            Game = in_game;
            Speed = NormalSpeed;
            Position = in_position;
            Size = in_size;
            Life = MaxLife;
        }

        /// <summary>
        /// Position is treated as the lower corner: position (10, 20, 5) with size (4, 6) gives
        /// center (12, 23, 5).
        /// </summary>
        public Vector3 GetCenter()
        {
            Center.X = Position.X + Size.X / 2.0f;
            Center.Y = Position.Y + Size.Y / 2.0f;
            Center.Z = Position.Z;
            return Center;
        }
        /// <summary>
        /// Shapes receive the same corner position, not the center.
        /// </summary>
        public virtual void SetPosition(Vector3 newPos)
        {
            this.Position = newPos;
            if (myPhysics != null)
            {
                foreach (PhysicObject2D physicObject in myPhysics)
                {
                    physicObject.SetPosition(newPos);
                }
            }
        }
        public Vector3 GetPosition()
        {
            return this.Position;
        }

        public virtual void SetSize(Vector2 newSize)
        {
            Size = newSize;
            if (myPhysics != null)
            {
                foreach (PhysicObject2D obj in myPhysics)
                {
                    obj.SetSize(newSize);
                }
            }
        }
        public Vector2 GetSize()
        {
            return Size;
        }
        public virtual void OnCollision(GameplayObject2D otherObj)
        {

        }

        /// <summary>
        /// Returns the first shape's hit in list order, or null when there are no shapes or nothing
        /// is hit.
        /// </summary>
        public PhysicObject2D Collide(GameplayObject2D otherObj, Vector3 nextPosition)
        {
            if (myPhysics != null)
            {
                PhysicObject2D objCollided = null;
                foreach (var obj in myPhysics)
                {
                    objCollided = obj.Collide(otherObj, nextPosition);
                    if (objCollided != null)
                    {
                        return objCollided;
                    }
                }
            }
            return null;
        }

        public bool Collide(GameplayObject2D otherObj)
        {
            if (myPhysics != null)
            {
                foreach (var obj in myPhysics)
                {
                    bool collided = obj.Collide(otherObj);
                    if (collided)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool Collide(PhysicObject2D physObj)
        {
            if (myPhysics != null)
            {
                foreach (var obj in myPhysics)
                {
                    bool collided = obj.CollidePhysic(physObj);
                    if (collided)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public CollisionInfo CollideInfos(PhysicObject2D otherObj, Vector3 nextPosition, bool fakeCorners)
        {
            if (myPhysics != null)
            {
                CollisionInfo objInfos = null;
                foreach (var obj in myPhysics)
                {
                    objInfos = obj.CollideInfos(otherObj, nextPosition, fakeCorners);
                    if (objInfos != null)
                    {
                        return objInfos;
                    }
                }
            }
            return null;
        }
        public virtual void Draw()
        {
        }

        public virtual void DrawDebug()
        {
            if (myPhysics != null)
            {
                foreach (PhysicObject2D physicObject in myPhysics)
                {
                    physicObject.Draw();
                }
            }
        }

        /// <summary>
        /// Setting bIsDead inside OnDeath makes the death call happen once, even if life stays at
        /// or below zero; the result is always true.
        /// </summary>
        public virtual bool Update(GameTime elapsedTime)
        {
            if (!bIsDead && Life <= 0.0f)
            {
                OnDeath();
            }
            return true;
        }

        public virtual void OnDeath()
        {
            bIsDead = true;
        }

        public bool IsAlive()
        {
            return !bIsDead;
        }

        /// <summary>
        /// Life is not clamped here and can go negative.
        /// </summary>
        public virtual void ApplyDamage(float in_damage)
        {
            Life -= in_damage;
        }

        public override String ToString()
        {
            return "GameplayObj2D at : " + Position.ToString() + " Size : " + Size.ToString();
        }

        /// <summary>
        /// The finalizer passes false, so the shapes are not touched during finalization.
        /// </summary>
        ~GameplayObject2D()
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
                if (myPhysics != null)
                {
                    foreach (var physicObject in myPhysics)
                    {
                        physicObject.Dispose();
                    }
                    // Clearing the list keeps a second Dispose from disposing the same shapes
                    // again.
                    myPhysics.Clear();
                }
            }
        }
    }
}
