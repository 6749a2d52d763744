/*
 * Base enemy AI that keeps the enemy it controls and a target, and runs setup lazily: the first
 * Update calls initAI once, and every Update reports true. Subclasses override initAI, Update,
 * Reset and Dispose(bool), which both Dispose and the finalizer reach.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Ennemies;
using Peldaro.Gameplay;

namespace Peldaro.AI
{
    public class BasicAI :IDisposable
    {
        protected EnnemyBasic myself;

        protected GameplayObject2D target;

        public float AggroRange = 15.0f;

        private bool IsInit;

        public BasicAI(EnnemyBasic in_myself)
        {
            this.myself = in_myself;
            IsInit = false;
        }

        public virtual void initAI()
        {

        }

        public virtual bool Update(GameTime elapsedTime)
        {
            // initAI runs here rather than in the constructor, so a subclass override sees a fully
            // built derived object.
            if (!IsInit) {
                IsInit = true;
                initAI();
            }

            return true;
        }

        public virtual void Reset()
        {

        }

        ~BasicAI()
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
            
        }
    }
}
