/*
 * Turns the two non-Diamond cells of a slot line into Diamonds. Two run-once movies play over
 * those cells, and each one switches a cell to Diamond when it finishes. Meanwhile a background
 * texture, chosen by the row of the existing Diamond, fades in and out. Start captures the
 * positions and arms everything. Update waits 300 ms, plays the expand sound, then runs a small
 * state machine; once both movies are done, it sets IsFinished and unloads the transform content.
 * LoadContent has to run while the line already shows its Diamond, because the texture name is
 * read from the line at that moment.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using PowerDiamonds.Logic;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.SpriteBatchExt;
using PowerDiamonds.Reels;
using RENNONEX.Core.Timer;

namespace PowerDiamonds.Objects
{
	public class WildTransformAnimation : Widget
	{
		SlotLine line;

		SymbolMovieAnimation animation1;
		SymbolMovieAnimation animation2;
		Texture2D texture;
		bool enabled;

		/// <summary>
		/// The row of the first Diamond picks the top, centre or bottom texture; with no Diamond
		/// the name is empty.
		/// </summary>
		protected string textureName { get { 
				int index = -1;
				for (int i = 0; i < 3; i++) {
					if (this.line.Symbol (i) == SlotSymbol.Diamond) {
						index = i;
						break;
					}
				}

				switch (index) {
				case 0:
					return "Games/Fruits/Textures/feature_top";
				case 1:
					return "Games/Fruits/Textures/feature_center";
				case 2:
					return "Games/Fruits/Textures/feature_bottom";
				default:
					return "";
				}
			} }

		TimeBasedAnimation animationBk = new TimeBasedAnimation ();
		SimpleTimer timer = new SimpleTimer ();
		SimpleTimer timerWait = new SimpleTimer ();

		int _state = -1;

		Vector2 []positions = new Vector2[2];

		public bool IsFinished = true;

		public WildTransformAnimation (IWidgetManager manager, IWidget parent, SlotLine line) : base (manager, parent)
		{
			this.line = line;

			// Both movies use the same asset; only their start delays, 200 and 300 ms, differ, so
			// the two cells animate slightly apart.
			this.animation1 = new SymbolMovieAnimation ("Games/Fruits/Symbols/animation_transform", 15, 
				15, SlotAnimationType.None);
			this.animation1.Type = AnimationType.RunOnce;
			this.animation1.OnFinished += Animation1_OnFinished;
			this.animation1.StartDelay = TimeSpan.FromMilliseconds (200);

			this.animation2 = new SymbolMovieAnimation ("Games/Fruits/Symbols/animation_transform", 15, 
				15, SlotAnimationType.None);
			this.animation2.Type = AnimationType.RunOnce;
			this.animation2.OnFinished += Animation2_OnFinished;
			this.animation2.StartDelay = TimeSpan.FromMilliseconds (300);

			// LoadContent and UnLoadContent fetch this content manager by the name "transform".
			this.manager.CreateContent ("transform", "Content");
		}

		/// <summary>
		/// Each handler converts the first cell that is not yet a Diamond, so the movie that
		/// finishes first takes the upper remaining cell.
		/// </summary>
		private void Animation1_OnFinished(object sender, EventArgs e)
		{
			for (int i = 0; i < 3; i++) {
				if (this.line.Symbol(i) != SlotSymbol.Diamond) {
					this.line.SwitchSymbol (i, SlotSymbol.Diamond);
					break;
				}
			}
		}

		private void Animation2_OnFinished(object sender, EventArgs e)
		{
			for (int i = 0; i < 3; i++) {
				if (this.line.Symbol(i) != SlotSymbol.Diamond) {
					this.line.SwitchSymbol (i, SlotSymbol.Diamond);
					break;
				}
			}
		}

		public override void LoadContent (ContentManager content)
		{
			content = this.manager.ContentByName ("transform");

			this.texture = content.Load<Texture2D> (textureName);

			this.animation1.LoadContent (content);
			this.animation2.LoadContent (content);
			this.manager.SoundManager.LoadMusic(content, "Games/Fruits/Sounds/expand");
		}

		public override void UnLoadContent ()
		{
			this.texture = null;

			this.animation1.ReleaseContent ();
			this.animation2.ReleaseContent ();

			this.manager.SoundManager.RemoveMusic("expand");
			manager.ContentByName("transform").Unload();
		}

		public void Start()
		{
			// Calls made while a run is active are ignored.
			if (!this.enabled) {
				int k = 0;
				// Non-Diamond cells are stored in row order. With one Diamond there are exactly
				// two, one for each movie and each array entry.
				for (int i = 0; i < 3; i++) {
					if (this.line.Symbol (i) != SlotSymbol.Diamond) {
						this.positions [k] = new Vector2 (this.line.SlotX, this.line.SlotY (i));
						k++;
					}
				}

				// timer first holds back the background fade; state 1 reuses it as a 200 ms pause.
				this.timer.Start (TimeSpan.FromMilliseconds (320));

				this._state = 0;
				this.enabled = true;
				this.animationBk.Start (TimeSpan.FromMilliseconds (400), 1);
				this.animation1.Enabled = true;
				this.animation2.Enabled = true;
				this.IsFinished = false;
				this.timerWait.Start (TimeSpan.FromMilliseconds (300));
			}
		}

		public override void Update (GameTime gameTime)
		{
			if (this.enabled) {
				// While the 300 ms wait runs, nothing else advances. The frame it ends on plays
				// the expand sound and carries on.
				if (this.timerWait.Enabled) {
					this.timerWait.Update (gameTime);
					if (!this.timerWait.Enabled) {
						this.manager.SoundManager.PlayMusic("expand", false);
					} else {
						return;
					}
				}

				this.timer.Update (gameTime);
				// timer is only updated once the wait is over, so state 0 keeps the movies and
				// fade frozen for about 320 ms after the sound starts.
				if (this._state == 0 && this.timer.Enabled) {
					return;
				}

				this.animationBk.Update (gameTime);
				this.animation1.Update (gameTime);
				this.animation2.Update (gameTime);

				// Stages: fade in over 400 ms (0), pause 200 ms (1), fade out over 400 ms (2),
				// then in 3 wait for both movies to end.
				switch (this._state) {
				case 0:
					{
						if (!this.animationBk.Enabled) {
							this._state = 1;
							this.timer.Start (TimeSpan.FromMilliseconds (200));
						}
					}
					break;
				case 1:
					{
						if (!this.timer.Enabled) {
							this._state = 2;
							this.animationBk.Start (TimeSpan.FromMilliseconds (400), -1);
						}
					}
					break;
				case 2:
					{
						if (!this.animationBk.Enabled) {
							_state = 3;
						}
					}
					break;
				case 3:
					{
						if (!this.animation1.Enabled && !this.animation2.Enabled) {
							this.IsFinished = true;
							this.animation1.Enabled = false;
							this.animation2.Enabled = false;
							this.timer.Stop ();

							this._state = -1;
							this.enabled = false;
							// Unloading drops the texture, movies and sound, so LoadContent has to
							// run again before the next Start.
							this.UnLoadContent ();
						}
					}
					break;
				}
			}

			base.Update (gameTime);
		}

		/// <summary>
		/// Movies are drawn first, so the background sits above them. It is drawn twice,
		/// alpha-blended and then additively, both scaled by the fade progress, so it covers and
		/// also brightens the reel.
		/// </summary>
		public override void Draw (SpriteBatch spriteBatch)
		{
			if (this.enabled) {
				SpriteBatchExtension.Begin (spriteBatch);
				try {
					this.animation1.Draw(spriteBatch, this.positions[0], Color.White, false);
					this.animation2.Draw(spriteBatch, this.positions[1], Color.White, false);

					spriteBatch.Draw(this.texture, new Vector2(line.SlotX, line.SlotY(0)), Color * this.animationBk.Position);
				} finally {
					spriteBatch.End ();
				}
				SpriteBatchExtension.Begin (spriteBatch, SpriteSortMode.Deferred, BlendState.Additive);
				try {
					spriteBatch.Draw(this.texture, new Vector2(line.SlotX, line.SlotY(0)), Color * this.animationBk.Position);
				} finally {
					spriteBatch.End ();
				}
			}
		}
	}
}
