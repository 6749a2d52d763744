/*
 * Draws a cooldown overlay as a translucent white fan over a rectangular image. The rectangle is
 * cut around its centre into eight triangles, and these drop away or narrow clockwise from the top
 * middle as the factor goes from 0 to 1. One lazily created instance holds the primitive batch:
 * Initialize must create it before any DrawCoolDown call, and Destroy releases it. The border
 * points are fields rewritten on every call.
 */
using Peldaro.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Peldaro.Procedural_Graphics
{
    /// <summary>
    /// Draw a polygonal circle with to show progress for any colldown
    /// </summary>
    public class CooldownDisplay
    {
        /// <summary>
        /// Created on the first Get and kept from then on.
        /// </summary>
        private static CooldownDisplay instance;

        private PrimitiveBatch cooldownDisplay;

        /// <summary>
        /// Get the instance of the class used to draw.
        /// </summary>
        /// <returns></returns>
        public static CooldownDisplay Get()
        {
            if (instance == null)
            {
                instance = new CooldownDisplay();
            }
            return instance;
        }

        /// <summary>
        /// initialize vertices primitive batch and color
        /// </summary>
        /// <param name="in_game"></param>
        public void Initialize(Peldaro in_game)
        {
            // DrawCoolDown uses this batch directly, so this call has to come first.
            cooldownDisplay = new PrimitiveBatch(in_game.GraphicsDevice, true);
        }

        /// <summary>
        /// dispose primitive batch
        /// </summary>
        public void Destroy()
        {
            cooldownDisplay.Dispose();
        }

		#region RingPositionsAndCoolDownColor
		/// <summary>
		/// p1 is the image centre. Taking Y as growing downward, p2 to p10 walk the border
		/// clockwise from the top middle through the corners and edge midpoints back to the top
		/// middle.
		/// </summary>
		Vector2 p1 = Vector2.Zero;
		Vector2 p2 = Vector2.Zero;
		Vector2 p3 = Vector2.Zero;
		Vector2 p4 = Vector2.Zero;
		Vector2 p5 = Vector2.Zero;
		Vector2 p6 = Vector2.Zero;
		Vector2 p7 = Vector2.Zero;
		Vector2 p8 = Vector2.Zero;
		Vector2 p9 = Vector2.Zero;
		Vector2 p10 = Vector2.Zero;
		/// <summary>
		/// White at alpha 64 of 255, so about a quarter opaque.
		/// </summary>
		Color cooldownColor = new Color(255, 255, 255, 64);
		#endregion

		/// <summary>
		/// hide constructor
		/// </summary>
		private CooldownDisplay()
		{
		}

		/// <summary>
		/// Display the remaining cooldown as up to 8 triangles around the image center
		/// </summary>
		/// <param name="factor"></param>
		/// <param name="positionOffset"></param>
		/// <param name="imageSize"></param>
		public void DrawCoolDown(float factor, Vector2 positionOffset, Vector2 imageSize)
		{
			// Nothing is drawn at 0 or below, or at 1 or above. Just above 0, all eight triangles
			// are drawn.
			if ((factor <= 0 || factor >= 1))
			{
				return;
			}

			p1 = positionOffset+imageSize/2;
			p2 = positionOffset; p2.X += imageSize.X / 2;
			p3 = positionOffset; p3.X += imageSize.X; 
			p4 = positionOffset; p4.X += imageSize.X; p4.Y += imageSize.Y / 2; 
			p5 = positionOffset+imageSize;
			p6 = positionOffset; p6.X += imageSize.X / 2; p6.Y += imageSize.Y;
			p7 = positionOffset; p7.Y += imageSize.Y;
			p8 = positionOffset; p8.Y += imageSize.Y / 2;
			p9 = positionOffset;
			p10 = positionOffset; p10.X += imageSize.X / 2;

			// Each of the eight triangles covers one eighth of the factor range.
			const float sideFactor = 1 / 8f;
			float factorSide;

			// Within the current eighth, the moving border point slides toward the next one. At
			// factor 0.0625, factorSide is 0.5, so p2 moves half way from the top middle to the
			// top right corner.
			if (factor < sideFactor)
			{
				factorSide = factor * 8f;
				p2.X += factorSide * imageSize.X / 2;
			}

			// factorLeft drops by one eighth per step, and only the step where it falls in [0,
			// 1/8) moves its point. For factor 0.3, factorLeft is 0.175 here and 0.05 at the next
			// step, so p4 moves 0.4 of the way from the right middle toward the bottom right.
			float factorLeft = factor - sideFactor;
			if (0 <= factorLeft && factorLeft < sideFactor)
			{
				factorSide = factorLeft * 8f;
				p3.Y += factorSide * imageSize.Y / 2;
			}

			factorLeft -= sideFactor;
			if (0 <= factorLeft && factorLeft < sideFactor)
			{
				factorSide = factorLeft * 8f;
				p4.Y += factorSide * imageSize.Y / 2;
			}

			factorLeft -= sideFactor;
			if (0 <= factorLeft && factorLeft < sideFactor)
			{
				factorSide = factorLeft * 8f;
				p5.X -= factorSide * imageSize.X / 2;
			}

			factorLeft -= sideFactor;
			if (0 <= factorLeft && factorLeft < sideFactor)
			{
				factorSide = factorLeft * 8f;
				p6.X -= factorSide * imageSize.X / 2;
			}

			factorLeft -= sideFactor;
			if (0 <= factorLeft && factorLeft < sideFactor)
			{
				factorSide = factorLeft * 8f;
				p7.Y -= factorSide * imageSize.Y / 2;
			}

			factorLeft -= sideFactor;
			if (0 <= factorLeft && factorLeft < sideFactor)
			{
				factorSide = factorLeft * 8f;
				p8.Y -= factorSide * imageSize.Y / 2;
			}

			factorLeft -= sideFactor;
			if (0 <= factorLeft && factorLeft < sideFactor)
			{
				factorSide = factorLeft * 8f;
				p9.X += factorSide * imageSize.X / 2;
			}

			// Triangle k of the fan around p1 is emitted only while factor is below k/8, so spent
			// eighths vanish. At factor 0.3 the first two are skipped and six remain; the first of
			// these, p1 p4 p5, is already narrowed by the moved p4.
			cooldownDisplay.Begin(PrimitiveType.TriangleList);
			if ((factor < sideFactor))
			{
				cooldownDisplay.AddVertex(p1, cooldownColor);
				cooldownDisplay.AddVertex(p2, cooldownColor);
				cooldownDisplay.AddVertex(p3, cooldownColor);
			}
			if ((factor < 2 *sideFactor))
			{
				cooldownDisplay.AddVertex(p1, cooldownColor);
				cooldownDisplay.AddVertex(p3, cooldownColor);
				cooldownDisplay.AddVertex(p4, cooldownColor);
			}
			if ((factor < 3 * sideFactor))
			{
				cooldownDisplay.AddVertex(p1, cooldownColor);
				cooldownDisplay.AddVertex(p4, cooldownColor);
				cooldownDisplay.AddVertex(p5, cooldownColor);
			}
			if ((factor < 4 * sideFactor))
			{
				cooldownDisplay.AddVertex(p1, cooldownColor);
				cooldownDisplay.AddVertex(p5, cooldownColor);
				cooldownDisplay.AddVertex(p6, cooldownColor);
			}
			if ((factor < 5 * sideFactor))
			{
				cooldownDisplay.AddVertex(p1, cooldownColor);
				cooldownDisplay.AddVertex(p6, cooldownColor);
				cooldownDisplay.AddVertex(p7, cooldownColor);
			}
			if ((factor < 6 * sideFactor))
			{
				cooldownDisplay.AddVertex(p1, cooldownColor);
				cooldownDisplay.AddVertex(p7, cooldownColor);
				cooldownDisplay.AddVertex(p8, cooldownColor);
			}
			if ((factor < 7 * sideFactor))
			{
				cooldownDisplay.AddVertex(p1, cooldownColor);
				cooldownDisplay.AddVertex(p8, cooldownColor);
				cooldownDisplay.AddVertex(p9, cooldownColor);
			}
			// This last triangle closes the fan back to the top middle point p10, and after the
			// early return factor is always below 1 here.
			if ((factor < 1))
			{
				cooldownDisplay.AddVertex(p1, cooldownColor);
				cooldownDisplay.AddVertex(p9, cooldownColor);
				cooldownDisplay.AddVertex(p10, cooldownColor);
			}
			cooldownDisplay.End();
		}
    }
}
