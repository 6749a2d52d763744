/*
 * Defines a 2D gameplay enemy whose update runs the base life check, then steps an optional AI
 * controller, and returns the base result unchanged. Position, size and drawing defer to the base
 * class. A disposing call also disposes the AI.
 */
using Peldaro.Gameplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.AI;
using Peldaro.Tools;

namespace Peldaro.Ennemies
{
    public class EnnemyBasic : GameplayObject2D
    {
        public BasicAI AI;
        public float AngularSpeed = 0.02f;


        public EnnemyBasic(Peldaro in_game, Vector3 in_pos, Vector2 in_size)
           : base(in_game, in_pos, in_size)
        {
        }

        public override bool Update(GameTime elapsedTime)
        {
            bool isOK = base.Update(elapsedTime);

            if (AI != null)
            {
                AI.Update(elapsedTime);
            }
            return isOK;
        }

        public override void SetPosition(Vector3 newPos)
        {
            base.SetPosition(newPos);
        }

        public override void SetSize(Vector2 newSize)
        {
            base.SetSize(newSize);
        }

        /// <summary>
        /// The body is empty here, so calling it has no effect unless a derived enemy overrides it.
        /// </summary>
        public virtual void SetRotation(float rotX, float rotY, float rotZ)
        {
        }

        public override void Draw()
        {
            base.Draw();
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && AI != null)
            {
                AI.Dispose();
                // With AI cleared, a later Update skips the AI step instead of calling into the
                // disposed controller.
                AI = null;
            }
        }
    }
}
