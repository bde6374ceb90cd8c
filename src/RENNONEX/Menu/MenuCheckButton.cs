/*
 * Check-style menu button drawn from frame texIndex of "Menu/menu_base", which is split
 * horizontally into texCount equal columns. Unchecked uses column 0, and checked starts two
 * columns further right. While the stretch animation's state is active, the column to the right of
 * the current one is blended in. A tap inside Bounds starts the animation, whose OnClick raises
 * this button's OnClick. Clicking never changes Checked, so callers must set it themselves.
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
using RENNONEX.Core.SpriteBatchExt;

namespace RENNONEX.Menu
{
  public class MenuCheckButton : Widget2
	{
    public event EventHandler OnClick;
    
	  private SpriteSheet sheet;
    private bool isKeyDown;
    private int texCount, texIndex;
    
    /// <summary>
    /// Checked is read only by DoDraw, to choose the column pair.
    /// </summary>
    public bool Checked;
    
    private ButtonStretchAnimation animation = new ButtonStretchAnimation();
    
    public Rectangle Bounds
    {
      get { return new Rectangle((int)Position.X, (int)Position.Y, Width, Height); }
    }
    
    // Enabled
    private bool enabled = true;
    public bool Enabled
    {
      get { return enabled; }
      set
      {
        if (enabled != value)
        {
          enabled = value;
        }
      }
    }
    
		public MenuCheckButton(IWidgetManager manager, IWidget parent,int index,int count)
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
      // Unlike a toggle, nothing is flipped here. The handler decides what Checked should become.
      if (OnClick != null)
        OnClick(this, EventArgs.Empty);
      manager.SoundManager.PlaySoundNew("menu_button");
    }
    
    protected bool IntersectWith(Vector2 position)
    {
      Rectangle rect = new Rectangle((int)position.X-1, (int)position.Y-1, 2, 2);
      
      return Bounds.Intersects(rect);
    }
    
    // Widget2 overrides
    
		protected override void DoLoadContent(ContentManager content)
		{
      sheet = content.Load<SpriteSheet>("Menu/menu_base");
      
      // Example: a frame 400 pixels wide with a count of 4 gives columns, and a Width, of 100.
      Width = sheet.SourceRectangle(texIndex).Width / texCount;
      Height = sheet.SourceRectangle(texIndex).Height;
		}

    public override void UnLoadContent()
    {
      sheet = null;
      base.UnLoadContent();
    }
    
    protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
    {
      // Taps are ignored while the button is disabled or the animation is running, so a press
      // cannot be queued twice.
      if (Enabled && !animation.Enabled)
      {
        bool hasTap = false;
        Vector2 pos = Vector2.Zero;
        if (gestures.Count > 0)
        {
          if (gestures[0].GestureType == GestureType.Tap)
          {
            hasTap = true;
            pos = SpriteBatchExtension.Transform(gestures[0].Position);
          }
        }
        
        if (hasTap)
        {
          // The latch keeps a tap from starting the animation again until a frame arrives without
          // a tap.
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
    
    public override void Update(GameTime gameTime)
    {
      // The animation must advance every frame so that its click and its stretch are delivered.
      animation.Update(gameTime);
      base.Update(gameTime);
    }

    protected override void DoDraw(SpriteBatch spriteBatch, Color color)
    {
      SpriteBatchExtension.Begin(spriteBatch);
      try
      {
        Rectangle rect = sheet.SourceRectangle(texIndex);
        rect.Width = Width;
        if (Checked)
          rect.Offset(rect.Width * 2, 0);
        spriteBatch.Draw(sheet.Texture, animation.StretchedRect(Bounds), rect, Enabled ? color : color * 0.6f);
        if (animation.StateEnabled)
        {
          rect.Offset(rect.Width, 0);
          // When the button is disabled, the overlay is drawn at a fixed 60% alpha instead of the
          // animation's StatePosition.
          spriteBatch.Draw(sheet.Texture, animation.StretchedRect(Bounds), rect, Enabled ? color * animation.StatePosition : color * 0.6f);
        }
      }
      finally
      {
        spriteBatch.End();
      }
    }

	}
}
