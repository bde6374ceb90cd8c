/*
 * Plays a slot animation from a sprite sheet, with one source rectangle per frame. It offers four
 * ways to draw the current frame: scaled at a position, tinted, cropped to a height, or stretched
 * into a rectangle. LoadContent must run before any Draw, because it provides the sheet and the
 * frame size that Scale's offset depends on. Every draw is skipped while the base class pauses
 * between loops and while disabled, and with batch set each one wraps its drawing in its own Begin
 * and End.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SpriteSheetRuntime;
using RENNONEX.Core;
using RENNONEX.Core.SpriteBatchExt;

namespace PowerDiamonds.Objects
{
    public class SymbolMovieAnimation : SlotAnimation
    {
        internal SpriteSheet sheet;
        private string sheetName = null;

        /// <summary>
        /// Chooses additive instead of alpha blending, and only in the first Draw overload.
        /// </summary>
        public bool BlendAdditive = false;

        /// <summary>
        /// The tint used by the first Draw overload; subclasses may override it.
        /// </summary>
        protected virtual Color Color
        {
            get
            {
                return Color.White;
            }
        }

        public SymbolMovieAnimation(string sheetName, int frameCount, int fps, SlotAnimationType slotanitype)
            : base(frameCount, slotanitype)
        {   
            this.sheetName = sheetName;
            // Replaces the base default of 12.
            animationFramesPerSecond = fps;
        }

        public override void LoadContent(ContentManager content)
        {
            sheet = content.Load<SpriteSheet>(sheetName); 

            // Frame 0's size stands for every frame and feeds Scale's centring offset.
            Width = sheet.SourceRectangle(0).Width;
            Height = sheet.SourceRectangle(0).Height;

            isLoaded = true;
        }

        public override void ReleaseContent()
        {
            if (sheet != null)
            {
                sheet = null;
            }

            base.ReleaseContent();
        }

        public SymbolMovieAnimation Clone()
        {
            // The copy shares the loaded sheet and size. It starts with default offsets, Scale,
            // StartIndex, LoopAt, delays, Type and BlendAdditive, and it has no OnFinished
            // handlers.
            SymbolMovieAnimation animation = 
                new SymbolMovieAnimation(sheetName, animationFrameCount, animationFramesPerSecond, SlotAniType);

            animation.sheet = sheet;
            animation.Width = Width;
            animation.Height = Height;

            animation.isLoaded = true;

            return animation;
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, float scale, bool batch)
        {
            // Hides the sprite during the pause between loops.
            if (loopwait.Enabled)
            {
                return;
            }

            if (Enabled && animationIndex >= 0)
            {
                Vector2 drawPos = drawPosition;
                drawPos.X += DrawOffsetX;
                drawPos.Y += DrawOffsetY;

                // With batch false, the caller must already have begun the sprite batch.
                if (batch == true)
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendAdditive ? BlendState.Additive : BlendState.AlphaBlend);
                }

                try
                {
                    // The size comes from the scale argument, while the position shift comes from
                    // scaleOffset, which was computed from the Scale property.
                    spriteBatch.Draw(sheet.Texture,
                                     drawPos + scaleOffset,
                                     sheet.SourceRectangle(animationIndex),
                                     Color,
                                     Rotation,
                                     Vector2.Zero,
                                     scale,
                                     SpriteEffects.None,
                                     0.0f);
                }
                finally
                {
                    // End runs in finally, so a draw that throws does not leave the batch open.
                    if (batch == true)
                    {
                        spriteBatch.End();
                    }
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, Color fadeColor, bool batch)
        {
            if (loopwait.Enabled)
            {
                return;
            }

            if (Enabled && animationIndex >= 0)
            {
                Vector2 drawPos = drawPosition;
                drawPos.X += DrawOffsetX;
                drawPos.Y += DrawOffsetY;

                if (batch == true)
                {
                    // Uses the default Begin settings, so BlendAdditive has no effect here.
                    spriteBatch.Begin();
                }

                try
                {
                    // The tint comes from fadeColor and the size from the Scale property.
                    spriteBatch.Draw(sheet.Texture,
                                     drawPos + scaleOffset,
                                     sheet.SourceRectangle(animationIndex),
                                     fadeColor,
                                     Rotation,
                                     Vector2.Zero,
                                     Scale,
                                     SpriteEffects.None,
                                     0.0f);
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

        public void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, Rectangle srcRect, Color fadeColor, bool batch)
        {
            if (loopwait.Enabled)
            {
                return;
            }

            if (Enabled && animationIndex >= 0)
            {
                if (batch == true)
                {
                    spriteBatch.Begin();
                }

                try
                {
                    // Keeps the frame's x, y and width but cuts its height: an 80-pixel frame with
                    // srcRect.Height 30 shows its top 30 rows. DrawOffsetX and DrawOffsetY are not
                    // applied here.
                    Rectangle rect = sheet.SourceRectangle(animationIndex);
                    rect.Height = srcRect.Height;

                    spriteBatch.Draw(sheet.Texture,
                                     drawPosition + scaleOffset,
                                     rect,
                                     fadeColor,
                                     Rotation,
                                     Vector2.Zero,
                                     Scale,
                                     SpriteEffects.None,
                                     0.0f);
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

        public void Draw(SpriteBatch spriteBatch, Rectangle destRect, Color fadeColor, bool batch)
        {
            if (loopwait.Enabled)
            {
                return;
            }

            if (Enabled && animationIndex >= 0)
            {
                if (batch == true)
                {
                    spriteBatch.Begin();
                }

                try
                {
                    // Stretches the whole frame into destRect; offsets, scale and rotation are not
                    // used.
                    spriteBatch.Draw(sheet.Texture,
                                     destRect,                                     
                                     sheet.SourceRectangle(animationIndex),
                                     fadeColor);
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
