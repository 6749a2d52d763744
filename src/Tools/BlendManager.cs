/*
 * A single shared queue that collects objects for blended drawing and draws them all in one Draw
 * call. Callers queue objects through the add methods. Draw renders each list in a fixed order,
 * then renders the disks through one shared BasicEffect under alpha blending with depth writes and
 * culling off, and then restores those render states. All lists are then cleared, so an object
 * must be queued again each frame to stay visible. Initialize must run before Draw, because it
 * sets Game and creates the disk effect.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Peldaro.Ennemies;
using Peldaro.Environment;
using Peldaro.Procedural_Graphics;

namespace Peldaro.Tools
{
    public class BlendManager
    {
        private List<PeepeTheVicious> peepeList;
        private List<MiniPeepe> miniPeepeList;
        private List<Shelter> shelterList;
        private List<Disk> diskList;
        private List<TheHalfEye> halfEyeList;
        private List<RynthCell> rynthCellList;
        private List<QuadEffect> quadEffectList;
        private List<QuadEffect2D> quadEffect2DList;

        /// <summary>
        /// This static effect is shared by every disk. Initialize configures it once, and Draw
        /// overwrites its per-disk values.
        /// </summary>
        public static BasicEffect basicExplosionEffect;

        /// <summary>
        /// The instance is created eagerly, and the private constructor leaves Get as the only way
        /// to reach it.
        /// </summary>
        private static BlendManager instance = new BlendManager();

        private Peldaro Game;

        /// <summary>
        /// The lists are ready at once, but Game stays null until Initialize runs.
        /// </summary>
        private BlendManager()
        {
            peepeList = new List<PeepeTheVicious>();
            shelterList = new List<Shelter>();
            diskList = new List<Disk>();
            halfEyeList = new List<TheHalfEye>();
            rynthCellList = new List<RynthCell>();
            quadEffectList = new List<QuadEffect>();
            quadEffect2DList = new List<QuadEffect2D>();
            miniPeepeList = new List<MiniPeepe>();
        }

        public void Initialize(Peldaro in_game)
        {
            Game = in_game;
            basicExplosionEffect = new BasicEffect(Game.graphics.GraphicsDevice, null);
            basicExplosionEffect.EnableDefaultLighting();
            basicExplosionEffect.LightingEnabled = true;
            basicExplosionEffect.DiffuseColor = Color.Maroon.ToVector3();
            basicExplosionEffect.SpecularColor = Color.Maroon.ToVector3();
            basicExplosionEffect.SpecularPower = 1;
            basicExplosionEffect.DirectionalLight0.Enabled = true;
            basicExplosionEffect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();
            basicExplosionEffect.DirectionalLight0.SpecularColor = Color.White.ToVector3();
            basicExplosionEffect.DirectionalLight1.Enabled = true;
            // The alpha and material colors set here are replaced for each disk in Draw; only the
            // lighting setup carries over.
            basicExplosionEffect.Alpha = 0.6f;
            basicExplosionEffect.CommitChanges();
        }

        public void Draw()
        {
            // The loop order is the draw order, so later lists blend onto what earlier lists drew.
            foreach (PeepeTheVicious peepe in peepeList)
            {
                peepe.Draw();
            }

            foreach (MiniPeepe miniPeepe in miniPeepeList)
            {
                miniPeepe.Draw();
            }

            foreach (Shelter shelter in shelterList)
            {
                shelter.Draw();
            }

            foreach (TheHalfEye halfEye in halfEyeList)
            {
                halfEye.Draw();
            }

            foreach (QuadEffect qEffect in quadEffectList)
            {
                qEffect.Draw();
            }

            foreach (RynthCell rc in rynthCellList)
            {
                rc.Draw();
            }

            foreach (QuadEffect2D qEffect in quadEffect2DList)
            {
                qEffect.Draw();
            }
            

            // The camera matrices are read once per Draw and shared by all disks.
            basicExplosionEffect.View = Camera.Get().LookAtMatrix;
            basicExplosionEffect.Projection = Camera.Get().ProjectionMatrix;
            // Depth writes are off so overlapping translucent disks do not block each other, and
            // with culling off both faces of a disk are drawn.
            this.Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            Game.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            Game.graphics.GraphicsDevice.RenderState.CullMode = CullMode.None;
            foreach (Disk disk in diskList)
            {

                // Each disk supplies its own transform and alpha, and its color is used for the
                // ambient, diffuse and specular terms.
                basicExplosionEffect.World = disk.Transformation;
                basicExplosionEffect.Alpha = disk.Alpha;
                basicExplosionEffect.AmbientLightColor = disk.color.ToVector3();
                basicExplosionEffect.DiffuseColor = disk.color.ToVector3();
                basicExplosionEffect.SpecularColor = disk.color.ToVector3();

                // The effect is begun and ended once per disk, so each disk's parameters take
                // effect before its passes render.
                basicExplosionEffect.Begin();
                foreach (EffectPass pass in basicExplosionEffect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    disk.Render();
                    pass.End();
                }
                basicExplosionEffect.End();
            }
            // These restore blending off, depth writes on and counter-clockwise culling, so
            // drawing after this call is not affected by the disk settings.
            Game.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            Game.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            Game.graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

            // The queues last only one frame. An object queued twice in a frame is drawn twice,
            // because List keeps duplicates.
            quadEffectList.Clear();
            quadEffect2DList.Clear();
            peepeList.Clear();
            miniPeepeList.Clear();
            shelterList.Clear();
            diskList.Clear();
            halfEyeList.Clear();
            rynthCellList.Clear();
        }

        public void addPeepeToBlendQueue(PeepeTheVicious peepeToAdd)
        {
            peepeList.Add(peepeToAdd);
        }

        public void addMiniPeepeToBlendQueue(MiniPeepe miniPeepeToAdd)
        {
            miniPeepeList.Add(miniPeepeToAdd);
        }

        public void addHalfEyeToBlendQueue(TheHalfEye halfEye)
        {
            halfEyeList.Add(halfEye);
        }

        public void addRynthCellToBlendQueue(RynthCell rynthCell)
        {
            rynthCellList.Add(rynthCell);
        }

        public void addQuadEffectToBlendQueue(QuadEffect qEffect)
        {
            quadEffectList.Add(qEffect);
        }

        public void addQuadEffect2DToBlendQueue(QuadEffect2D qEffect2D)
        {
            quadEffect2DList.Add(qEffect2D);
        }

        public void addShelterToBlendQueue(Shelter shelterToAdd)
        {
            shelterList.Add(shelterToAdd);
        }

        public void addDiskToBlendQueue(Disk diskToAdd)
        {
            diskList.Add(diskToAdd);
        }

        /// <summary>
        /// Get returns the eagerly created instance, but Initialize must still be called on it
        /// before Draw.
        /// </summary>
        public static BlendManager Get()
        {
            return instance;
        }
    }
}
