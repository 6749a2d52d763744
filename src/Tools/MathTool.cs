/*
 * Singleton of math helpers: linear interpolation with a stop threshold, a time-weighted damping
 * average, and the point-in-triangle test used for the eye's view cone.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Peldaro.Tools
{
    class MathTool
    {
        private static MathTool instance;

        private MathTool() { }

        public static MathTool Get()
        {
            if (instance == null)
            {
                instance = new MathTool();
            }
            return instance;
        }

        #region Lerp functions
        /// <summary>
        /// Once source is within precision of dest, source is returned unchanged, so repeated calls
        /// stop short instead of creeping; otherwise 0 → 10 with factor 0.1 gives 1.
        /// </summary>
        public float Lerp(float source, float dest, float factor, float precision)
        {
            if (Math.Abs(dest - source) < precision)
            {
                return source;
            }
            return (1.0f - factor) * source + factor * dest;
        }

        public Vector2 Lerp(Vector2 source, Vector2 dest, float factor, float precision)
        {
            if ((source - dest).Length() < precision)
            {
                return source;
            }
            return (1.0f - factor) * source + factor * dest;
        }

        public Vector3 Lerp(Vector3 source, Vector3 dest, float factor, float precision)
        {
            if ((source - dest).Length() < precision)
            {
                return source;
            }
            return (1.0f - factor) * source + factor * dest;
        }

        public Vector4 Lerp(Vector4 source, Vector4 dest, float factor, float precision)
        {
            if ((source - dest).Length() < precision)
            {
                return source;
            }
            return (1.0f - factor) * source + factor * dest;
        }

        /// <summary>
        /// No precision cut-off here; factor 0.5 between black and white gives mid grey, with alpha
        /// blended too.
        /// </summary>
        public Color Lerp(Color source, Color dest, float factor)
        {
            Vector4 vSource = source.ToVector4();
            Vector4 vDest = dest.ToVector4();
            return new Color((1.0f - factor) * vSource + factor * vDest);
        }
        #endregion


        public Vector3 Damping(Vector3 source, Vector3 dest, float dt, float factor)
        {
            // Weighted average of source and dest with weights factor and dt: source 0, dest 10,
            // dt 1 and factor 9 give 1, and dt 0 returns source.
            return (source * factor + dest * dt) / (factor + dt);
        }

        public float Damping(float source, float dest, float dt, float factor)
        {
            return (source * factor + dest * dt) / (factor + dt);
        }

        #region Triangle area

        /// <summary>
        /// Scratch values for IsInsideTriangle, overwritten by every call.
        /// </summary>
        Vector2 v0;
        Vector2 v1;
        Vector2 v2;
        float dot00 ;
        float dot01 ;
        float dot02 ;
        float dot11 ;
        float dot12 ;
        float invDenom;
        float u;
        float v;

        public bool IsInsideTriangle(Vector2 pointToCheck, Vector2 A, Vector2 B, Vector2 C)
        {
            
             v0 = C - A;
             v1 = B - A;
             v2 = pointToCheck - A;

             dot00 = Vector2.Dot(v0, v0);
             dot01 = Vector2.Dot(v0, v1);
             dot02 = Vector2.Dot(v0, v2);
             dot11 = Vector2.Dot(v1, v1);
             dot12 = Vector2.Dot(v1, v2);

            // Compute barycentric coordinates
             invDenom = 1 / (dot00 * dot11 - dot01 * dot01);
             // Barycentric weights, u along A→C and v along A→B: for A(0,0), B(0,1), C(1,0) and
             // point (0.25,0.25), invDenom is 1 and u = v = 0.25, so the point is inside. Strict
             // comparisons make points on an edge or vertex count as outside.
             u = (dot11 * dot02 - dot01 * dot12) * invDenom;
             v = (dot00 * dot12 - dot01 * dot02) * invDenom;

            // Check if point is in triangle
            return ((u > 0) && (v > 0) && (u + v < 1));
        }
        #endregion
    }
}
