/*
 * Toggle-style menu button drawn from frame texIndex of the "Menu/menu_base" sheet, which is split
 * vertically into texCount equal rows. The first row is the base image, and the second row is
 * blended in while the stretch animation's state is active. An optional caption strip is taken
 * from frame 1. A tap does not click the button directly: it starts the ButtonStretchAnimation,
 * whose own OnClick flips Down, raises this button's OnClick and plays a sound. Update must keep
 * advancing the animation, or the click is never delivered.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using SpriteSheetRuntime;

using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.UI;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Logic;
using RENNONEX.Core.SpriteBatchExt;

namespace RENNONEX.Menu
{
  public class MenuButton2 : Widget2
	{
    public event EventHandler OnClick;
    
	  private SpriteSheet sheet;
    /// <summary>
    /// A hit sets this latch, and it clears only on a frame with no tap. One tap therefore cannot
    /// restart the animation on later frames.
    /// </summary>
    private bool isKeyDown;
    private int texCount, texIndex;
    
    public MenuButtonCaption Caption;

    private ButtonStretchAnimation animation = new ButtonStretchAnimation();
    
    public Rectangle Bounds
    {
      // Width and Height are set in DoLoadContent, so Bounds is empty until content has been
      // loaded.
      get { return new Rectangle((int)Position.X, (int)Position.Y, Width, Height); }
    }
    
    // Enabled
    private bool enabled = true;
    public bool Enabled
    {
      get { return enabled; }
      set
      {
        // Enabled only gates input and dims drawing to 60% alpha. It has no other side effect.
        if (enabled != value)
        {
          enabled = value;
        }
      }
    }
    
    private bool allowDown;
    public bool AllowDown
    {
      get
      {
        return allowDown;
      }
      set
      {
        allowDown = value;
        // The value is mirrored into the animation, which decides how the press is shown.
        animation.AllowDown = value;
      }
    }
    
    private bool down;
    public bool Down
    {
      get
      {
        return down;
      }
      set
      {
        down = value;
        animation.IsDown = value;
      }
    }
    
    public MenuButton2(IWidgetManager manager, IWidget parent,int index,int count)
      : base(manager, parent)
		{
      texCount = count;
      texIndex = index;
      animation.OnClick += animation_OnClick;
		}

    private void animation_OnClick(object sender, EventArgs e)
    {
      DoClick();
    }
    
    protected void DoClick()
    {
      // Down is toggled before OnClick, so handlers see the new value.
      Down = !Down;
      if (OnClick != null)
        OnClick(this, EventArgs.Empty);
      manager.SoundManager.PlaySoundNew("menu_button");
    }
    
    protected bool IntersectWith(Vector2 position)
    {
      // The tap point becomes a 2×2 rectangle so that Rectangle.Intersects can do the hit test.
      Rectangle rect = new Rectangle((int)position.X-1, (int)position.Y-1, 2, 2);
      
      return Bounds.Intersects(rect);
    }
    
    // Widget2 overrides
    
		protected override void DoLoadContent(ContentManager content)
		{
      sheet = content.Load<SpriteSheet>("Menu/menu_base");
      
      Width = sheet.SourceRectangle(texIndex).Width;
      // Example: a frame 200 pixels high with a count of 2 gives rows, and a Height, of 100.
      Height = sheet.SourceRectangle(texIndex).Height / texCount;
		}

    public override void UnLoadContent()
    {
      sheet = null;
      base.UnLoadContent();
    }
    
    protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
    {
      if (Enabled && !animation.Enabled)
      {
        bool hasTap = false;
        Vector2 pos = Vector2.Zero;
        if (gestures.Count > 0)
        {
          // Only the first gesture is examined, and only if it is a Tap.
          if (gestures[0].GestureType == GestureType.Tap)
          {
            hasTap = true;
            // The point is mapped by SpriteBatchExtension.Transform before it is compared with
            // Bounds.
            pos = SpriteBatchExtension.Transform(gestures[0].Position);
          }
        }
        
        if (hasTap)
        {
          if (!isKeyDown && IntersectWith(pos))
          {
            animation.Start();

            isKeyDown = true;
          }
        }
        else
          isKeyDown = false;
      }
    }

    protected override void DoDraw(SpriteBatch spriteBatch, Color color)
    {
      SpriteBatchExtension.Begin(spriteBatch);
      try
      {
        Rectangle rect = sheet.SourceRectangle(texIndex);
        // change height
        rect.Height = Height;
        Rectangle dstRect = Bounds;
        spriteBatch.Draw(sheet.Texture, animation.StretchedRect(dstRect), rect, Enabled ? color : color * 0.6f);
        if (animation.StateEnabled)
        {
          rect.Offset(0, Height);
          spriteBatch.Draw(sheet.Texture, animation.StretchedRect(dstRect), rect, color * animation.StatePosition);
        }
        if (Caption != MenuButtonCaption.None)
        {
          rect = sheet.SourceRectangle(1);
          // Frame 1 holds eight caption rows, and caption value n selects row n-1. Example: with
          // rows 40 pixels high, value 3 starts at y offset 80.
          rect.Height = rect.Height / 8;
          rect.Offset(0, ((int)Caption - 1) * rect.Height);
          spriteBatch.Draw(sheet.Texture, animation.StretchedRect(new Rectangle((int)Position.X,(int)Position.Y,rect.Width,rect.Height)), rect, Enabled ? color : color * 0.6f);
        }
      }
      finally
      {
        spriteBatch.End();
      }
    }
    
    public override void Update(GameTime gameTime)
    {
      // The animation advances here, so its OnClick fires from Update rather than from input
      // handling.
      animation.Update(gameTime);
      base.Update(gameTime);
    }

	}
}
