/*
 * Builds a static wall object that pairs one physics body with a corner-anchored cube mesh in a
 * chosen colour. The constructor creates the mesh and a single PhysicObject2D from the base
 * position and size. It then calls SetPosition and SetSize again with the current values, because
 * the overrides skip the mesh while it is null and only now push those values into it. A shared
 * BasicEffect is built once, by the first wall constructed, and kept in a static field.
 */
using System;
using System.Collections.Generic;

using Peldaro.Gameplay;
using Peldaro.Tools;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Peldaro.Procedural_Graphics;

namespace Peldaro.Environment
{
    public class Wall : GameplayObject2D
    {
        #region Public Data
        public enum Type
        {
            Horizontal,
            Vertical
        }
        #endregion

        #region Private Data

        private Type type;
        private Cube wallGraphics;
        private Color myColor;

        #endregion

        #region Static Data

        public static BasicEffect basicWallEffect;  // Pas moyen de le recuperer a partir de wallgraphics - de sa base primitive. du coup on this basic effet les initialise toutes

        #endregion

        #region Pool - Declarations
        #endregion

        #region Getters/Setters
        #endregion

        #region Constructors

        public Wall(Peldaro in_game, Vector3 in_startPosition, Vector2 size, Color in_color) : base(in_game, in_startPosition,  size)
        {
            // isInit is static, so only the first Wall constructed creates basicWallEffect and
            // every later wall shares it.
            if (!isInit)
            {
                initEffect(Game.graphics);
                isInit = true;
            }
            myColor = in_color;
            wallGraphics = new Cube(Cube.CubeAlignMode.Corner);
            wallGraphics.Color = myColor;
            wallGraphics.Load(Game.graphics.GraphicsDevice);
            myPhysics = new List<PhysicObject2D>();
            PhysicObject2D newPhysics = new PhysicObject2D(Game, GetPosition(), GetSize(), this);

            myPhysics.Add(newPhysics);
            SetPosition(GetPosition());
            SetSize(GetSize());
        }

        /// <summary>
        /// Disposes the base first, then the cube mesh. The static effect is left alone because
        /// other walls share it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (wallGraphics != null)
                {
                    wallGraphics.Dispose();
                }
                wallGraphics = null;
            }
        }
        #endregion

        #region Setters
        public override void SetPosition(Vector3 newPos)
        {
            base.SetPosition(newPos);
            if (wallGraphics != null)
            {
                wallGraphics.SetPosition(GetPosition());  // Note: graphic a pour pivot le coin inferieur gauche
            }
        }

        public override void SetSize(Vector2 newSize)
        {
            base.SetSize(newSize);
            if (wallGraphics != null)
            {
                // The mesh takes X and Y from the 2D size and a fixed depth of 0.1. For example, a
                // 10 by 2 wall becomes a 10 x 2 x 0.1 cube.
                wallGraphics.SetSize(new Vector3(GetSize(), 0.1f));
            }
        }
        #endregion

        #region Game Loop

        public override bool Update(GameTime elapsedTime)
        {
            return base.Update(elapsedTime);
        }
        public override void Draw()
        {
        }
        #endregion

        #region Utils

        public override string ToString()
        {
            return "Wall (" + type + ") " + base.ToString();
        }
        #endregion

        #region Static Member
        private static void initEffect(GraphicsDeviceManager in_graphics)
        {
            // Vertex colouring is turned on, so geometry drawn with this effect takes its colour
            // from its vertex data.
            basicWallEffect = new BasicEffect(in_graphics.GraphicsDevice, null);

            // Graphic component:
            basicWallEffect.VertexColorEnabled = true;

        }
        private static bool isInit = false;
        #endregion
    }
}
