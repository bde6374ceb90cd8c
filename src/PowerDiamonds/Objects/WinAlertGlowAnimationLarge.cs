/*
 * The same fade-in, hold and fade-out border glow as the normal version, using the larger texture
 * pair. Both textures are drawn at their own pixel size from the position rather than stretched to
 * a reel cell. The 20 frames run at 40 frames per second.
 */
using Microsoft.Xna.Framework;
using PowerDiamonds.Reels;
using RENNONEX.Core;
using RENNONEX.Core.SpriteBatchExt;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PowerDiamonds.Objects
{
    public class WinAlertGlowAnimationLarge : SlotAnimation
    {
        /// <summary>
        /// Opacity per frame, indexed directly by animationIndex, so its 20 entries must cover the
        /// frame count.
        /// </summary>
        private static float[] transFrameMap = new float[] 
			{ 	
				0.0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f,
				1.0f, 1.0f, 1.0f, 
				0.8f, 0.7f, 0.6f, 0.5f, 0.4f, 0.3f, 0.2f, 0.1f, 0.0f
			};

        private Texture2D textureA;
        private Texture2D textureB;

        public WinAlertGlowAnimationLarge()
            : base(20, SlotAnimationType.WinalertBorder)
        {
            animationFramesPerSecond = 40;
        }

        public override void LoadContent(ContentManager content)
        {
            textureA = content.Load<Texture2D>("Games/Fruits/Textures/winalertborder1_l");
            textureB = content.Load<Texture2D>("Games/Fruits/Textures/winalertborder2_l");

            isLoaded = true;
        }

        public override void ReleaseContent()
        {
            textureA = null;
            textureB = null;

            base.ReleaseContent();
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, float scale, bool batch)
        {
            if (Enabled && animationIndex >= 0)
            {
                if (batch == true)
                {
                    spriteBatch.Begin();
                }

                try
                {

                //frame index to transparency
                float alpha = transFrameMap[animationIndex];

                // Drawn unscaled at the texture's own size; the scale argument is not used.
                spriteBatch.Draw(textureA, drawPosition, Color.White);

                // The overlay is tinted white times the frame's alpha; for example, frame 3 gives
                // 0.3.
                spriteBatch.Draw(textureB, drawPosition, Color.White * alpha);
				
                }
                finally
                {
                    if (batch == true)
                    {
                        spriteBatch.End();
                    }
                }
            }
        }
    }
}
