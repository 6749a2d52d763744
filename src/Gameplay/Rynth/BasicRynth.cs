/*
 * Models a creature that starts inside a cell and, once freed by a contestant, steers toward a
 * point chosen by that contestant's ship. Each update first advances the cell, or disposes it once
 * it is flagged for removal. When following, it moves toward the target using the world's
 * collision test, backs out along the collision normal when blocked, and eases its orientation to
 * rotate its display. It also caches three display corners each update so Draw can outline them as
 * a black shadow, and subclasses customize the free sound and the bonus given to the attached
 * ship.
 */
using System;
using Peldaro.Gameplay;
using Peldaro.Procedural_Graphics;
using Microsoft.Xna.Framework;
using Peldaro.Tools;
using Peldaro.Environment;
using Microsoft.Xna.Framework.Graphics;

namespace Peldaro.Gameplay.Rynth
{
    public class BasicRynth : GameplayObject2D
    {
        public SimpleShipDisplay myDisplay;
        /// <summary>
        /// Scratch fields reused on every update for heading, movement and corner values.
        /// </summary>
        private float _angleDirection;

        public Vector3 WantedOrientation = Vector3.Zero;

        public RynthCell myCell;
        public bool bIsInCell = true;
        private Vector3 _wantedOrientationBeforeCollision = Vector3.Zero;
        private Vector3 _nextPositionBeforeCollision = Vector3.Zero;
        private Vector3 _dist = Vector3.Zero;

        public enum RynthState 
        { 
            InsideCell,
            FollowingShip
        };
        public RynthState myState;

        /// <summary>
        /// 2D copies of the object's center and target, plus the display's tip and bottom corners,
        /// filled in Update and read by Draw.
        /// </summary>
        private Vector2 position2D;
        private Vector2 positionWanted2D;

        private Vector3 posPointy;
        private Vector2 pointy;

        private Vector3 botLeft;
        private Vector2 botLeft2;

        private Vector3 botRight;
        private Vector2 botRight2;

        /// <summary>
        /// Set by Free and read in Update whenever the state is not InsideCell.
        /// </summary>
        private Contestant contestantWhoSavedMe;
        public BasicRynth(Peldaro in_game, Vector3 in_position, Vector2 in_size)
            : base(in_game, in_position, in_size)
        {
            // About 1.67 units per second per unit of direction. The direction below is not
            // normalized, so the step grows with distance: a target 30 units away over a
            // 166,667-tick frame moves about 0.83 units.
            Speed = 1.6666667e-07f;
            myDisplay = new SimpleShipDisplay(in_game);
            // The physics list does not exist yet, so these calls only place and size the display;
            // the single shape below is then built from the same values.
            SetPosition(GetPosition());
            SetSize(GetSize());
            myPhysics = new System.Collections.Generic.List<PhysicObject2D>();
            PhysicObject2D myPhysic = new PhysicObject2D(Game, GetPosition(), GetSize(), this);
            myPhysics.Add(myPhysic);

            myState = RynthState.InsideCell;
            // The base constructor already set Life to 100, so it is reset after lowering MaxLife.
            MaxLife = 35.0f;
            Life = MaxLife;
        }

