/*
 * Shows a centred connection-error panel with a retry button, and keeps checking the connection
 * after that button is clicked. A click sets the state to 0 and starts a 2-second timer. Each time
 * the timer runs out, Update checks DeviceInfo.IsOnline. If the device is online, the dialog and
 * its button fade out. If it is still offline after the retries, the dialog returns to idle. The
 * button belongs to this widget, but it is registered with the manager separately and it follows
 * the dialog's fades.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Timer;
using RENNONEX.Core.UI;
using RENNONEX.Core.Info;
using RENNONEX.Core.SpriteBatchExt;

namespace RENNONEX.Menu
{
 /// <summary>
  /// Connection dialog
  /// </summary>
  public class ConnectionDialog : Widget
  {
    private SpriteSheet sheet;
		private SimpleSheetButton button;
    private Vector2 pos;
    private int retry;
    private SimpleTimer timer = new SimpleTimer();
    /// <summary>
    /// -1 is idle and draws frame 1, 0 is checking and draws frame 2, and 1 means the device is
    /// online and fading out. Update acts only on state 0.
    /// </summary>
    private int _state = -1;
    
    public ConnectionDialog(IWidgetManager manager, IWidget parent)
      : base(manager, parent)
    {
      ThreadedLoading = false;
      button = new SimpleSheetButton(manager, this, "Menu/connection_error", 3);
      button.ThreadedLoading = false;
      button.Visible = false;
      button.OnClick += Button_OnClick;
    }
    
    void Button_OnClick(object sender, EventArgs e)
    {
      // Trace: the click sets retry to 0. At 2s the device is offline, so retry becomes 1; at 4s
      // it becomes 2; at 6s the retry limit is hit and the dialog gives up. That makes three
      // checks in about six seconds.
      retry = 0;
      _state = 0;
      timer.Start(TimeSpan.FromSeconds(2));
    }
    
    public override void LoadContent(ContentManager content)
    {
      // pos centres frame 0 on the screen using integer division. The button sits at fixed offsets
      // from that corner, so it stays on the panel at any screen size.
      if (CanLoadContent)
      {
        // set sheet
        sheet = content.Load<SpriteSheet>("Menu/connection_error");
        // set pos
        pos = new Vector2(manager.ScreenRect.Width / 2 - sheet.SourceRectangle(0).Width / 2, 
                          manager.ScreenRect.Height / 2 - sheet.SourceRectangle(0).Height / 2);
        
        // set button               
        button.X = (int)pos.X + 277;
        button.Y = (int)pos.Y + 284;
      }
    }
    
    public override void UnLoadContent()
    {
      sheet = null;
    }
    
    public override void Draw(SpriteBatch spriteBatch)
    {
      SpriteBatchExtension.Begin(spriteBatch);
      try
      {
        spriteBatch.Draw(sheet.Texture, pos, sheet.SourceRectangle(0), FadeColor);
        // The overlay frame and its offset depend on whether a check is running.
        if (_state != 0)
        {
          spriteBatch.Draw(sheet.Texture, pos + new Vector2(77, 122), sheet.SourceRectangle(1), FadeColor);
        }
        else
        {
          spriteBatch.Draw(sheet.Texture, pos + new Vector2(199, 174), sheet.SourceRectangle(2), FadeColor);
        }
      }
      finally
      {
        spriteBatch.End();
      }
    }
    
    public override void Update(GameTime gameTime)
    {
      // The timer is advanced before the switch, so an expiry is handled in the same frame.
      timer.Update(gameTime);
      switch (_state)
      {
        case 0: // update
          {
            if (!timer.Enabled)
            {
              // if no internet
              if (!DeviceInfo.IsOnline)
              {
                if (retry >= 2)
                {
                  _state = -1;
                  // The button goes back to its normal state, and the return skips base.Update for
                  // this frame.
                  button.ButtonState = SimpleButtonState.Normal;
                  return;
                }
                else
                {
                  timer.Start(TimeSpan.FromSeconds(2));
                  retry++;
                }
              }
              else
              {
                // Moving to state 1 stops further checks. The overridden FadeOutTransition fades
                // the button together with the panel.
                _state = 1;
                FadeOutTransition(TimeSpan.FromMilliseconds(100));
              }
            }
          }
          break;
      }
      base.Update(gameTime);
    }
    
    public override void AddedToManager()
    {
      // The button is drawn and updated by the manager, so it must be added and removed together
      // with the dialog.
      manager.AddWidget(button);
    }
    
    public override void RemovedFromManager()
    {
      manager.RemoveWidget(button);
    }
    
    public override void FadeInTransition(TimeSpan time)
    {
      button.FadeInTransition(time);
      base.FadeInTransition(time);
    }
    
    public override void FadeOutTransition(TimeSpan time)
    {
      button.FadeOutTransition(time);
      base.FadeOutTransition(time);
    }
  }
}
