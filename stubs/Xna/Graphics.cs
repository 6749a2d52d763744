// Stand-in for XNA 3.1: the renderer; keeps what is set and draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum BufferUsage { None, WriteOnly }

    public enum CullMode { None, CullCounterClockwiseFace }

    public enum DepthFormat { Depth24Stencil8, Depth24Stencil8Single, Depth24Stencil4, Depth15Stencil1 }

    public enum DeviceType { Hardware }

    public enum MultiSampleType { None }

    public enum PrimitiveType { PointList, LineList, LineStrip, TriangleList, TriangleStrip, TriangleFan }

    public enum ShaderProfile { PS_2_0 }

    public enum SurfaceFormat { Color }

    public enum VertexElementFormat { Single, Vector2, Vector3, Color }

    public enum VertexElementMethod { Default }

    public enum VertexElementUsage { Position, Normal, Color, TextureCoordinate }

    public abstract class GraphicsResource : IDisposable
    {
        internal GraphicsResource() { }

        /// <summary>
        /// Does nothing, so a resource stays usable after Dispose, unlike XNA, which releases it.
        /// </summary>
        public void Dispose() { }
    }

    public abstract class Texture : GraphicsResource
    {
        internal Texture() { }
    }

    public class Texture2D : Texture
    {
        internal readonly string AssetName;

        internal Texture2D(GraphicsDevice device, int width, int height, string assetName)
        {
            Width = width;
            Height = height;
            AssetName = assetName;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, "(render target)") { }
    }

    public abstract class RenderTarget : GraphicsResource
    {
        internal RenderTarget(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public class RenderTarget2D : RenderTarget
    {
        private readonly Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels,
            SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
            : base(width, height)
        {
            texture = new Texture2D(graphicsDevice, width, height, "(render target)");
        }

        public Texture2D GetTexture() { return texture; }
    }

    public struct VertexElement
    {
        internal readonly short Stream;
        internal readonly short Offset;
        internal readonly VertexElementFormat Format;
        internal readonly VertexElementMethod Method;
        internal readonly VertexElementUsage Usage;
        internal readonly byte UsageIndex;

        public VertexElement(short stream, short offset, VertexElementFormat elementFormat,
            VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex)
        {
            Stream = stream;
            Offset = offset;
            Format = elementFormat;
            Method = elementMethod;
            Usage = elementUsage;
            UsageIndex = usageIndex;
        }
    }

    public class VertexDeclaration : GraphicsResource
    {
        internal readonly VertexElement[] Elements;

        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
            Elements = elements;
        }
    }

    public class VertexBuffer : GraphicsResource
    {
        internal Array Data;

        /// <summary>
        /// The element count and usage are ignored; SetData keeps a copy of whatever array it is
        /// given.
        /// </summary>
        public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int elementCount, BufferUsage usage) { }

        public void SetData<T>(T[] data) where T : struct
        {
            Data = (T[])data.Clone();
        }
    }

    public class IndexBuffer : GraphicsResource
    {
        internal Array Data;

        public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int elementCount, BufferUsage usage) { }

        public void SetData<T>(T[] data) where T : struct
        {
            Data = (T[])data.Clone();
        }
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
        };
    }

    public struct VertexPositionColorTexture
    {
        public Vector3 Position;
        public Color Color;
        public Vector2 TextureCoordinate;

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
            new VertexElement(0, 16, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
        };
    }

    public struct VertexPositionNormalTexture
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
            new VertexElement(0, 24, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
        };

        // 12 bytes position, 12 normal, 8 texture coordinate.
        public static int SizeInBytes { get { return 32; } }
    }

    public class VertexStream
    {
        internal VertexBuffer Source;
        internal int OffsetInBytes;
        internal int VertexStride;

        internal VertexStream() { }

        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
            Source = vertexBuffer;
            OffsetInBytes = offsetInBytes;
            VertexStride = vertexStride;
        }
    }

    public class VertexStreamCollection
    {
        private readonly VertexStream[] streams = new VertexStream[16];

        internal VertexStreamCollection()
        {
            for (int i = 0; i < streams.Length; i++)
                streams[i] = new VertexStream();
        }

        public VertexStream this[int index] { get { return streams[index]; } }
    }

    public struct Viewport
    {
        internal Viewport(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public class DisplayMode
    {
        internal DisplayMode(int width, int height)
        {
            AspectRatio = width / (float)height;
        }

        public SurfaceFormat Format { get { return SurfaceFormat.Color; } }
        public float AspectRatio { get; }
    }

    public class PresentationParameters
    {
        internal PresentationParameters(int backBufferWidth, int backBufferHeight)
        {
            BackBufferWidth = backBufferWidth;
            BackBufferHeight = backBufferHeight;
        }

        public int BackBufferWidth { get; }
        public int BackBufferHeight { get; }
        public SurfaceFormat BackBufferFormat { get { return SurfaceFormat.Color; } }
        /// <summary>
        /// Always None, even when the manager prefers multisampling.
        /// </summary>
        public MultiSampleType MultiSampleType { get { return MultiSampleType.None; } }
        public int MultiSampleQuality { get { return 0; } }
    }

    public class GraphicsAdapter
    {
        private static readonly GraphicsAdapter defaultAdapter = new GraphicsAdapter();
        /// <summary>
        /// A fixed 1280x720 mode, where XNA reports the desktop's actual mode.
        /// </summary>
        private readonly DisplayMode currentDisplayMode = new DisplayMode(1280, 720);

        private GraphicsAdapter() { }

        public static GraphicsAdapter DefaultAdapter { get { return defaultAdapter; } }

        public DisplayMode CurrentDisplayMode { get { return currentDisplayMode; } }

        /// <summary>
        /// Always true, whereas XNA asks the hardware whether the formats can be used together.
        /// </summary>
        public bool CheckDepthStencilMatch(DeviceType deviceType, SurfaceFormat adapterFormat,
            SurfaceFormat renderTargetFormat, DepthFormat depthStencilFormat)
        {
            return true;
        }
    }

    public class RenderState
    {
        internal RenderState() { }

        public bool AlphaBlendEnable { get; set; }
        public CullMode CullMode { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
    }

    public class GraphicsDevice
    {
        internal readonly RenderTarget2D[] RenderTargets = new RenderTarget2D[4];

        internal GraphicsDevice(int backBufferWidth, int backBufferHeight)
        {
            PresentationParameters = new PresentationParameters(backBufferWidth, backBufferHeight);
            Viewport = new Viewport(backBufferWidth, backBufferHeight);
            DisplayMode = new DisplayMode(backBufferWidth, backBufferHeight);
            RenderState = new RenderState();
            Vertices = new VertexStreamCollection();
        }

        public PresentationParameters PresentationParameters { get; }
        public Viewport Viewport { get; }
        public DisplayMode DisplayMode { get; }
        public RenderState RenderState { get; }
        public VertexStreamCollection Vertices { get; }
        public IndexBuffer Indices { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }

        /// <summary>
        /// Clear and both draw calls do nothing and check none of their arguments, so nothing is
        /// ever rendered.
        /// </summary>
        public void Clear(Color color) { }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex,
            int numVertices, int startIndex, int primitiveCount) { }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset,
            int primitiveCount) where T : struct { }

        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            RenderTargets[renderTargetIndex] = renderTarget;
        }

        /// <summary>
        /// Does nothing, so the resolve target never receives an image.
        /// </summary>
        public void ResolveBackBuffer(ResolveTexture2D resolveTarget) { }
    }

    public class EffectPool { }

    public class EffectParameter
    {
        internal object Value;

        internal EffectParameter() { }

        public void SetValue(float value) { Value = value; }
        public void SetValue(Vector4 value) { Value = value; }
        public void SetValue(Matrix value) { Value = value; }
        public void SetValue(Texture value) { Value = value; }
    }

    public class EffectParameterCollection
    {
        internal readonly Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        internal EffectParameterCollection() { }

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                // An unknown name creates and keeps a new parameter, unlike XNA, which returns
                // null for a name the effect does not have.
                if (!parameters.TryGetValue(name, out parameter))
                {
                    parameter = new EffectParameter();
                    parameters.Add(name, parameter);
                }
                return parameter;
            }
        }
    }

    public class EffectPass
    {
        internal EffectPass() { }

        public void Begin() { }
        public void End() { }
    }

    public class EffectPassCollection : IEnumerable<EffectPass>
    {
        /// <summary>
        /// Every technique here has exactly one pass, which does nothing.
        /// </summary>
        private readonly List<EffectPass> passes = new List<EffectPass> { new EffectPass() };

        internal EffectPassCollection() { }

        public EffectPass this[int index] { get { return passes[index]; } }

        public IEnumerator<EffectPass> GetEnumerator() { return passes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class EffectTechnique
    {
        internal EffectTechnique() { }

        public EffectPassCollection Passes { get; } = new EffectPassCollection();
    }

    public class EffectTechniqueCollection
    {
        private readonly Dictionary<string, EffectTechnique> techniques = new Dictionary<string, EffectTechnique>();

        internal EffectTechniqueCollection() { }

        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique technique;
                // An unknown name creates and keeps a new technique, unlike XNA, which returns
                // null for a name the effect does not have.
                if (!techniques.TryGetValue(name, out technique))
                {
                    technique = new EffectTechnique();
                    techniques.Add(name, technique);
                }
                return technique;
            }
        }
    }

    public class Effect : GraphicsResource
    {
        internal Effect(GraphicsDevice device)
        {
            CurrentTechnique = Techniques["Default"];
        }

        public EffectParameterCollection Parameters { get; } = new EffectParameterCollection();
        public EffectTechniqueCollection Techniques { get; } = new EffectTechniqueCollection();
        public EffectTechnique CurrentTechnique { get; set; }

        /// <summary>
        /// Begin, End and CommitChanges do nothing.
        /// </summary>
        public void Begin() { }
        public void End() { }
        public void CommitChanges() { }

        /// <summary>A copy with parameters of its own, starting with this effect's values.</summary>
        public Effect Clone(GraphicsDevice device)
        {
            Effect copy = new Effect(device);
            foreach (KeyValuePair<string, EffectParameter> parameter in Parameters.parameters)
                copy.Parameters[parameter.Key].Value = parameter.Value.Value;
            return copy;
        }
    }

    public class BasicDirectionalLight
    {
        internal BasicDirectionalLight() { }

        public bool Enabled { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 SpecularColor { get; set; }
    }

    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice device, EffectPool effectPool) : base(device) { }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public float Alpha { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 SpecularColor { get; set; }
        public float SpecularPower { get; set; }
        public bool LightingEnabled { get; set; }
        public bool VertexColorEnabled { get; set; }
        public BasicDirectionalLight DirectionalLight0 { get; } = new BasicDirectionalLight();
        public BasicDirectionalLight DirectionalLight1 { get; } = new BasicDirectionalLight();

        /// <summary>
        /// Only turns lighting on, whereas XNA also sets up its default directional lights and
        /// ambient colour.
        /// </summary>
        public void EnableDefaultLighting()
        {
            LightingEnabled = true;
        }
    }

    public class ModelBone
    {
        internal ModelBone() { }

        public int Index { get; internal set; }
    }

    public class ModelBoneCollection
    {
        private readonly List<ModelBone> bones = new List<ModelBone>();

        internal ModelBoneCollection() { }

        public int Count { get { return bones.Count; } }
    }

    public class ModelEffectCollection : IEnumerable<Effect>
    {
        private readonly List<Effect> effects = new List<Effect>();

        internal ModelEffectCollection() { }

        public IEnumerator<Effect> GetEnumerator() { return effects.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ModelMesh
    {
        internal ModelMesh() { }

        public ModelEffectCollection Effects { get; } = new ModelEffectCollection();
        public ModelBone ParentBone { get; internal set; }

        public void Draw() { }
    }

    public class ModelMeshCollection : IEnumerable<ModelMesh>
    {
        private readonly List<ModelMesh> meshes = new List<ModelMesh>();

        internal ModelMeshCollection() { }

        public IEnumerator<ModelMesh> GetEnumerator() { return meshes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Model
    {
        internal Model() { }

        public ModelMeshCollection Meshes { get; } = new ModelMeshCollection();
        public ModelBoneCollection Bones { get; } = new ModelBoneCollection();

        /// <summary>
        /// Does nothing and leaves the array unchanged; a Model here always has no meshes or bones,
        /// so loops over them run zero times.
        /// </summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms) { }
    }
}
