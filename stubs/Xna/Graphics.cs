// Stand-in for the XNA 3.1 graphics members that MonoGame 3.8 lacks: the device's RenderState,
// SetRenderTarget(index, target), GetTexture(), the 3.1 constructors of RenderTarget2D,
// VertexBuffer, IndexBuffer and VertexDeclaration, vertex streams, SpriteBlendMode and
// SaveStateMode, PrimitiveType.TriangleFan and the multisample settings. Each hands on to
// MonoGame's own state objects and resources.
extern alias MonoGame;

using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MG = MonoGame::Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum MultiSampleType
    {
        None = 0,
        NonMaskable = 1,
        TwoSamples = 2,
        FourSamples = 4,
        EightSamples = 8,
        SixteenSamples = 16
    }

    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }

    public enum SaveStateMode
    {
        None,
        SaveState
    }

    /// <summary>
    /// XNA 3.1's render states, kept per device: each change builds the matching MonoGame blend,
    /// depth or rasterizer state and sets it on the device. Alpha testing has no device state in
    /// MonoGame; its settings are kept.
    /// </summary>
    public class RenderState
    {
        private static readonly ConditionalWeakTable<GraphicsDevice, RenderState> s_states = new ConditionalWeakTable<GraphicsDevice, RenderState>();

        private readonly GraphicsDevice _device;
        private bool _alphaBlendEnable;
        private Blend _sourceBlend = Blend.One;
        private Blend _destinationBlend = Blend.Zero;
        private Blend _alphaSourceBlend = Blend.One;
        private Blend _alphaDestinationBlend = Blend.Zero;
        private bool _depthBufferEnable = true;
        private bool _depthBufferWriteEnable = true;
        private CullMode _cullMode = CullMode.CullCounterClockwiseFace;
        private FillMode _fillMode = FillMode.Solid;

        private RenderState(GraphicsDevice device)
        {
            _device = device;
        }

        internal static RenderState For(GraphicsDevice device)
        {
            return s_states.GetValue(device, d => new RenderState(d));
        }

        /// <summary>
        /// These settings are only stored, so enabling the alpha test discards no pixels, unlike
        /// XNA 3.1, which dropped pixels that failed the comparison with ReferenceAlpha.
        /// </summary>
        public bool AlphaTestEnable { get; set; }
        public CompareFunction AlphaFunction { get; set; } = CompareFunction.Always;
        public int ReferenceAlpha { get; set; }

        /// <summary>
        /// Getters give the last value set here, not the device's state, so states that SpriteBatch
        /// sets are not seen, unlike XNA 3.1, whose getters read the device.
        /// </summary>
        public bool AlphaBlendEnable { get { return _alphaBlendEnable; } set { _alphaBlendEnable = value; ApplyBlend(); } }
        public Blend SourceBlend { get { return _sourceBlend; } set { _sourceBlend = value; ApplyBlend(); } }
        public Blend DestinationBlend { get { return _destinationBlend; } set { _destinationBlend = value; ApplyBlend(); } }
        public Blend AlphaSourceBlend { get { return _alphaSourceBlend; } set { _alphaSourceBlend = value; ApplyBlend(); } }
        public Blend AlphaDestinationBlend { get { return _alphaDestinationBlend; } set { _alphaDestinationBlend = value; ApplyBlend(); } }
        public bool DepthBufferEnable { get { return _depthBufferEnable; } set { _depthBufferEnable = value; ApplyDepth(); } }
        public bool DepthBufferWriteEnable { get { return _depthBufferWriteEnable; } set { _depthBufferWriteEnable = value; ApplyDepth(); } }
        public CullMode CullMode { get { return _cullMode; } set { _cullMode = value; ApplyRasterizer(); } }
        public FillMode FillMode { get { return _fillMode; } set { _fillMode = value; ApplyRasterizer(); } }

        private readonly Dictionary<(Blend, Blend, Blend, Blend), BlendState> _blendStates = new Dictionary<(Blend, Blend, Blend, Blend), BlendState>();
        private readonly Dictionary<(bool, bool), DepthStencilState> _depthStates = new Dictionary<(bool, bool), DepthStencilState>();
        private readonly Dictionary<(CullMode, FillMode), RasterizerState> _rasterizerStates = new Dictionary<(CullMode, FillMode), RasterizerState>();

        private void ApplyBlend()
        {
            if (!_alphaBlendEnable)
            {
                _device.BlendState = BlendState.Opaque;
                return;
            }
            // Alpha always blends with AlphaSourceBlend and AlphaDestinationBlend, which start at
            // One and Zero, unlike XNA 3.1, which used SourceBlend and DestinationBlend for alpha
            // unless SeparateAlphaBlendEnabled was set.
            var key = (_sourceBlend, _destinationBlend, _alphaSourceBlend, _alphaDestinationBlend);
            if (!_blendStates.TryGetValue(key, out BlendState state))
            {
                state = new BlendState
                {
                    ColorSourceBlend = _sourceBlend,
                    ColorDestinationBlend = _destinationBlend,
                    AlphaSourceBlend = _alphaSourceBlend,
                    AlphaDestinationBlend = _alphaDestinationBlend
                };
                _blendStates[key] = state;
            }
            _device.BlendState = state;
        }

        private void ApplyDepth()
        {
            var key = (_depthBufferEnable, _depthBufferWriteEnable);
            if (!_depthStates.TryGetValue(key, out DepthStencilState state))
            {
                state = new DepthStencilState { DepthBufferEnable = _depthBufferEnable, DepthBufferWriteEnable = _depthBufferWriteEnable };
                _depthStates[key] = state;
            }
            _device.DepthStencilState = state;
        }

        private void ApplyRasterizer()
        {
            var key = (_cullMode, _fillMode);
            if (!_rasterizerStates.TryGetValue(key, out RasterizerState state))
            {
                state = new RasterizerState { CullMode = _cullMode, FillMode = _fillMode };
                _rasterizerStates[key] = state;
            }
            _device.RasterizerState = state;
        }
    }

    /// <summary>
    /// XNA 3.1's vertex stream: SetSource binds the buffer, read with the device's current vertex
    /// declaration when that differs from the one the buffer was made with.
    /// </summary>
    public class VertexStream
    {
        private static readonly ConditionalWeakTable<MG.VertexBuffer, MG.VertexBuffer> s_retyped = new ConditionalWeakTable<MG.VertexBuffer, MG.VertexBuffer>();
        private readonly GraphicsDevice _device;

        internal VertexStream(GraphicsDevice device)
        {
            _device = device;
        }

        public void SetSource(MG.VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
            MG.VertexDeclaration declaration = GraphicsStandIn.CurrentDeclaration(_device);
            if (declaration != null && declaration.VertexStride == vertexStride
                && vertexBuffer.VertexDeclaration.VertexStride != vertexStride)
            {
                // The copy is made once per buffer and kept, so data set on the buffer later is
                // not drawn, unlike XNA 3.1, which read the buffer at each draw.
                vertexBuffer = s_retyped.GetValue(vertexBuffer, source =>
                {
                    byte[] bytes = new byte[source.VertexCount * source.VertexDeclaration.VertexStride];
                    source.GetData(bytes);
                    var retyped = new MG.VertexBuffer(_device, declaration, bytes.Length / vertexStride, BufferUsage.None);
                    retyped.SetData(bytes);
                    return retyped;
                });
            }
            _device.SetVertexBuffer(vertexBuffer, offsetInBytes / vertexStride);
        }
    }

    public class VertexStreamCollection
    {
        private readonly VertexStream _stream;

        internal VertexStreamCollection(GraphicsDevice device)
        {
            _stream = new VertexStream(device);
        }

        /// <summary>MonoGame binds one stream here, so every index names it.</summary>
        public VertexStream this[int index]
        {
            get { return _stream; }
        }
    }

    public class RenderTarget2D : MG.RenderTarget2D
    {
        /// <summary>
        /// XNA 3.1 drew into targets with the device's depth buffer and kept their contents
        /// between uses; MonoGame's target gets a depth buffer of its own and keeps its contents.
        /// </summary>
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
            : base(graphicsDevice, width, height, numberLevels > 1, format, DepthFormat.Depth24, (int)multiSampleType, RenderTargetUsage.PreserveContents)
        {
        }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : this(graphicsDevice, width, height, numberLevels, format, MultiSampleType.None, 0)
        {
        }

        public Texture2D GetTexture()
        {
            return this;
        }
    }

    public class VertexDeclaration : MG.VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
            : base(elements)
        {
        }

        /// <summary>
        /// The stream argument is ignored and the whole declaration's stride is given, unlike XNA
        /// 3.1, which counted only the elements of that stream.
        /// </summary>
        public int GetVertexStrideSize(int stream)
        {
            return VertexStride;
        }
    }

    /// <summary>
    /// XNA 3.1's untyped vertex buffer: its bytes take their layout from the declaration set on
    /// the device when it is bound.
    /// </summary>
    public class VertexBuffer : MG.VertexBuffer
    {
        private static readonly MG.VertexDeclaration s_bytes = new MG.VertexDeclaration(new VertexElement(0, VertexElementFormat.Byte4, VertexElementUsage.Color, 0));

        /// <summary>
        /// A size not divisible by 4 is rounded down: 30 bytes gives 7 vertices and a SizeInBytes
        /// of 28, where XNA 3.1 kept 30.
        /// </summary>
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
            : base(graphicsDevice, s_bytes, sizeInBytes / 4, usage)
        {
        }

        public int SizeInBytes
        {
            get { return VertexCount * VertexDeclaration.VertexStride; }
        }
    }

    public class IndexBuffer : MG.IndexBuffer
    {
        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage, IndexElementSize elementSize)
            : base(graphicsDevice, elementSize, sizeInBytes / (elementSize == IndexElementSize.SixteenBits ? 2 : 4), usage)
        {
        }

        public int SizeInBytes
        {
            get { return IndexCount * (IndexElementSize == IndexElementSize.SixteenBits ? 2 : 4); }
        }
    }

    public static class GraphicsStandIn
    {
        private class DeviceData
        {
            public MG.VertexDeclaration Declaration;
            public VertexStreamCollection Vertices;
        }

        private static readonly ConditionalWeakTable<GraphicsDevice, DeviceData> s_data = new ConditionalWeakTable<GraphicsDevice, DeviceData>();

        internal static MG.VertexDeclaration CurrentDeclaration(GraphicsDevice device)
        {
            return s_data.GetOrCreateValue(device).Declaration;
        }

        extension(GraphicsDevice device)
        {
            public RenderState RenderState
            {
                get { return RenderState.For(device); }
            }

            public MG.VertexDeclaration VertexDeclaration
            {
                get { return s_data.GetOrCreateValue(device).Declaration; }
                set { s_data.GetOrCreateValue(device).Declaration = value; }
            }

            public VertexStreamCollection Vertices
            {
                get
                {
                    DeviceData data = s_data.GetOrCreateValue(device);
                    return data.Vertices ??= new VertexStreamCollection(device);
                }
            }

            /// <summary>
            /// MonoGame has one colour target slot here; a null target draws to the back buffer.
            /// </summary>
            public void SetRenderTarget(int renderTargetIndex, MG.RenderTarget2D renderTarget)
            {
                // The index is ignored, so a target set at index 1 replaces the one at index 0,
                // unlike XNA 3.1, which kept a target for each index.
                device.SetRenderTarget(renderTarget);
            }
        }

        extension(PresentationParameters presentationParameters)
        {
            public MultiSampleType MultiSampleType
            {
                get { return (MultiSampleType)presentationParameters.MultiSampleCount; }
            }

            public int MultiSampleQuality
            {
                // A fixed 0 in this stub, unlike XNA 3.1, which gave the quality set on the
                // parameters.
                get { return 0; }
            }
        }

        extension(SpriteBatch spriteBatch)
        {
            public void Begin(SpriteBlendMode blendMode)
            {
                spriteBatch.Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None);
            }

            /// <summary>
            /// XNA 3.1's alpha blending took colours that were not premultiplied.
            /// </summary>
            public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
            {
                // stateMode is ignored, so SaveState puts back no device states at End, unlike XNA
                // 3.1, which restored them.
                BlendState blend = blendMode == SpriteBlendMode.None ? BlendState.Opaque
                    : blendMode == SpriteBlendMode.Additive ? BlendState.Additive : BlendState.NonPremultiplied;
                spriteBatch.Begin(sortMode, blend);
            }
        }

        /// <summary>
        /// MonoGame has no triangle fans; a four-vertex fan, as the billboards draw, is taken as a
        /// strip.
        /// </summary>
        extension(PrimitiveType)
        {
            public static PrimitiveType TriangleFan
            {
                get { return PrimitiveType.TriangleStrip; }
            }
        }

        extension(VertexPositionColor)
        {
            public static VertexElement[] VertexElements
            {
                get { return VertexPositionColor.VertexDeclaration.GetVertexElements(); }
            }

            public static int SizeInBytes
            {
                get { return VertexPositionColor.VertexDeclaration.VertexStride; }
            }
        }

    }

    /// <summary>
    /// A class of its own, since both vertex types name a static VertexElements.
    /// </summary>
    public static class VertexPositionNormalTextureStandIn
    {
        extension(VertexPositionNormalTexture)
        {
            public static VertexElement[] VertexElements
            {
                get { return VertexPositionNormalTexture.VertexDeclaration.GetVertexElements(); }
            }
        }
    }
}

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// XNA 3.1's device manager started with an 800x600 back buffer; MonoGame's starts at
    /// 800x480.
    /// </summary>
    public class GraphicsDeviceManager : MonoGame::Microsoft.Xna.Framework.GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
            : base(game)
        {
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
        }
    }
}
