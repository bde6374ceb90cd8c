using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNONEX.Core.SpriteBatchExt
{
    /// <summary>
    /// Resolution independent rendering: the widgets are laid out on a virtual screen
    /// of 1422x800 which Begin scales onto the back buffer. Transform maps a touch point
    /// on the back buffer back onto the virtual screen.
    /// </summary>
    public static class SpriteBatchExtension
    {
        private const int VirtualWidth = 1422;
        private const int VirtualHeight = 800;

        private static GraphicsDevice device;

        /// <summary>
        /// Switched off while rendering into render targets (PostRender).
        /// </summary>
        public static bool Enabled = true;

        public static Rectangle ScreenRect
        {
            get { return new Rectangle(0, 0, VirtualWidth, VirtualHeight); }
        }

        private static Vector2 ScreenScale
        {
            get
            {
                // Until a Begin has captured a device, the scale is one, so Transform returns
                // points unchanged.
                if (device == null)
                    return Vector2.One;

                PresentationParameters pp = device.PresentationParameters;
                // X and Y scale separately, so a back buffer of another aspect ratio stretches the
                // virtual screen. A 2844x1600 back buffer gives a scale of (2, 2).
                return new Vector2((float)pp.BackBufferWidth / VirtualWidth, (float)pp.BackBufferHeight / VirtualHeight);
            }
        }

        private static Matrix ScaleMatrix(SpriteBatch spriteBatch)
        {
            // Captured even when disabled, so Transform and ResetViewPort work on the device of
            // the last Begin.
            device = spriteBatch.GraphicsDevice;

            if (!Enabled)
                return Matrix.Identity;

            Vector2 scale = ScreenScale;
            return Matrix.CreateScale(scale.X, scale.Y, 1.0f);
        }

        public static void Begin(this SpriteBatch spriteBatch)
        {
            Begin(spriteBatch, SpriteSortMode.Deferred, null, null, null, null);
        }

        public static void Begin(this SpriteBatch spriteBatch, SpriteSortMode sortMode, BlendState blendState)
        {
            Begin(spriteBatch, sortMode, blendState, null, null, null);
        }

        public static void Begin(this SpriteBatch spriteBatch, SpriteSortMode sortMode, BlendState blendState,
            SamplerState samplerState, DepthStencilState depthStencilState, RasterizerState rasterizerState)
        {
            spriteBatch.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState, null, ScaleMatrix(spriteBatch));
        }

        /// <summary>
        /// Sets the viewport back onto the whole back buffer (after render targets).
        /// </summary>
        public static void ResetViewPort()
        {
            // Does nothing until a Begin has captured the device.
            if (device != null)
                device.Viewport = new Viewport(0, 0, device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight);
        }

        /// <summary>
        /// Maps a touch point on the back buffer onto the virtual screen.
        /// </summary>
        public static Vector2 Transform(this Vector2 position)
        {
            Vector2 scale = ScreenScale;
            // Divides by the Begin scale: with (2, 2), a touch at (1422, 800) lands on (711, 400).
            return new Vector2(position.X / scale.X, position.Y / scale.Y);
        }
    }
}
