/*
 * Plays a staged animation over the bonus symbols the slot machine stopped on. Start finds up to
 * three bonus cells from the stop values, marks those cells as animating, switches the machine
 * light off, and then starts the first tween. Update and Draw do nothing until Start sets the
 * state to 0. Only the Horizontal type has update or draw logic; other types just start a rotation
 * tween. The horizontal run is a state machine in which each stage waits for its tween or timer to
 * finish before starting the next, and Draw picks offsets and overlays from the same state value.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Base2D;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;
using SpriteSheetRuntime;

namespace PowerDiamonds.Objects
{

	public  class BonusAnimation: Widget
	{
		/// <summary>
		/// Supplies stop values and slot line geometry; InitPositions also changes its cell
		/// animation flags and its light.
		/// </summary>
		Reels.Slotmachine slotmachine;

		/// <summary>
		/// Symbol strip used by DrawSymbol; its height is split into three equal rows, one per
		/// symbol index.
		/// </summary>
		Texture2D sheetSymbols;
		/// <summary>
		/// Rectangle 0 is the bonus-connected frame and rectangle 1 is the shine frame.
		/// </summary>
		SpriteSheet sheetAnimation;

		BonusAnimationType aniType;

		/// <summary>
		/// -1 means idle. Start sets 0, and the horizontal sequence then moves through 1 to 4,
		/// looping from 4 back to 1 without returning to -1.
		/// </summary>
		int _state = -1;

		TimeBasedAnimation ani_move = new TimeBasedAnimation ();
		TimeBasedAnimation ani_rot = new TimeBasedAnimation ();
		TimeBasedAnimation ani_fade = new TimeBasedAnimation ();
		SimpleTimer timer_wait = new SimpleTimer ();

		/// <summary>
		/// Cell position of each bonus symbol, filled in reel order by InitPositions; the index
		/// also picks the symbol row drawn from sheetSymbols.
		/// </summary>
		Vector2 []positions = new Vector2[3];

		public BonusAnimation (IWidgetManager manager, IWidget parent, PowerDiamonds.Reels.Slotmachine slotmachine) : base (manager, parent)
		{
			this.slotmachine = slotmachine;
		}

		public override void LoadContent (ContentManager content)
		{
			this.sheetAnimation = content.Load<SpriteSheet> ("Games/Fruits/Symbols/bonus_animation");

			base.LoadContent (content);
		}

		public override void UnLoadContent ()
		{
			this.sheetSymbols = null;
			this.sheetAnimation = null;

			base.UnLoadContent ();
		}

		public void Start(BonusAnimationType type)
		{
			// Positions are captured before the state becomes 0, because Draw reads them from the
			// first frame after that.
			InitPositions ();
			this.aniType = type;

			if (type == BonusAnimationType.Horizontal) {
				this.ani_move.Start (TimeSpan.FromMilliseconds (500), 1);
			} else {
				this.ani_rot.Start (TimeSpan.FromMilliseconds (500), 1);
			}
			this._state = 0;
		}

		public override void Update (GameTime gameTime)
		{
			if (this._state < 0) {
				return;
			}

			switch (this.aniType) {
			case BonusAnimationType.Horizontal:
				DoUpdateHorizontalAnimation (gameTime);
				break;
			default:
				break;
			}

			base.Update (gameTime);
		}

		public override void Draw (SpriteBatch spriteBatch)
		{
			if (this._state < 0) {
				return;
			}

			switch (this.aniType) {
			case BonusAnimationType.Horizontal:
				DoDrawHorizontalAnimation(spriteBatch);
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// All four animators are updated every frame, even idle ones, so each stage only checks
		/// whether the one it started has ended. The order is: 500 ms spread (0), 200 ms slide
		/// together (1), 100 ms shine fade-in (2), 400 ms fade back with a 700 ms hold (3), 500 ms
		/// slide back with direction -1 (4), then back to 1.
		/// </summary>
		protected void DoUpdateHorizontalAnimation(GameTime gameTime)
		{
			this.ani_move.Update (gameTime);
			this.ani_fade.Update (gameTime);
			this.ani_rot.Update (gameTime);
			this.timer_wait.Update (gameTime);

			switch (this._state) {
			case 0:
				if (!this.ani_move.Enabled) {
					this._state = 1;
					this.ani_move.Start (TimeSpan.FromMilliseconds (200), 1);
				}
				break;
			case 1:
				if (!this.ani_move.Enabled) {
					this.ani_fade.Start (TimeSpan.FromMilliseconds (100), 1);
					this._state = 2;
				}
				break;
			case 2:
				if (!this.ani_fade.Enabled) {
					this.ani_fade.Start (TimeSpan.FromMilliseconds (400), -1);
					this.timer_wait.Start (TimeSpan.FromMilliseconds (700));
					this._state = 3;
				}
				break;
			case 3:
				// Waits for both the fade-back and the 700 ms hold, so whichever ends later
				// decides when the reverse move starts.
				if (!this.ani_fade.Enabled) {
					if (!this.timer_wait.Enabled) {
						this._state = 4;
						this.ani_move.Start (TimeSpan.FromMilliseconds (500), -1);
					}
				}
				break;
			case 4:
				if (!this.ani_move.Enabled) {
					this.ani_move.Start (TimeSpan.FromMilliseconds (200), 1);
					this._state = 1;
				}
				break;
			}
		}

		/// <summary>
		/// Symbols move only along x, and the middle one never moves. In state 0 the outer symbols
		/// spread to plus or minus 40 times the move progress p. In states 1, 2 and 4 the offsets
		/// are -40 + 48p and 40 - 48p, so at p = 0 they sit at -40 and 40, and at p = 1 they cross
		/// to 8 and -8. State 3 draws no symbols, only the connected frame and the shine. Overlays
		/// are drawn on the last loop pass, so they land above the symbols.
		/// </summary>
		protected void DoDrawHorizontalAnimation(SpriteBatch spriteBatch)
		{
			SpriteBatchExtension.Begin (spriteBatch);
			try {
				for (int i = 0; i < 3; i++) {
					switch (this._state) {
					case 0:
						switch (i) {
						case 0:
							DrawSymbol (spriteBatch, i, new Vector2 (-40, 0) * this.ani_move.Position, 0);
							break;
						case 1:
							DrawSymbol (spriteBatch, i, Vector2.Zero, 0);
							break;
						case 2:
							DrawSymbol (spriteBatch, i, new Vector2 (40, 0) * this.ani_move.Position, 0);
							break;
						}
						break;
					case 1:
					case 2:
						switch (i) {
						case 0:
							DrawSymbol(spriteBatch, i, new Vector2 (-40 + 48 * this.ani_move.Position, 0), 0);
							break;
						case 1:
							DrawSymbol (spriteBatch, i, Vector2.Zero, 0);
							break;
						case 2:
							DrawSymbol (spriteBatch, i, new Vector2 (40 - 48 * this.ani_move.Position, 0), 0);
							break;
						}

						if (i == 2) DrawShine (spriteBatch, 0);
						break;
					case 3:
						if (i == 2) DrawBonusConnected (spriteBatch, 0);
						if (i == 2) DrawShine (spriteBatch, 0);
						break;
					case 4:
						switch (i) {
						case 0:
							DrawSymbol(spriteBatch, i, new Vector2 (-40 + 48 * this.ani_move.Position, 0), 0);
							break;
						case 1:
							DrawSymbol (spriteBatch, i, Vector2.Zero, 0);
							break;
						case 2:
							DrawSymbol (spriteBatch, i, new Vector2 (40 - 48 * this.ani_move.Position, 0), 0);
							break;
						}

						break;
					}
				}
			} finally {
				// End sits in finally so a throwing draw call does not leave the batch begun for
				// the next Begin.
				spriteBatch.End ();
			}
		}

		/// <summary>
		/// Scans reels 1 to 3 and rows 0 to 2. The break keeps only the first bonus row per reel,
		/// so k ends at 2 at most. Slots that are not reached keep whatever an earlier Start
		/// stored.
		/// </summary>
		protected void InitPositions()
		{
			int k = -1;
			for (int i = 1; i < 4; i++) {
				for (int j = 0; j < 3; j++) {
					if (PowerDiamonds.Logic.SlotInfo.IsBonus (this.slotmachine.StopValues.GetValues (i, j))) {
						k++;

						this.positions [k] = new Vector2 (this.slotmachine.SlotLines [i].SlotX, this.slotmachine.SlotLines[i].SlotY(j));

						this.slotmachine.SlotLines [i].SetAnimation (j, true);

						break;
						}
				}
			}

			this.slotmachine.SwitchLight (false);
		}

		protected void DrawSymbol (SpriteBatch spriteBatch, int index, Vector2 offs, float rot)
		{
			// The origin is the row centre, so the centre is added back to the destination. The
			// result is the cell position, minus 24 px on x, plus the offset. For example, a
			// 96x288 strip gives 96 px rows and a centre of (48, 48).
			int SlotWidth = this.sheetSymbols.Width;
			int SlotHeight = this.sheetSymbols.Height / 3;
			Vector2 center = new Vector2(SlotWidth / 2, SlotHeight / 2);

			spriteBatch.Draw (this.sheetSymbols,
				this.positions [index] - new Vector2 (24, 0) + center + offs, 
				new Rectangle (0, index * SlotHeight, SlotWidth, SlotHeight), 
				Color.White, rot, center, 1, SpriteEffects.None, 0.0f);
		}

		protected void DrawShine(SpriteBatch spriteBatch, float rot)
		{
			// Alpha follows ani_fade progress, so the shine fades in during state 2's tween and
			// back out during state 3's. It is anchored to the first bonus cell, shifted by (-2,
			// -10).
			Vector2 center = new Vector2 (this.sheetAnimation.SourceRectangle (1).Width / 2, this.sheetAnimation.SourceRectangle (1).Height / 2);

			spriteBatch.Draw (this.sheetAnimation.Texture,
				this.positions [0] + new Vector2(-2, -10) + center,
				this.sheetAnimation.SourceRectangle (1),
				Color.White * this.ani_fade.Position, 
				rot, center, 1, SpriteEffects.None, 0.0f);
		}

		protected void DrawBonusConnected(SpriteBatch spriteBatch, float rot)
		{
			// Drawn at full opacity from the first bonus cell, shifted 8 px right, and only while
			// the state is 3.
			Vector2 center = new Vector2 (this.sheetAnimation.SourceRectangle (0).Width / 2, this.sheetAnimation.SourceRectangle (0).Height / 2);

			spriteBatch.Draw (this.sheetAnimation.Texture,
				this.positions [0] + new Vector2(8, 0) + center,
				this.sheetAnimation.SourceRectangle (0),
				Color.White, 
				rot, center, 1, SpriteEffects.None, 0.0f);		
		}
	}
}
