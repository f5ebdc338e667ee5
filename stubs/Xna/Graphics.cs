// Stand-in for XNA Framework 3.1, namespace Microsoft.Xna.Framework.Graphics.
// Plain stand-in: nothing is rasterised. The device has the back buffer it is made with, its
// viewport is the whole back buffer (TitleSafeArea too); render targets, effects, vertex data and
// render/sampler states accept what they are given. Real work: what each frame draws (sprite
// textures and strings, model meshes, effects begun) is recorded in FrameLog for the console's
// `show`; SpriteFont measures strings from their characters and lines; effect parameters keep the
// values set; Model.CopyAbsoluteBoneTransformsTo composes the bone transforms.
// Only the members the game calls are here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// What the frames draw: the distinct lines of the frame being drawn, in the order first drawn,
    /// and those of the last finished frame, which Show prints.
    /// </summary>
    internal static class FrameLog
    {
        /// <summary>
        /// Record adds a line only if the current frame lacks it. EndFrame moves the current list
        /// to the last frame, starts an empty one and counts the frame. Show prints that count, the
        /// last frame's lines and the playing song, so a line recorded during a frame shows only
        /// after the next EndFrame. SpriteBatch, Effect.Begin, ModelMesh.Draw and
        /// AvatarRenderer.Draw feed Record, and Format writes their coordinates.
        /// </summary>
        private static List<string> s_aCurrent = new List<string>();
        private static List<string> s_aLast = new List<string>();
        private static int s_iFrames;

        internal static void Record(string line)
        {
            if (!s_aCurrent.Contains(line))
                s_aCurrent.Add(line);
        }

        /// <summary>"(24.0, 75.0, -150.0)": one decimal, invariant culture, no "-0.0".</summary>
        internal static string Format(Vector3 v)
        {
            return "(" + Format(v.X) + ", " + Format(v.Y) + ", " + Format(v.Z) + ")";
        }

        private static string Format(float f)
        {
            // Rounding comes first, then zero is replaced: -0.04 rounds to -0.0, which equals 0,
            // so d becomes plain 0 and prints "0.0"; 24.96 prints "25.0".
            double d = Math.Round((double)f, 1);
            if (d == 0)
                d = 0;
            return d.ToString("0.0", CultureInfo.InvariantCulture);
        }

        internal static void EndFrame()
        {
            s_aLast = s_aCurrent;
            s_aCurrent = new List<string>();
            s_iFrames++;
        }

        internal static void Show(System.IO.TextWriter w)
        {
            w.WriteLine("frame " + s_iFrames);
            foreach (string line in s_aLast)
                w.WriteLine(line);
            if (MediaPlayer.PlayingSong != null)
                w.WriteLine("song: " + MediaPlayer.PlayingSong.Name);
            w.WriteLine("end");
        }
    }

    #region Enumerations
    public enum SurfaceFormat { Color = 1 }
    public enum MultiSampleType { None = 0, FourSamples = 4 }
    public enum RenderTargetUsage { DiscardContents, PreserveContents }
    [Flags]
    public enum ClearOptions { Target = 1, DepthBuffer = 2 }
    public enum Blend { Zero = 1, One = 2, SourceAlpha = 5, InverseSourceAlpha = 6 }
    public enum TextureAddressMode { Wrap = 1 }
    public enum PrimitiveType { TriangleList = 4 }
    public enum SpriteBlendMode { None, AlphaBlend }
    public enum SpriteSortMode { Deferred, Immediate }
    public enum SaveStateMode { None, SaveState }
    public enum SpriteEffects { None }
    public enum VertexElementFormat { Vector2 = 1, Vector3 = 2 }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position = 0, TextureCoordinate = 5 }
    #endregion

    #region Device
    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float AspectRatio { get { return (float)Width / (float)Height; } }
        /// <summary>The whole viewport, as on Windows.</summary>
        public Rectangle TitleSafeArea { get { return new Rectangle(X, Y, Width, Height); } }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
        public MultiSampleType MultiSampleType { get; set; }
        public int MultiSampleQuality { get; set; }
    }

    public class RenderState
    {
        public bool AlphaBlendEnable { get; set; }
        public Blend AlphaSourceBlend { get; set; }
        public Blend AlphaDestinationBlend { get; set; }

        internal RenderState()
        {
            AlphaSourceBlend = Blend.One;
            AlphaDestinationBlend = Blend.Zero;
        }
    }

    public sealed class SamplerState
    {
        public TextureAddressMode AddressU { get; set; }
        public TextureAddressMode AddressV { get; set; }

        internal SamplerState()
        {
            AddressU = TextureAddressMode.Wrap;
            AddressV = TextureAddressMode.Wrap;
        }
    }

    public sealed class SamplerStateCollection
    {
        private SamplerState[] m_aStates = new SamplerState[16];
        internal SamplerStateCollection()
        {
            for (int i = 0; i < m_aStates.Length; i++)
                m_aStates[i] = new SamplerState();
        }
        public SamplerState this[int index] { get { return m_aStates[index]; } }
    }

    public sealed class ClipPlane
    {
        public Plane Plane { get; set; }
        public bool IsEnabled { get; set; }
        internal ClipPlane() { }
    }

    public sealed class ClipPlaneCollection
    {
        private ClipPlane[] m_aPlanes = new ClipPlane[6];
        internal ClipPlaneCollection()
        {
            for (int i = 0; i < m_aPlanes.Length; i++)
                m_aPlanes[i] = new ClipPlane();
        }
        public ClipPlane this[int index] { get { return m_aPlanes[index]; } }
    }

    public sealed class TextureCollection
    {
        private Texture[] m_aTextures = new Texture[16];
        internal TextureCollection() { }
        public Texture this[int index]
        {
            get { return m_aTextures[index]; }
            set { m_aTextures[index] = value; }
        }
    }

    public class GraphicsDevice
    {
        private Viewport m_Viewport;
        private PresentationParameters m_PP;
        private RenderTarget[] m_aRenderTargets = new RenderTarget[4];
        private TextureCollection m_Textures = new TextureCollection();
        private RenderState m_RenderState = new RenderState();
        private SamplerStateCollection m_SamplerStates = new SamplerStateCollection();
        private ClipPlaneCollection m_ClipPlanes = new ClipPlaneCollection();

        /// <summary>Made by GraphicsDeviceManager with the back buffer it was asked for.</summary>
        internal GraphicsDevice(int backBufferWidth, int backBufferHeight, bool multiSampling)
        {
            m_PP = new PresentationParameters();
            m_PP.BackBufferWidth = backBufferWidth;
            m_PP.BackBufferHeight = backBufferHeight;
            m_PP.BackBufferFormat = SurfaceFormat.Color;
            m_PP.MultiSampleType = multiSampling ? MultiSampleType.FourSamples : MultiSampleType.None;
            m_PP.MultiSampleQuality = 0;

            m_Viewport = new Viewport();
            m_Viewport.Width = backBufferWidth;
            m_Viewport.Height = backBufferHeight;
        }

        public Viewport Viewport { get { return m_Viewport; } }
        public PresentationParameters PresentationParameters { get { return m_PP; } }
        public TextureCollection Textures { get { return m_Textures; } }
        public RenderState RenderState { get { return m_RenderState; } }
        public SamplerStateCollection SamplerStates { get { return m_SamplerStates; } }
        public ClipPlaneCollection ClipPlanes { get { return m_ClipPlanes; } }
        public VertexDeclaration VertexDeclaration { get; set; }

        public void Clear(Color color) { }
        public void Clear(ClearOptions options, Color color, float depth, int stencil) { }

        /// <summary>null sets the back buffer again.</summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            // The viewport stays at the back buffer's size, unlike XNA, which sets it to the
            // render target's size when a target is set.
            m_aRenderTargets[renderTargetIndex] = renderTarget;
        }

        public RenderTarget GetRenderTarget(int renderTargetIndex)
        {
            return m_aRenderTargets[renderTargetIndex];
        }

        /// <summary>
        /// Copies nothing: the resolve texture keeps a null Name, so drawing it records "image: "
        /// with no name after it.
        /// </summary>
        public void ResolveBackBuffer(ResolveTexture2D resolveTarget) { }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct { }
    }
    #endregion

    #region Resources
    public abstract class GraphicsResource : IDisposable
    {
        public string Name { get; set; }
        public void Dispose() { }
    }

    public abstract class Texture : GraphicsResource { }

    public class Texture2D : Texture
    {
        private int m_iWidth;
        private int m_iHeight;

        internal Texture2D(string name, int width, int height)
        {
            Name = name;
            m_iWidth = width;
            m_iHeight = height;
        }

        public int Width { get { return m_iWidth; } }
        public int Height { get { return m_iHeight; } }
    }

    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(null, width, height) { }
    }

    public abstract class RenderTarget : GraphicsResource { }

    public class RenderTarget2D : RenderTarget
    {
        private int m_iWidth;
        private int m_iHeight;
        private Texture2D m_Texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            m_iWidth = width;
            m_iHeight = height;
        }

        /// <summary>
        /// The multisample type, quality and usage are dropped; only the size reaches the texture.
        /// </summary>
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format,
                              MultiSampleType multiSampleType, int multiSampleQuality)
            : this(graphicsDevice, width, height, numberLevels, format) { }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format,
                              MultiSampleType multiSampleType, int multiSampleQuality, RenderTargetUsage usage)
            : this(graphicsDevice, width, height, numberLevels, format) { }

        /// <summary>The target's one texture, sized like it and named like it.</summary>
        public Texture2D GetTexture()
        {
            if (m_Texture == null)
                m_Texture = new Texture2D(Name, m_iWidth, m_iHeight);
            m_Texture.Name = Name;
            return m_Texture;
        }
    }
    #endregion

    #region Vertices
    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat,
                             VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex)
        {
            Stream = stream;
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementMethod = elementMethod;
            VertexElementUsage = elementUsage;
            UsageIndex = usageIndex;
        }

        public short Stream { get; }
        public short Offset { get; }
        public VertexElementFormat VertexElementFormat { get; }
        public VertexElementMethod VertexElementMethod { get; }
        public VertexElementUsage VertexElementUsage { get; }
        public byte UsageIndex { get; }
    }

    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position;
            TextureCoordinate = textureCoordinate;
        }

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
        };
    }

    public class VertexDeclaration : GraphicsResource
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { }
    }
    #endregion

    #region Sprites
    public class SpriteFont
    {
        /// <summary>Placeholder metrics: every character is this wide.</summary>
        internal const int CharWidth = 16;

        internal SpriteFont()
        {
            LineSpacing = 32;
        }

        public int LineSpacing { get; set; }

        /// <summary>Width = longest line x CharWidth, height = lines x LineSpacing.</summary>
        public Vector2 MeasureString(string text)
        {
            // For "ab\r\ncde" the lines are "ab\r" and "cde", 2 and 3 long after trimming, so the
            // result is (3 x 16, 2 x 32) = (48, 64); XNA instead adds up each glyph's own width
            // and spacing.
            string[] asLines = text.Split('\n');
            int iLongest = 0;
            foreach (string line in asLines)
                iLongest = Math.Max(iLongest, line.TrimEnd('\r').Length);
            return new Vector2(iLongest * CharWidth, asLines.Length * LineSpacing);
        }
    }

    /// <summary>Draws nothing: records each texture (by Name) and string it is given.</summary>
    public class SpriteBatch : IDisposable
    {
        public SpriteBatch(GraphicsDevice graphicsDevice) { }

        public void Begin() { }
        public void Begin(SpriteBlendMode blendMode) { }
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            FrameLog.Record("image: " + texture.Name);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            FrameLog.Record("image: " + texture.Name);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            FrameLog.Record("text: " + text.Replace("\r", "").Replace("\n", "\\n"));
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation,
                               Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            // Rotation, origin, scale, effects and layer depth are ignored, so the line recorded
            // is the same as for the plain overload.
            DrawString(spriteFont, text, position, color);
        }

        public void End() { }
        public void Dispose() { }
    }
    #endregion

    #region Effects
    public sealed class EffectPass
    {
        internal EffectPass() { }
        public void Begin() { }
        public void End() { }
    }

    public sealed class EffectPassCollection : ReadOnlyCollection<EffectPass>
    {
        internal EffectPassCollection(IList<EffectPass> list) : base(list) { }
    }

    /// <summary>Placeholder technique: one pass.</summary>
    public sealed class EffectTechnique
    {
        private EffectPassCollection m_Passes = new EffectPassCollection(new EffectPass[] { new EffectPass() });
        internal EffectTechnique() { }
        public EffectPassCollection Passes { get { return m_Passes; } }
    }

    /// <summary>Any name gives a technique, made the first time it is asked for.</summary>
    public sealed class EffectTechniqueCollection
    {
        private Dictionary<string, EffectTechnique> m_Techniques = new Dictionary<string, EffectTechnique>();
        internal EffectTechniqueCollection() { }

        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique technique;
                // An unknown name makes and keeps a new one-pass technique, where XNA returns
                // null.
                if (!m_Techniques.TryGetValue(name, out technique))
                {
                    technique = new EffectTechnique();
                    m_Techniques[name] = technique;
                }
                return technique;
            }
        }
    }

    /// <summary>Keeps the last value set.</summary>
    public sealed class EffectParameter
    {
        private object m_Value;
        internal EffectParameter() { }

        public void SetValue(float value) { m_Value = value; }
        public void SetValue(float[] value) { m_Value = value.Clone(); }
        public void SetValue(Vector2[] value) { m_Value = value.Clone(); }
        public void SetValue(Vector3 value) { m_Value = value; }
        public void SetValue(Matrix value) { m_Value = value; }
        public void SetValue(Texture value) { m_Value = value; }

        public float[] GetValueSingleArray(int count)
        {
            // The result always has count entries: stored {1, 2} with count 3 gives {1, 2, 0}; a
            // lone float fills entry 0; an unset parameter, or one holding a vector, matrix or
            // texture, gives all zeros where XNA throws on the type mismatch.
            float[] afValues = new float[count];
            float[] afStored = m_Value as float[];
            if (afStored != null)
                Array.Copy(afStored, afValues, Math.Min(count, afStored.Length));
            else if (m_Value is float && count > 0)
                afValues[0] = (float)m_Value;
            return afValues;
        }
    }

    /// <summary>Any name gives a parameter, made the first time it is asked for.</summary>
    public sealed class EffectParameterCollection
    {
        private Dictionary<string, EffectParameter> m_Parameters = new Dictionary<string, EffectParameter>();
        internal EffectParameterCollection() { }

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                // An unknown name makes and keeps a new parameter, where XNA returns null.
                if (!m_Parameters.TryGetValue(name, out parameter))
                {
                    parameter = new EffectParameter();
                    m_Parameters[name] = parameter;
                }
                return parameter;
            }
        }
    }

    /// <summary>Renders nothing; Begin records `effect: Name`.</summary>
    public class Effect : GraphicsResource
    {
        private EffectTechniqueCollection m_Techniques = new EffectTechniqueCollection();
        private EffectParameterCollection m_Parameters = new EffectParameterCollection();

        internal Effect(string name)
        {
            Name = name;
            CurrentTechnique = new EffectTechnique();
        }

        public EffectTechnique CurrentTechnique { get; set; }
        public EffectTechniqueCollection Techniques { get { return m_Techniques; } }
        public EffectParameterCollection Parameters { get { return m_Parameters; } }

        public void Begin()
        {
            FrameLog.Record("effect: " + Name);
        }

        public void End() { }
    }

    public sealed class BasicDirectionalLight
    {
        internal BasicDirectionalLight() { }
        public bool Enabled { get; set; }
        public Vector3 Direction { get; set; }
        public Vector3 DiffuseColor { get; set; }
    }

    public class BasicEffect : Effect
    {
        private BasicDirectionalLight m_Light0 = new BasicDirectionalLight();
        private BasicDirectionalLight m_Light1 = new BasicDirectionalLight();
        private BasicDirectionalLight m_Light2 = new BasicDirectionalLight();

        internal BasicEffect() : base(null)
        {
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public bool LightingEnabled { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public BasicDirectionalLight DirectionalLight0 { get { return m_Light0; } }
        public BasicDirectionalLight DirectionalLight1 { get { return m_Light1; } }
        public BasicDirectionalLight DirectionalLight2 { get { return m_Light2; } }
    }
    #endregion

    #region Models
    public sealed class ModelBone
    {
        internal ModelBone(string name, int index, ModelBone parent)
        {
            Name = name;
            Index = index;
            Parent = parent;
            Transform = Matrix.Identity;
        }

        public string Name { get; }
        public int Index { get; }
        public ModelBone Parent { get; }
        public Matrix Transform { get; set; }
    }

    public sealed class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> list) : base(list) { }
    }

    public sealed class ModelEffectCollection : ReadOnlyCollection<Effect>
    {
        internal ModelEffectCollection(IList<Effect> list) : base(list) { }
    }

    /// <summary>Draw records `model: asset at (x, y, z)` for each BasicEffect, from its World.</summary>
    public sealed class ModelMesh
    {
        private string m_sModelName;

        internal ModelMesh(string modelName, string name, ModelBone parentBone, ModelEffectCollection effects)
        {
            m_sModelName = modelName;
            Name = name;
            ParentBone = parentBone;
            Effects = effects;
        }

        public string Name { get; }
        public ModelBone ParentBone { get; }
        public ModelEffectCollection Effects { get; }

        public void Draw()
        {
            // Unlike XNA's Draw, no effect is begun and no pass runs, so drawing a mesh logs no
            // "effect:" line; an effect that is not a BasicEffect logs nothing.
            foreach (Effect effect in Effects)
            {
                BasicEffect basicEffect = effect as BasicEffect;
                if (basicEffect != null)
                    FrameLog.Record("model: " + m_sModelName + " at " + FrameLog.Format(basicEffect.World.Translation));
            }
        }
    }

    public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> list) : base(list) { }
    }

    /// <summary>Placeholder model: one root bone ("Root") and one mesh, named after the asset,
    /// with one BasicEffect.</summary>
    public sealed class Model
    {
        internal Model(string assetName)
        {
            ModelBone root = new ModelBone("Root", 0, null);
            Bones = new ModelBoneCollection(new ModelBone[] { root });
            ModelEffectCollection effects = new ModelEffectCollection(new Effect[] { new BasicEffect() });
            Meshes = new ModelMeshCollection(new ModelMesh[] { new ModelMesh(assetName, assetName, root, effects) });
            Root = root;
        }

        public ModelBoneCollection Bones { get; }
        public ModelMeshCollection Meshes { get; }
        public ModelBone Root { get; }

        /// <summary>Each bone's transform times its parent's absolute transform (parents come
        /// first).</summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < Bones.Count; i++)
            {
                ModelBone bone = Bones[i];
                if (bone.Parent == null)
                    destinationBoneTransforms[i] = bone.Transform;
                else
                    destinationBoneTransforms[i] = bone.Transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }
    }
    #endregion
}
