/*
 * Pairs two render targets of equal size and format for ping-pong rendering. Drawing goes into the
 * back buffer exposed as RenderTarget, while Texture reads the front buffer. FlipBuffers swaps the
 * two, so the last result becomes readable and the other target becomes the next drawing surface.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace GCLanvonorLib
{
    public sealed class DoubleRenderTarget2D : IDisposable
    {
        RenderTarget2D _frontBuffer;
        RenderTarget2D _backBuffer;

        public Texture2D Texture { get { return _frontBuffer.GetTexture(); } }
        public RenderTarget2D RenderTarget { get { return _backBuffer; } }

        /// <summary>
        /// Both buffers are created with equal dimensions, so reading the size from the back buffer
        /// matches the front one.
        /// </summary>
        public int Width { get { return this.RenderTarget.Width; } }
        public int Height { get { return this.RenderTarget.Height; } }

        public DoubleRenderTarget2D(GraphicsDevice device,
            int width,
            int height,
            SurfaceFormat format)
        {
            _frontBuffer = new RenderTarget2D(device, width, height, 1, format);
            _backBuffer = new RenderTarget2D(device, width, height, 1, format);
        }

        public void FlipBuffers()
        {
            Aether.Util.Swap<RenderTarget2D>(ref _frontBuffer, ref _backBuffer);
        }

        public void Prepare()
        {
            // Set this RenderTarget as the GraphicsDevice's active render target
            _backBuffer.GraphicsDevice.SetRenderTarget(0, _backBuffer);

            // Clear the color target to black
            _backBuffer.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 1f, 0);

            // Unset the render target
            _backBuffer.GraphicsDevice.SetRenderTarget(0, null);

            // Clearing the back buffer and then flipping leaves a black texture readable through
            // Texture and the old front buffer ready to draw into.
            FlipBuffers();
        }

        public void Dispose()
        {
            _frontBuffer.Dispose();
            _backBuffer.Dispose();
        }
    }
}
