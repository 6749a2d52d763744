using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Peldaro.Tools;

namespace Peldaro.Procedural_Graphics
{
    /// <summary>
    /// This class manages all crawling shadows and allow to create new ones
    /// </summary>
    public class ShadowManager
    {
        #region Variables

        /// <summary>
        /// Global quantity of ink the player has (for bottom left bar).
        /// </summary>
        public float ShadowAvaiable = ShadowAvailableBase;

        /// <summary>
        /// This is the original amount of ink in the tank.
        /// </summary>
        public const float ShadowAvailableBase = 100;
        #endregion

        #region Singleton pattern
        /// <summary>
        /// Created lazily by Get() and never replaced, so every caller shares one list of shadows
        /// and one ink counter.
        /// </summary>
        private static ShadowManager instance = null;
        #endregion

        #region Static variables

        /// <summary>
        /// Primitive batch that draws the shadow.
        /// </summary>
        static public PrimitiveBatch shadowBatch;

        /// <summary>
        /// Primitive batch that draws the shadow using a shader.
        /// </summary>
        static public PrimitiveTextureBatch shadowBatchShader;

        /// <summary>
        /// Shader used for the shadows.
        /// </summary>
        static private Effect shadowShader;

        /// <summary>
        /// Set only by Initialize(). Draw() reads its graphics device, so Initialize() must run
        /// before the first Draw().
        /// </summary>
        static public Peldaro myGame;
        #endregion

        #region Instance fields

        /// <summary>
        /// Set of crawling shadows.
        /// </summary>
        public List<CrawlingShadows> allCrawlingShadows;
        #endregion

        #region Singleton Functions
        /// <summary>
        /// Getter of the singleton.
        /// </summary>
        public static ShadowManager Get()
        {
            // The lazy creation has no locking, so Get() is meant to be called from the game
            // thread only.
            if (instance == null)
            {
                instance = new ShadowManager();
            }
            return instance;
        }
        #endregion

        #region Static Functions

