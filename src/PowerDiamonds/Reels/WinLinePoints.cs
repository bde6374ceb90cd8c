/*
 * Draws the pay-line number markers on both sides of the reels: 20 sprites taken from a 10-frame
 * vertical strip, one frame per line. A marker is drawn at 30% of FadeColor when its line is
 * disabled or when Enabled is false for the whole widget. Per-line flags are indexed by line
 * number - 1; WinLines passes PayLine.Line - 1 to SwitchEnabled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using PowerDiamonds.Logic;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Animation;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;

namespace PowerDiamonds.Reels
{
  public class WinLinePoints:Widget
  {
    private Texture2D texture;

    /// <summary>
    /// Frame i starts at y = i * 36 in the strip; for example, frame 3 starts at y = 108.
    /// </summary>
    private Rectangle[] srcRects = new Rectangle[10];

    /// <summary>
    /// Entries 0 to 9 are the left markers and 10 to 19 the right ones. Both sides share frames and
    /// enabled flags.
    /// </summary>
    private Vector2[] drawPositions = new Vector2[20];

    private const int itemWidth = 44;

    private const int itemHeight = 36;

    private const int leftX  = 6;

    private const int rightX = 1230;

    private bool[] enabled = new bool[10];

    public bool Enabled = true;


    public WinLinePoints(IWidgetManager manager, IWidget parent)
      : base(manager, parent)
    {
      InitSrcRects();
      InitDrawPositions();
      ResetEnabled();
    }


    public override void LoadContent(ContentManager content)
    {
      texture = content.Load<Texture2D>("Games/Fruits/Textures/Winlines/winlinepoints");
      
      base.LoadContent(content);
    }


    /// <summary>
    /// With reset, only index stays enabled and every other line is disabled; an index outside 0 to
    /// 9 disables all ten. Without reset, index is enabled and the rest are left unchanged.
    /// </summary>
    public void SwitchEnabled(int index, bool reset)
    {
      for (int i = 0; i < 10; i++)
      {
        if (reset)
          enabled[i] = i == index;
        else if (i == index)
          enabled[i] = true;
      }
    }


    public void ResetEnabled()
    {
      for (int i = 0; i < 10; i++)
        enabled[i] = true;
    }


    public override void UnLoadContent()
    {
      texture = null;
      base.UnLoadContent();
    }


    public override void Draw(SpriteBatch spriteBatch)
    {
      SpriteBatchExtension.Begin(spriteBatch);
      try
      {
        // draw the left 10...
        for (int i = 0; i < 10; i++)
        {
          spriteBatch.Draw(texture, drawPositions[i],
            srcRects[i], (!Enabled || !enabled[i]) ? FadeColor * 0.3f : FadeColor);
        }

        // draw the right 10
        for (int i = 10; i < 20; i++)
        {
          spriteBatch.Draw(texture, drawPositions[i],
            srcRects[i - 10], (!Enabled || !enabled[i - 10]) ? FadeColor * 0.3f : FadeColor);
        }
      }
      finally
      {
        spriteBatch.End();
      }

      base.Draw(spriteBatch);
    }


    protected void InitSrcRects()
    {
      int x = 0;
      int y = 0;
      for (int i = 0; i < 10; i++)
      {
        srcRects[i] = new Rectangle(x, y, itemWidth, itemHeight);
        y += itemHeight;
      }
    }


    protected void InitDrawPositions()
    {
      // Each step is 38 px, 2 px more than the item height. Worked positions before the reel
      // offset: marker 3 at y 47, 5 at 85, 1 at 123, 9 at 161; 7 at 272, 0 at 310, 8 at 348; 2 at
      // 497, 6 at 535; 4 at 573.
      Vector2 offsetY = new Vector2(0, 38);

      drawPositions[0] = new Vector2(leftX, 310) + ReelInfo.ReelOffset;
      drawPositions[2] = new Vector2(leftX, 497) + ReelInfo.ReelOffset;
      drawPositions[3] = new Vector2(leftX, 47) + ReelInfo.ReelOffset;
      drawPositions[4] = new Vector2(leftX, 573) + ReelInfo.ReelOffset;

      drawPositions[5] = new Vector2(leftX, 47) +
        offsetY + ReelInfo.ReelOffset;

      // These derived entries depend on entries assigned earlier: 5 before 1, 1 before 9, 0 before
      // 7 and 8, 2 before 6.
      drawPositions[1] = drawPositions[5] + offsetY;
      drawPositions[6] = drawPositions[2] + offsetY;

      drawPositions[7] = drawPositions[0] - offsetY;
      drawPositions[8] = drawPositions[0] + offsetY;

      drawPositions[9] = drawPositions[1] + offsetY;

      // The right column copies each left position shifted 1224 px (rightX - leftX), so every left
      // entry must already be set.
      drawPositions[10] = drawPositions[0] + new Vector2(rightX - leftX, 0);
      drawPositions[12] = drawPositions[2] + new Vector2(rightX - leftX, 0);
      drawPositions[13] = drawPositions[3] + new Vector2(rightX - leftX, 0);
      drawPositions[14] = drawPositions[4] + new Vector2(rightX - leftX, 0);

      drawPositions[15] = drawPositions[6] + new Vector2(rightX - leftX, 0);

      drawPositions[11] = drawPositions[1] + new Vector2(rightX - leftX, 0);

      drawPositions[16] = drawPositions[5] + new Vector2(rightX - leftX, 0);
      drawPositions[17] = drawPositions[7] + new Vector2(rightX - leftX, 0);
      drawPositions[18] = drawPositions[8] + new Vector2(rightX - leftX, 0);
      drawPositions[19] = drawPositions[9] + new Vector2(rightX - leftX, 0);
    }
  }
}
