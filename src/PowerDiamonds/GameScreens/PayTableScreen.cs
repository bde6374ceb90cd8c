/*
 * Shows the pay table as a full-size panel that slides down from above the screen. StartLoading
 * raises the loading flags and loads textures and fonts on a thread pool thread through the
 * paytable content manager, and DoLoadContent clears those flags when done. ShowPayTable fills the
 * payout grid from the player's bet and plays the slide-in, while HidePaytable plays the
 * slide-out. Once the slide-out finishes, ReleaseContent unloads everything, so the next showing
 * needs StartLoading again.
 */
using System;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Timer;
using RENNONEX.Logic;
using RENNONEX.Core.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.SpriteBatchExt;
using System.Threading;
using PowerDiamonds.Logic;

namespace PowerDiamonds.GameScreens
{
	internal class PayTableScreen : Widget2
	{
		private Texture2D sheet;
		private Texture2D reels;
		private PlayerLogic player;

		private SpriteFont font;
		private SpriteFont fontInfo;
		private int reelIndex;
		
		private static bool isLoading;
		public static bool IsLoading
		{
			get { return isLoading; }
		}
		
		public PayTableScreen(IWidgetManager manager, IWidget parent, PlayerLogic player) : base(manager, parent)
		{
			ManualLoading = true;

			this.player = player;
			
			this.Width  = 1422;
			this.Height = 800;
			
			// The panel starts one full height (800) above the visible area.
			TopLeft = new Vector2(0,-800);

			transition.Widget = this;
			transition.TransitionTime = TimeSpan.FromMilliseconds(300);

			manager.CreateContent("paytable", "Content");
		}
		
		protected override void DoLoadContent(ContentManager content)
		{
			if (!CanLoadContent)
				return;

			sheet = content.Load<Texture2D>("Games/Fruits/Backgrounds/paytable");
			reels = content.Load<Texture2D>("Games/Fruits/Textures/paytable_reels");
			
			font = content.Load<SpriteFont>("Games/Fruits/Fonts/fontPaytable");
			fontInfo = content.Load<SpriteFont>("Gamebar/fontMessage");

			reelIndex = 0;
			
			// Clears the flags StartLoading raised, which marks loading as finished.
			isLoading = false;
			manager.InGameLoading = false;
		}
		
		public override void UnLoadContent()
		{
			sheet = null;
			font = null;
			fontInfo = null;
			reels = null;
			
			base.UnLoadContent();
		}
		
		protected override void DoDraw(SpriteBatch spriteBatch, Color color)
		{
			font.Spacing = -1f;
			fontInfo.Spacing = -2f;

			spriteBatch.Begin();

			try {
				spriteBatch.Draw(sheet, Position, color);
				
				// Scores
				for (int i = text.GetLowerBound(0); i < 5; i++)
				{
					// Rows 0 to 4 with 3 lines each match the 5 by 3 text grid that UpdatePayOut
					// fills.
					for (int j = 0; j < PayTableHelper.TextCount[i]; j++)
					{
						DrawScore(spriteBatch, i, j, color);
					}
				}
				
				// Reels Animation
				DrawReels(spriteBatch, color);
			}
			finally {
				spriteBatch.End();
			}
		}
		
		string[,] text = new string[5,3];
		SimpleTimer timer = new SimpleTimer();
		
		protected override void DoUpdate(GameTime gameTime)
		{
			timer.Update(gameTime);
			
			// Each time the timer runs out it restarts for one second and steps reelIndex through
			// 0, 1 and 2, then back to 0; ShowPayTable starts it at 2.5 s, so the first step comes
			// later.
			if (!timer.Enabled)
			{
				timer.Start(TimeSpan.FromSeconds(1));

				reelIndex++;
				if (reelIndex > 2)
					reelIndex = 0;
			}
		}
		
		protected internal override void DoAfterOutTransition()
		{
			// Content is released only after the slide-out ends, so the panel stays drawable while
			// it moves.
			ReleaseContent();
			
			base.DoAfterOutTransition();
		}

		public void StartLoading()
		{
			isLoading = true;
			manager.InGameLoading = true;
			
			ThreadPool.QueueUserWorkItem(this.ThreadLoadingContent);
		}
		
		public void ReleaseContent()
		{
			if (isLoaded)
			{
				Visible = false;
				UnLoadContent();
		
				manager.ContentByName("paytable").Unload();
				GC.Collect();
			}
		}
		
		Widget2VertSlideTransition transition = new Widget2VertSlideTransition();
		
		public void ShowPayTable()
		{
			manager.SoundManager.PlaySound("slide", false);

			UpdatePayOut(player.Einsatz);
			
			// The panel is reset to its off-screen start so the transition records that point as
			// its origin.
			TopLeft = new Vector2(0,-800);
			Visible = true;

			transition.TransitionDirection = 1;
			ExecuteInTransition(transition);
			
			timer.Start(TimeSpan.FromSeconds(2.5));
			
		}
		
		public void HidePaytable()
		{
			timer.Stop();
			
			transition.TransitionDirection = -1;
			ExecuteOutTransition(transition);
			
			manager.SoundManager.PlaySound("slide", false);
		}
		
		// Update All Values Live
		public void UpdatePayTable()
		{
			UpdatePayOut(player.Einsatz);
		}
		
		protected void UpdatePayOut(float value)
		{
			for (int i = text.GetLowerBound(0); i <= text.GetUpperBound(0); i++)
			{
				for (int j = 0; j < PayTableHelper.TextCount[i]; j++)
				{
					int payout = (int)(OddsTable.GetMultiplier(
						PayTableHelper.symbolMap[i],
						(5-j)) * value);
					text[i,j] = payout.ToString();
				}	
			}
		}
		
		protected void DrawScore(SpriteBatch batch, int index, int line, Color color)
		{
			// This overrides the spacing set in DoDraw for every score drawn.
			font.Spacing = 1f;			
			
			TextHelper.DrawTextEx
			(batch, font, text[index,line],
			 PayTableHelper.TextPosition(index,line) + Position + new Vector2(0,-1),
				 TextAlignment.taRight, PayTableHelper.TextScale[index],
				Color.White);
		}
		
		protected void DrawReels(SpriteBatch spriteBatch, Color color)
		{
			// Picks one 250 by 124 frame from a vertical strip; reelIndex 2 reads rows 248 to 371.
			spriteBatch.Draw(
				reels,
				Position + new Vector2(589, 259),
				new Rectangle(0, (reelIndex * 124), 250, 124),
				color);
		}
		
    	protected void ThreadLoadingContent(Object stateInfo)  
    	{
			ManualLoadContent(manager.ContentByName("paytable"));
    	}
	}
}
