/*
 * Draws a flat rectangle of Size, starting at Position, as two triangles through a PrimitiveBatch,
 * with one color per corner blended across the surface. The corners are computed once in the
 * constructor, where the batch is also created; the batch is released through the dispose pattern.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Peldaro.Tools;

namespace Peldaro.Environment
{
    public class Ground : IDisposable
    {
        private Vector3 Position;
        private Vector2 Size;
        Color botLeftColor, botRightColor, topLeftColor, topRightColor;

        private GraphicsDevice _graphics;
        private PrimitiveBatch myPrimitiveBatch;

        public Ground(Peldaro in_game, Vector3 in_position, Vector2 in_size, Color in_botLeft, Color in_botRight, Color in_topLeft, Color in_topRight)
        {
            Position = in_position;
            Size = in_size;

            botLeftColor = in_botLeft;
            botRightColor = in_botRight;
            topLeftColor = in_topLeft;
            topRightColor = in_topRight;

            // Corners: p1 sits at Position, p2 is Size.Y up, p3 is the opposite corner and p4 is
            // Size.X across, with Z kept at Position.Z. For Position (0, 0, 0) and Size (35, 25),
            // p3 is (35, 25, 0).
            p1 = Position;

            p2 = Position;
            p2.Y += Size.Y;

            p3 = Position;
            p3.X += Size.X;
            p3.Y += Size.Y;

            p4 = Position;
            p4.X += Size.X;

            Load(in_game.GraphicsDevice);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The batch is a managed object, so it is released only on an explicit Dispose,
                // not from the finalizer.
                myPrimitiveBatch.Dispose();
            }
        }

        private void Load(GraphicsDevice graphics)
        {
            _graphics = graphics;
            myPrimitiveBatch = new PrimitiveBatch(_graphics, false);
        }
        Vector3 p1, p2, p3, p4;


        public void Draw()
        {
            // Two triangles sharing the p1-p3 diagonal cover the rectangle, and each vertex keeps
            // the color of its corner.
            myPrimitiveBatch.Begin(PrimitiveType.TriangleList);
            myPrimitiveBatch.AddVertex(p1, botLeftColor);
            myPrimitiveBatch.AddVertex(p2, topLeftColor);
            myPrimitiveBatch.AddVertex(p3, topRightColor);

            myPrimitiveBatch.AddVertex(p1, botLeftColor);
            myPrimitiveBatch.AddVertex(p3, topRightColor);
            myPrimitiveBatch.AddVertex(p4, botRightColor);
            myPrimitiveBatch.End();
        }

        ~Ground()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);  // Instruct the GC that the Dispose method has been called.
        }
    }
}
