/*
 * Data holders for collision results. CollideInfos fills CollisionInfo with the contact point,
 * normal, the other PhysicObject2D and the penetration fraction, and CollisionContinuousSimpleInfo
 * pairs a possible contact position with a gameplay object.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Gameplay;
using Peldaro.Tools;

namespace Peldaro.Tools
{
    public class CollisionInfo
    {        
        public Vector3 collisionPosition;
        public Vector3 collisionNormal;
        public object CollidedObj;
        public float CollisionTime;
        public override string ToString()
        {
            return "Collision at " + collisionPosition.ToString() + " normal : " + collisionNormal.ToString() + " with obj : " + CollidedObj.ToString();
        }
    }
     public  class CollisionContinuousSimpleInfo
    {
        public Vector3 possibleCollisionPosition;
        public GameplayObject2D CollidedObj;
    }

}
