/*
 * Provides SlotAnimation subclasses that draw one frame per call, chosen by the inherited
 * animationIndex. SymbolMovieAnimation loads a named sprite sheet and offers four Draw overloads
 * that differ in how scale, tint, cropping and destination are applied. WinAlertGlowAnimation and
 * its large variant draw a fixed border texture with a second texture faded over it through a
 * 20-entry opacity table. Every Draw begins and ends its own sprite batch only when batch is true,
 * and otherwise relies on the caller's open batch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.SpriteBatchExt;

namespace SevensUp.Objects
{
  public class SymbolMovieAnimation : SlotAnimation
  {
    /// <summary>
    /// Internal, so Clone can hand the same loaded sheet to the copy.
    /// </summary>
    internal SpriteSheetRuntime.SpriteSheet sheet;
    string sheetName;
    public bool BlendAdditive = false;

    protected virtual Color Color => Color.White;

    public SymbolMovieAnimation(string sheetName, int frameCount, int fps, SlotAnimationType slotanitype) : base(frameCount, slotanitype)
    {
      this.sheetName = sheetName;
      // The frame count goes to the base constructor, while the playback rate is stored in the
      // inherited field.
      animationFramesPerSecond = fps;
    }

    public override void LoadContent(ContentManager content)
    {
      sheet = content.Load<SpriteSheetRuntime.SpriteSheet>(sheetName);
      // Width and Height are taken from frame 0 of the sheet.
      Width = sheet.SourceRectangle(0).Width;
      Height = sheet.SourceRectangle(0).Height;
      // Marking the animation loaded stops AnimationPlayer's load paths from loading it again.
      isLoaded = true;
    }

    public override void ReleaseContent()
    {
      if (sheet != null)
      {
        // Only drops this reference. The ContentManager that loaded the sheet still owns the
        // asset.
        sheet = null;
      }
      base.ReleaseContent();
    }

    public SymbolMovieAnimation Clone()
    {
      // The clone shares the sheet and is marked loaded without calling LoadContent. Fields not
      // set here keep their constructor defaults.
      SymbolMovieAnimation clone = new SymbolMovieAnimation(sheetName, animationFrameCount, animationFramesPerSecond, SlotAniType);
      clone.sheet = sheet;
      clone.Width = Width;
      clone.Height = Height;
      clone.isLoaded = true;
      return clone;
    }

    public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, float scale, bool batch)
    {
      // Nothing is drawn while loopwait is enabled, or before a frame is chosen (animationIndex
      // below 0).
      if (loopwait.Enabled)
      {
        return;
      }
      if (Enabled && (animationIndex >= 0))
      {
        Vector2 position = drawPosition;
        position.X += DrawOffsetX;
        position.Y += DrawOffsetY;
        // Only this overload chooses a blend state. The other overloads begin with
        // SpriteBatchExtension's default.
        if (batch)
        {
          // Diamond explosions looks better with additive blending
          SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendAdditive ? BlendState.Additive : BlendState.AlphaBlend);
        }
        try
        {
          // Uses the scale argument, while the other overloads use the inherited Scale property.
          spriteBatch.Draw(sheet.Texture, position + scaleOffset, sheet.SourceRectangle(animationIndex), Color, Rotation, Vector2.Zero, scale, SpriteEffects.None, 0);
        }
        finally
        {
          if (batch)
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
      if (Enabled && (animationIndex >= 0))
      {
        Vector2 position = drawPosition;
        position.X += DrawOffsetX;
        position.Y += DrawOffsetY;
        if (batch)
        {
          SpriteBatchExtension.Begin(spriteBatch);
        }
        try
        {
          // Tints with the caller's fadeColor instead of the Color property, so the frame can fade
          // with its parent.
          spriteBatch.Draw(sheet.Texture, position + scaleOffset, sheet.SourceRectangle(animationIndex), fadeColor, Rotation, Vector2.Zero, Scale, SpriteEffects.None, 0);
        }
        finally
        {
          if (batch)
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
      if (Enabled && (animationIndex >= 0))
      {
        if (batch)
        {
          SpriteBatchExtension.Begin(spriteBatch);
        }
        try
        {
          // use the height of the source rect but the width of the sheet
          Rectangle sheetRect = sheet.SourceRectangle(animationIndex);
          // Keeps the frame's X, Y and Width but takes only the Height, cropping the bottom. For
          // example, a 200-pixel frame with a 120-pixel srcRect drops the lowest 80 rows. This
          // overload also skips DrawOffsetX and DrawOffsetY.
          sheetRect.Height = srcRect.Height;
          spriteBatch.Draw(sheet.Texture, drawPosition + scaleOffset, sheetRect, fadeColor, Rotation, Vector2.Zero, Scale, SpriteEffects.None, 0);
        }
        finally
        {
          if (batch)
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
      if (Enabled && (animationIndex >= 0))
      {
        if (batch)
        {
          SpriteBatchExtension.Begin(spriteBatch);
        }
        try
        {
          // Stretches the frame to fill destRect, with no offset, rotation or scale.
          spriteBatch.Draw(sheet.Texture, destRect, sheet.SourceRectangle(animationIndex), fadeColor);
        }
        finally
        {
          if (batch)
          {
            spriteBatch.End();
          }
        }
      }
    }
  }

  public class WinAlertGlowAnimation : SlotAnimation
  {
    Texture2D textureA;
    Texture2D textureB;

    /// <summary>
    /// Holds one opacity per frame for 20 frames. It ramps from 0 to 0.7, holds 1.0 for three
    /// frames, then falls back to 0.
    /// </summary>
    static float[] transFrameMap = new float[] { 0.0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 1.0f, 1.0f, 1.0f, 0.8f, 0.7f, 0.6f, 0.5f, 0.4f, 0.3f, 0.2f, 0.1f, 0.0f };

    public WinAlertGlowAnimation() : base(20, SlotAnimationType.WinalertBorder)
    {
      // Twenty frames at 40 per second give a half-second glow cycle.
      animationFramesPerSecond = 40;
    }

    public override void LoadContent(ContentManager content)
    {
      textureA = content.Load<Texture2D>("Games/Fruits/Textures/winalertborder1");
      textureB = content.Load<Texture2D>("Games/Fruits/Textures/winalertborder2");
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
      // we need to use the new frame based opacity method to fade
      if (Enabled && (animationIndex >= 0))
      {
        if (batch)
        {
          SpriteBatchExtension.Begin(spriteBatch);
        }
        try
        {
          // These Draw methods don't check loopwait. The glow follows animationIndex alone.
          float opacity = transFrameMap[animationIndex];

          spriteBatch.Draw(textureA, new Rectangle((int)drawPosition.X, (int)drawPosition.Y, SevensUp.Reels.ReelInfo.Width, SevensUp.Reels.ReelInfo.Height), Color.White);
          // The plain border is drawn at full strength and the glow texture over it at the table's
          // opacity, both stretched to one reel cell.
          spriteBatch.Draw(textureB, new Rectangle((int)drawPosition.X, (int)drawPosition.Y, SevensUp.Reels.ReelInfo.Width, SevensUp.Reels.ReelInfo.Height), Color.White * opacity);
        }
        finally
        {
          if (batch)
          {
            spriteBatch.End();
          }
        }
      }
    }
  }

  public class WinAlertGlowAnimationLarge : SlotAnimation
  {
    Texture2D textureA;
    Texture2D textureB;

    static float[] transFrameMap = new float[] { 0.0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 1.0f, 1.0f, 1.0f, 0.8f, 0.7f, 0.6f, 0.5f, 0.4f, 0.3f, 0.2f, 0.1f, 0.0f };

    public WinAlertGlowAnimationLarge() : base(20, SlotAnimationType.WinalertBorder)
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
      // we need to use the new frame based opacity method to fade
      if (Enabled && (animationIndex >= 0))
      {
        if (batch)
        {
          SpriteBatchExtension.Begin(spriteBatch);
        }
        try
        {
          float opacity = transFrameMap[animationIndex];

          // Unlike the smaller border, both textures are drawn at their native size without
          // stretching.
          spriteBatch.Draw(textureA, drawPosition, Color.White);
          spriteBatch.Draw(textureB, drawPosition, Color.White * opacity);
        }
        finally
        {
          if (batch)
          {
            spriteBatch.End();
          }
        }
      }
    }

  }
}
