/*
 * Two widgets for the win-line overlay, plus an event argument type. WinLinePoints draws the ten
 * pay-line number markers on both sides of the reels, 20 draws, from a vertical strip texture, and
 * dims disabled markers to 30% of FadeColor. WinLineInfo shows a single info texture. It loads the
 * texture on a thread-pool worker into its own named content manager and unloads it after its
 * out-transition.
 */
using System;

using RENNONEX.Core.Widgets;
using RENNONEX.Core.Slider;
using RENNONEX.Core.Interfaces;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using SevensUp.Logic;
using Android.OS;
using System.Threading;
using RENNONEX.Core.SpriteBatchExt;

namespace SevensUp.Reels
{
	public class WinLinePointsCanClickArgs : EventArgs
	{
		public bool CanClick;
		public int Lines;

		public WinLinePointsCanClickArgs() { }
	}

    public class WinLinePoints : Widget
    {
        private Texture2D texture;

        private const int itemWidth = 44;
        private const int itemHeight = 36;

        private const int leftX = 6;
        private const int rightX = 1230;

        /// <summary>
        /// Ten texture cells, each drawn twice: positions 0–9 on the left and 10–19 on the right.
        /// </summary>
        private Rectangle[] srcRects = new Rectangle[10];
        private Vector2[] drawPositions = new Vector2[20];
		/// <summary>
		/// Per-line lit state. The public Enabled field below dims all markers at once.
		/// </summary>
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
            texture = content.Load<Texture2D>(@"Games/Fruits/Textures/Winlines/winlinepoints");
            base.LoadContent(content);
        }

		/// <summary>
		/// With reset, only the given line stays lit. Without reset, that line is added to those
		/// already lit. For example, SwitchEnabled(3, true) lights only marker 3. An index outside
		/// 0–9 with reset unlights all of them.
		/// </summary>
		public void SwitchEnabled(int index, bool reset)
		{
			for (int i = 0; i < 10; i++)
			{
				if (reset)
				{
					enabled[i] = i == index;
				}
				else
				{
					if (i == index)
					{
						enabled[i] = true;
					}
				}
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
			spriteBatch.Begin();
			// The widget opens its own batch. The finally block ensures End runs before base.Draw
			// even if a draw throws.
			try
			{
				for (int i = 0; i < 10; i++)
				{
					spriteBatch.Draw(texture, drawPositions[i], srcRects[i], (Enabled && enabled[i]) ? FadeColor : FadeColor * 0.3f);
				}
				for (int i = 10; i < 20; i++)
				{
					// A right-side marker reuses the source cell of its left counterpart, i - 10.
					spriteBatch.Draw(texture, drawPositions[i], srcRects[i - 10], (Enabled && enabled[i - 10]) ? FadeColor : FadeColor * 0.3f);
				}
			}
			finally
			{
				spriteBatch.End();
			}

            base.Draw(spriteBatch);
        }

        #region Helper Methods

        protected void InitSrcRects()
        {            
            int width = 0;
            int height = 0;

            for (int i = 0; i < 10; i++)
            {
                // Cells are stacked vertically in the strip. For example, cell 3 starts at y = 3 ×
                // 36 = 108.
                srcRects[i] = new Rectangle(width, height, itemWidth, itemHeight);
                height += itemHeight;
            }
        }

        protected void InitDrawPositions()
        {
            // The row spacing is 38 px.
            Vector2 spaceVec = new Vector2(0, 316 - 278);

            // Positions are filled out of index order because 1 and 6–9 are derived from others.
            // For example, 5 is at y 85, 1 at 123 and 9 at 161, while 7 and 8 sit at 272 and 348.
            // ReelOffset is read only here, at construction.
            drawPositions[0] = new Vector2(leftX, 310) + ReelInfo.ReelOffset;
            drawPositions[2] = new Vector2(leftX, 497) + ReelInfo.ReelOffset;
            drawPositions[3] = new Vector2(leftX, 47) + ReelInfo.ReelOffset;
            drawPositions[4] = new Vector2(leftX, 573) + ReelInfo.ReelOffset;
            drawPositions[5] = new Vector2(leftX, 47) + spaceVec + ReelInfo.ReelOffset;

            drawPositions[1] = drawPositions[5] + spaceVec;
            drawPositions[6] = drawPositions[2] + spaceVec;
            drawPositions[7] = drawPositions[0] - spaceVec;
            drawPositions[8] = drawPositions[0] + spaceVec;
            drawPositions[9] = drawPositions[1] + spaceVec;

            // Right-side markers sit 1224 px to the right of their left-side pairs, at the same
            // heights.
            Vector2 moveRight = new Vector2(rightX - leftX, 0);

            drawPositions[10] = drawPositions[0] + moveRight;
            drawPositions[12] = drawPositions[2] + moveRight;
            drawPositions[13] = drawPositions[3] + moveRight;
            drawPositions[14] = drawPositions[4] + moveRight;
            drawPositions[15] = drawPositions[6] + moveRight;
            drawPositions[11] = drawPositions[1] + moveRight;
            drawPositions[16] = drawPositions[5] + moveRight;
            drawPositions[17] = drawPositions[7] + moveRight;
            drawPositions[18] = drawPositions[8] + moveRight;
            drawPositions[19] = drawPositions[9] + moveRight;
        }
        #endregion
    }

    public class WinLineInfo : Widget
    {
        private Texture2D texture;

		/// <summary>
		/// The flag is static, so it is shared by every instance. It is set on the calling thread
		/// and cleared on the worker thread, which is why it is volatile.
		/// </summary>
		private static volatile bool isLoading;
		public static bool IsLoading { get { return isLoading; } }

        public WinLineInfo(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            this.ManualLoading = true;
			this.manager.CreateContent("winlineinfo", "Content");
        }

        public void StartLoading()
        {
            this.manager.InGameLoading = true;
            isLoading = true;
			// LoadContent runs on a thread-pool thread. Both the manager's InGameLoading flag and
			// isLoading stay true until it completes.
			ThreadPool.QueueUserWorkItem(ThreadLoadContent);

        }

		protected void ThreadLoadContent(Object stateInfo)
		{
			ManualLoadContent(manager.ContentByName("winlineinfo"));
            this.manager.InGameLoading = false;
			isLoading = false;
		}

		protected override void DoAfterOutTransition()
		{
            // The texture field is cleared, the named content manager is unloaded, and a
            // collection is forced so the texture memory is freed as soon as the widget has
            // transitioned out.
            UnLoadContent();
			manager.ContentByName("winlineinfo").Unload();
			GC.Collect();
			base.DoAfterOutTransition();
		}

		public override void LoadContent(ContentManager content)
        {
			// The texture is loaded only when CanLoadContent allows it. Otherwise texture stays
			// null.
			if (this.CanLoadContent)
			{
				texture = content.Load<Texture2D>(@"Games/Fruits/Textures/Winlines/winlineinfo");
			}
       
			base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            texture = null;
            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {            
			spriteBatch.Begin();
			try
			{
				// The texture is drawn 37 px right and 60 px down from the reel offset.
				spriteBatch.Draw(texture,new Vector2(ReelInfo.ReelOffset.X + 37,ReelInfo.ReelOffset.Y + 60), this.FadeColor);
			}
			finally
			{
				spriteBatch.End();
			}

			base.Draw(spriteBatch);
        }

        protected override void DoInitWidget()
        {
            base.DoInitWidget();
        }
    }
}