        /// <summary>
        /// Loading resources.
        /// </summary>
        static public void Initialize(Peldaro in_game)
        {
            // These static resources belong to the class rather than to the instance, so
            // Initialize() can run before or after the first Get().
            shadowBatch = new PrimitiveBatch(in_game.GraphicsDevice, false);
            shadowShader = in_game.Content.Load<Effect>("PostProcess/SimpleColor");
            shadowBatchShader = new PrimitiveTextureBatch(in_game, shadowShader);
            myGame = in_game;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        private ShadowManager()
        {
            // Starts empty; AddNode() creates the first shadow the first time it is called with
            // ink available.
            allCrawlingShadows = new List<CrawlingShadows>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Updating the crawling shadows.
        /// </summary>
        /// <param name="elapsedTime"> The delta time.</param>
        public void Update(GameTime elapsedTime)
        {
            // Each shadow updates itself; the manager only forwards the game time.
            foreach (CrawlingShadows shadows in allCrawlingShadows)
            {
                shadows.Update(elapsedTime);
            }
        }

        /// <summary>
        /// Drawing all immediate shadows.
        /// </summary>
        public void Draw()
        {
            //Set the shader to draw	
            myGame.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            // Depth writes are turned off so that the translucent shadow triangles do not hide
            // what is drawn after them. Draw() restores both states at the end.
            myGame.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            // The shader colour is set once before Begin(), so every shadow in this batch is drawn
            // in plain black.
            shadowBatchShader.SetParamsForSimpleColor(Color.Black);
            // One Begin/End pair covers all shadows. Each shadow's Draw() only adds triangles to
            // the open batch.
            shadowBatchShader.Begin(PrimitiveType.TriangleList);

            //Drawing every shadows
            foreach (CrawlingShadows shadows in allCrawlingShadows)
            {
                // This call must stay between Begin() and End(), or the batch has no open
                // primitive list to add to.
                shadows.Draw();
            }

            //End
            shadowBatchShader.End();
            // Turns the render states back to their defaults so that later passes are not drawn
            // blended.
            myGame.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            myGame.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
        }

        /// <summary>
        /// Draws all shadows with debug tools.
        /// </summary>
        public void DrawDebug()
        {
            foreach (CrawlingShadows shadows in allCrawlingShadows)
            {
                // Debug drawing does not use the shader batch, so it needs no Begin/End around it.
                shadows.DrawDebug();
            }
        }

        /// <summary>
        /// Use to add a new node to the crawling shadows or create one.
        /// </summary>
        /// <param name="position"> The position of the node.</param>
        /// <param name="power"> The power of the node.</param>
        /// <param name="direction"> The direction of the node.</param>
        /// <param name="complexity"> The complexity of the node.</param>
        public void AddNode(Vector2 position, float power, Vector2 direction, int complexity)
        {
            //Add shadow only if ink is available
            if(ShadowAvaiable > 0)
            {
                //For every crawling shadows
                foreach (CrawlingShadows shadows in allCrawlingShadows)
                {
                    //If we can add a node
                    if (shadows.IsInRangeToAdd(position))
                    {
                        // The node goes to the first shadow in list order that accepts it, and the
                        // method returns at once. A position in range of two shadows therefore
                        // only ever grows the older one.
                        shadows.AddNode(position, power, direction, complexity);
                        // Returning here is what keeps a second shadow from being created for the
                        // same node.
                        return;
                    }
                }

                //We create a new one if we didn't reach a return
                CrawlingShadows newShadows = new CrawlingShadows(position);
                // The new shadow is built from the position alone. The power, direction and
                // complexity passed in are not used on this path.
                allCrawlingShadows.Add(newShadows);
            }
        }

        /// <summary>
        /// Tell if it collide with a physic object.
        /// </summary>
        /// <param name="otherObj"> The other collider.</param>
        /// <param name="Power"> The power of the applyed collision CATEGORY.</param>
        /// <returns></returns>
        public bool Collide(PhysicObject2D otherObj, float Power)
        {
            //Check every shadows if they collide
            foreach (CrawlingShadows shadows in allCrawlingShadows)
            {
                // The cheap range test runs first, so the full Collide() only runs on shadows near
                // the object. The && stops at the first false.
                if (shadows.IsInRangeToCollide(otherObj) && shadows.Collide(otherObj, Power))
                {
                    // Stops at the first shadow that reports a collision, so shadows later in the
                    // list are not tested for this object.
                    return true;
                }
            }
            // Also returned when there are no shadows at all.
            return false;
        }

        /// <summary>
        /// Applies a damage on a cone.
        /// </summary>
        /// <param name="coneCenter"> The center of the cone collider.</param>
        /// <param name="coneLeft"> The left extremety of the cone.</param>
        /// <param name="coneRight"> The right extremety of the cone.</param>
        /// <param name="intensity"> The intensity value of the damage.</param>
        /// <param name="coneDist"> The distance of the cone.</param>
        public void ApplyConeDamage(Vector2 coneCenter, Vector2 coneLeft, Vector2 coneRight, float intensity, float coneDist)
        {
            foreach (CrawlingShadows shadow in allCrawlingShadows)
            {
                // Every shadow receives the cone with no range test first. Each shadow decides for
                // itself which of its nodes are hit.
                shadow.ApplyConeDamage(coneCenter, coneLeft, coneRight, intensity, coneDist);  
            }
        }

        /// <summary>
        /// Applies a damage to a shockwave.
        /// </summary>
        /// <param name="posShockwave"> The position of the shockwave.</param>
        /// <param name="innerDist"> The inner distance of the shockwave.</param>
        /// <param name="outerDist"> The outer distance of the shockwave.</param>
        /// <param name="intensity"> The intensity of the damage.</param>
        public void ApplyShockwaveDamage(Vector2 posShockwave, float innerDist, float outerDist, float intensity)
        {
            foreach(CrawlingShadows shadows in allCrawlingShadows)
            {
                // Like the cone damage, this is forwarded to every shadow. The shockwave ring lies
                // between innerDist and outerDist.
                shadows.ApplyShockwaveDamage(posShockwave, innerDist, outerDist, intensity);
            }
        }

        /// <summary>
        /// Applies quad damages.
        /// </summary>
        /// <param name="physicObject"> The collider of the object.</param>
        /// <param name="intensity"> The intensity of the damages.</param>
        public void ApplySquareDamage(PhysicObject2D physicObject, float intensity)
        {
            foreach(CrawlingShadows shadows in allCrawlingShadows)
            {
                // Only shadows in collision range of the object take square damage.
                if (shadows.IsInRangeToCollide(physicObject))
                {
                    shadows.ApplySquareDamage(physicObject, intensity);
                }
            }
        }

        /// <summary>
        /// Check if a position is inside one of the shadow.
        /// </summary>
        /// <param name="posToCheck"> The position to check.</param>
        /// <param name="radius"> The radius.</param>
        /// <returns></returns>
        public bool IsInsideNode(Vector2 posToCheck, float radius)
        {
            foreach (CrawlingShadows shadows in allCrawlingShadows)
            {
                // True as soon as any shadow contains the circle. An empty list gives false.
                if (shadows.IsInsideNode(posToCheck, radius))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Destroys all shadows.
        /// </summary>
        public void DestroyAllShadows()
        {
            foreach (CrawlingShadows shadow in allCrawlingShadows)
            {
                // Each shadow is disposed before the list is cleared, so none stays reachable
                // after being disposed.
                shadow.Dispose();
            }
            allCrawlingShadows.Clear();
            // Refills the ink tank to 100, so a restart begins with a full bar.
            ShadowAvaiable = ShadowAvailableBase;
        }

        #endregion

    }
}