        ~BasicRynth()
        {
            Dispose(false);
        }

        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && myDisplay != null)
            {
                myDisplay.Dispose();
                myDisplay = null;
            }
        }

        public override bool Update(GameTime elapsedTime)
        {
            // Update expects myCell to have been assigned before the first call.
            if (myCell.RemoveFromWorld)
            {
                myCell.Dispose();
            }
            else
            {
                myCell.Update(elapsedTime);
            }

            if (myState != RynthState.InsideCell)
            {
                Vector3 pointWanted = contestantWhoSavedMe.mySpaceShip.GetRynthPositionWanted(this);
                positionWanted2D.X = pointWanted.X;
                positionWanted2D.Y = pointWanted.Y;
                position2D.X = GetCenter().X;
                position2D.Y = GetCenter().Y;
                // Vector from the current center to the target, used both as heading and as
                // velocity scale.
                Vector2 wantedOrientation2D = positionWanted2D - position2D;
                _wantedOrientationBeforeCollision = new Vector3(wantedOrientation2D, 0.0f);
                _nextPositionBeforeCollision = GetPosition() + Speed * elapsedTime.ElapsedGameTime.Ticks * _wantedOrientationBeforeCollision;
                PhysicObject2D collided = Game.myWorld.Collide(this, _nextPositionBeforeCollision);
                if (collided == null)
                {
                    WantedOrientation = _wantedOrientationBeforeCollision;
                    SetPosition(_nextPositionBeforeCollision);
                }
                else
                {
                    CollisionInfo myInfo = CollideInfos(collided, _nextPositionBeforeCollision,true);
                    // Moves the blocked position along the collision normal by the collision time
                    // plus a 5% margin, then retests. If it is still blocked, the creature stays
                    // where it is this frame.
                    Vector3 fixedPosition = _nextPositionBeforeCollision + myInfo.collisionNormal * myInfo.CollisionTime * 1.05f;
                    collided = Game.myWorld.Collide(this, fixedPosition);
                    if (collided == null)
                    {
                        SetPosition(fixedPosition);
                        WantedOrientation = _wantedOrientationBeforeCollision;
                    }
                }
                
                // Orientation is eased toward the heading only while the two differ by more than
                // 0.005 in length.
                _dist = Orientation - WantedOrientation;
                if (_dist.Length() > 0.005f)
                {
                    Orientation = MathTool.Get().Lerp(Orientation, WantedOrientation, 0.1f, 0.005f);
                    // Subtracting a quarter turn makes a heading along +Y give rotation 0; a
                    // heading of (1, 0) gives -π/2.
                    _angleDirection = (float)Math.Atan2(Orientation.Y, Orientation.X);
                    _angleDirection -= MathHelper.PiOver2;
                    myDisplay.SetRotation(0, 0, _angleDirection);
                }  
            }
            // The corners are captured in every state, so the shadow outline is also drawn while
            // the creature is still in its cell.
            posPointy = myDisplay.SpaceShipDisplay.getPointyPart();
            pointy.X = posPointy.X;
            pointy.Y = posPointy.Y;

            botLeft = myDisplay.SpaceShipDisplay.getBottomLeft();
            botLeft2.X = botLeft.X;
            botLeft2.Y = botLeft.Y;

            botRight = myDisplay.SpaceShipDisplay.getBottomRight();
            botRight2.X = botRight.X;
            botRight2.Y = botRight.Y;

            return base.Update(elapsedTime);
        }

        public override void SetPosition(Vector3 newPos)
        {
            base.SetPosition(newPos);
            if (myDisplay != null)
            {
                myDisplay.SetPosition(GetCenter());
            }
        }

        public override void SetSize(Vector2 newSize)
        {
            base.SetSize(newSize);
            if (myDisplay != null)
            {
                myDisplay.SetSize(new Vector3(newSize.X, newSize.Y, 0.0f));
            }
        }

        public override void Draw()
        {
            base.Draw();
            myDisplay.Draw();
            myCell.addToBlendDrawingList();
            // Depth testing is off so the shadow outline draws over other geometry; it is turned
            // back on once the batch ends.
            Game.graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;

            // A line list takes vertices in pairs, so these six vertices form the three edges of
            // the triangle.
            ShadowManager.shadowBatch.Begin(PrimitiveType.LineList);
            ShadowManager.shadowBatch.AddVertex(botLeft2, Color.Black);
            ShadowManager.shadowBatch.AddVertex(pointy, Color.Black);

            ShadowManager.shadowBatch.AddVertex(pointy, Color.Black);
            ShadowManager.shadowBatch.AddVertex(botRight2, Color.Black);

            ShadowManager.shadowBatch.AddVertex(botRight2, Color.Black);
            ShadowManager.shadowBatch.AddVertex(botLeft2, Color.Black);

            ShadowManager.shadowBatch.End();
            Game.graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
        }

        /// <summary>
        /// Declared without override, so it hides the base method: calls through a GameplayObject2D
        /// reference use the unclamped base version.
        /// </summary>
        public void ApplyDamage(float damage)
        {
            Life = Math.Max(0, Life - damage);
        }

        /// <summary>
        /// Capped at MaxLife: with Life 30, gaining 10 gives 35, not 40.
        /// </summary>
        public void GainLife(float lifeGained)
        {
            Life = Math.Min(MaxLife, Life + lifeGained);
        }
        public override string ToString()
        {
            return "Basic Rynth : " + base.ToString();
        }
        public override void OnDeath()
        {
            base.OnDeath();
        }

        /// <summary>
        /// Attaches to the ship and records the contestant; Update reads that contestant from the
        /// next frame on to find its target.
        /// </summary>
        public virtual void Free(Contestant contestantFreeRynth)
        {
            myState = RynthState.FollowingShip;
            contestantFreeRynth.mySpaceShip.AttachRynth(this);
            bIsInCell = false;
            PlayFreeSound();
            contestantWhoSavedMe = contestantFreeRynth;
        }

        public virtual void PlayFreeSound()
        {

        }

        public virtual void ApplyBonus(SpaceShip spaceShipAttached)
        {

        }

        public virtual void RemoveBonus(SpaceShip spaceShipAttached)
        {

        }
    }
}
