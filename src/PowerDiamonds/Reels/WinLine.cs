/*
 * Draws the highlight for one pay line in one of two ways: the line texture cut away over the
 * winning cells, or borders drawn around those cells. When content loads, InitRects works out one
 * rectangle per cell that the line's map marks. PreProcessLine then fills stencilMap to say which
 * of those cells the line drawing must leave clear. Start, Stop and Update make DrawEx blink every
 * 300 ms while started. The stencil states and the blank texture used for masking come from the
 * owning WinLines.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using PowerDiamonds.Logic;
using RENNONEX.Core.SpriteBatchExt;
using Microsoft.Xna.Framework.Audio;
using RENNONEX.Core.Timer;
using SpriteSheetRuntime;

namespace PowerDiamonds.Reels
{
    public class WinLine : Widget
    {
        private PayLine                  line;

        private PayLines                 lines;

        private List<SlotLine>           slotLines;

        private SimpleTimer              timer = new SimpleTimer();

        /// <summary>
        /// Blink phase. It only matters while started, because DrawEx draws on every call when the
        /// line is not started.
        /// </summary>
        private bool                     visstate = true;

        private TimeSpan                 interval = TimeSpan.FromMilliseconds(300);

        /// <summary>
        /// Frame in the border sprite sheet, looked up by line.Line - 1, so line numbers 1 to 10
        /// are expected. A diamond cell uses the frame 4 places further on.
        /// </summary>
        private static int[]             borderMap = { 0, 0, 0, 1, 2, 3, 3, 1, 2, 1 };

        private Texture2D                textureLine;

        private SpriteSheet              border;

        private WinLines                 winlines;

        private bool                     started;

        /// <summary>
        /// One entry per marked cell of line.Map, in reel-then-row order. stencilMap below uses the
        /// same indexing.
        /// </summary>
        private Rectangle[]              borderRect;

        private bool[]                   stencilMap;

        public PayLine PayLine
        {
          get { return line; }
        }

        public WinLine(IWidgetManager manager, IWidget parent, 
          WinLines winlines, PayLine line, PayLines lines, 
          List<SlotLine> slotLines)
          : base(manager, parent)
        {
          this.slotLines = slotLines;
          this.line = line;
          this.lines = lines;
          this.winlines = winlines;
        }

        public override void LoadContent(ContentManager content)
        {
          textureLine = content.Load<Texture2D>(
            WinLineHelper.WinLineAssetName(line.Line));

          border = content.Load<SpriteSheet>(
            "Games/Fruits/Textures/Winlines/winborders");

          // Must run before Render or DrawLine, since both index borderRect.
          InitRects();

          base.LoadContent(content);
        }


        public override void UnLoadContent()
        {
          // delete textures...

          textureLine = null;
          border = null;

          base.UnLoadContent();
        }


        public void DrawEx(SpriteBatch batch, bool drawBorder)
        {
          // While blinking, the line is drawn only in the visible half of each period.
          if (!started || visstate)
            Render(batch, drawBorder);
        }


        public override void Update(GameTime gameTime)
        {
          if (started)
          {
            timer.Update(gameTime);
            // The timer reports disabled once the 300 ms interval has elapsed, so the phase flips
            // and the timer restarts. Each phase therefore lasts one interval.
            if (!timer.Enabled)
            {
              visstate = !visstate;
              timer.Start(interval);
            }
          }

          base.Update(gameTime);
        }


        public void Start()
        {
          if (!started)
          {
            started = true;
            // Starts in the visible phase so the line shows at once.
            visstate = true;
            timer.Start(interval);
          }
        }


        public void Stop()
        {
          if (started)
          {
            started = false;
            visstate = false;
            timer.Stop();
          }
        }


        public void Render(SpriteBatch spriteBatch, bool drawBorder)
        {
          // draw routine...

          if (!drawBorder)
          {
            DrawLine(spriteBatch);
            return;
          }

        
          // draw winning borders...

          if (drawBorder)
          {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
              // i indexes borderRect and is also passed to Won and Symbol. The diamond branch
              // reads slotLines[i], so it treats i as a reel index.
              for (int i = 0; i <= borderRect.GetUpperBound(0); i++)
              {
                if (line.Won(i))
                {

                  Vector2 pos;

                  // A diamond gets a border placed at its reel's top cell, using frame + 4. Any
                  // other symbol gets its cell border at borderRect[i].
                  if (line.Symbol(i) == SlotSymbol.Diamond)
                  {
                    pos = new Vector2(slotLines[i].SlotX, slotLines[i].SlotY(0));
                    spriteBatch.Draw(border.Texture, pos,
                      border.SourceRectangle(borderMap[line.Line - 1] + 4), FadeColor);
                  }
                  else
                  {
                    pos = new Vector2(borderRect[i].X, borderRect[i].Y);
                    spriteBatch.Draw(border.Texture, pos,
                    border.SourceRectangle(borderMap[line.Line - 1]), FadeColor);
                  }

                }
               }
            }
            finally
            {
              spriteBatch.End();
            }
          }


          base.Draw(spriteBatch);
        }


        /// <summary>
        /// Two passes. The first draws transparent quads that only write stencil value 1 over the
        /// masked cells. The second draws the line texture where the stencil is not 1, so the line
        /// disappears behind those cells.
        /// </summary>
        protected void DrawLine(SpriteBatch batch)
        {

          // first process stencil mask

          SpriteBatchExtension.Begin(batch, SpriteSortMode.Immediate, null,
            null, winlines.stencilMask, null);
          try
          {
            for (int i = stencilMap.GetLowerBound(0); i <= stencilMap.GetUpperBound(0); i++)
            {
              if (stencilMap[i])
              {
                // A diamond masks the whole reel column, three cells tall.
                if (line.Symbol(i) == SlotSymbol.Diamond)
                {
                  batch.Draw(winlines.textureLight, new Rectangle(
                    slotLines[i].SlotX, slotLines[i].SlotY(0), 
                    ReelInfo.Width, ReelInfo.Height * 3), 
                    Color.Transparent);
                }
                else
                {
                  batch.Draw(winlines.textureLight, borderRect[i],
                    Color.Transparent);
                }
              }
            }
          }
          finally
          {
            batch.End();
          }

          // now draw texture

          Vector2 StartPos = LinePositions.Position(line.Line);

          SpriteBatchExtension.Begin(batch, SpriteSortMode.Immediate, null,
            null, winlines.stencilTexture, null);
          try
          {

            batch.Draw(textureLine, StartPos, FadeColor);

          }
          finally
          {
            batch.End();
          }

        }


        protected void InitRects()
        {
          borderRect = new Rectangle[5];
          stencilMap = new bool[5];

          byte[,] map = line.Map;
          int index = 0;
          for (int x = map.GetLowerBound(0); x <= map.GetUpperBound(0); x++)
          {
            // y starts at the reel's top cell and moves down one cell height per row. For example,
            // a mark in row 2 gives a rectangle at SlotY(0) + 2 * ReelInfo.Height, shrunk by 6 px
            // in each dimension.
            int y = slotLines[x].SlotY(0);
            int xstart = slotLines[x].SlotX;

            for (int y2 = map.GetLowerBound(1); y2 <= map.GetUpperBound(1); y2++)
            {
              if (map[x, y2] != 0)
              {
                borderRect[index] = new Rectangle(xstart, y, 
                  ReelInfo.Width - 6, ReelInfo.Height - 6);
                // index advances only for marked cells, so a line map may mark at most five cells.
                index++;
              }
              y += ReelInfo.Height;
            }
          }
        }

        /// <summary>
        /// Rebuilds stencilMap from a 5 by 3 reel/row grid. In summary mode the grid is filled from
        /// all pay lines; otherwise only from this line. Each marked cell of this line becomes true
        /// when the grid also marks it. For example, if cell (2,1) is marked in both, its entry is
        /// true and the line is hidden there.
        /// </summary>
        protected void UpdateStencilMap(bool summary)
        {
          for (int i = stencilMap.GetLowerBound(0); i <= stencilMap.GetUpperBound(0); i++)
            stencilMap[i] = false;

          int index = 0;

          byte[,] map = line.Map;


          int[,] linemap = new int[5, 3];

          if (summary)
            winlines.slotMachine.PayLines.ToSlotMap(ref linemap, false);
          else
            line.ToSlotMap(ref linemap, true, false);


          for (int x = map.GetLowerBound(0); x <= map.GetUpperBound(0); x++)
          {
            for (int y2 = map.GetLowerBound(1); y2 <= map.GetUpperBound(1); y2++)
            {
              if (map[x, y2] != 0)
              {
                stencilMap[index] = linemap[x, y2] != 0;
                index++;
              }
            }
          }
          
        }
      
        
        public void PreProcessLine(bool summary)
        {
          UpdateStencilMap(summary);
        }

  }
}
