/*
 * Drives one reel column of the slot machine. Spin builds a new symbol strip for the VirtualReel,
 * with the previous visible symbols near its end and the matrix's target symbols near its start.
 * Update then scrolls the strip by speed each frame until distance runs out. A small state machine
 * next overshoots, eases back and snaps to stopValue, raising OnStop once per spin as landing
 * begins. Between spins Draw paints the stops array row by row, and the SlotMatrix methods copy
 * stops and reelIndex to and from the parent Slotmachine's matrices.
 */
#region > Using

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using PowerDiamonds.Logic;
using PowerDiamonds.Objects;

#endregion

namespace PowerDiamonds.Reels {
	
	public class SlotLine : Widget {
		
		#region > Fields

		/// <summary>
		/// Parent widget cast in the constructor; it supplies the PAR sheet, the symbol sheet and
		/// the StopValues matrix.
		/// </summary>
		private Slotmachine slotMachine;

		/// <summary>
		/// Symbol ids visible in each row once the reel rests; Draw's idle path paints these
		/// instead of the strip.
		/// </summary>
		private int[] stops = new int[ReelInfo.ReelCount];
		/// <summary>
		/// Rows flagged by SetAnimation; Draw skips them in its idle path, and if any is set the
		/// strip is drawn instead unless the reel sits exactly at stopValue.
		/// </summary>
		private bool[] animated = new bool[ReelInfo.ReelCount];
		/// <summary>
		/// Rows start lit; an unlit row gets the 40% black overlay from DrawLight.
		/// </summary>
		private bool[] light = new bool[ReelInfo.ReelCount];
		/// <summary>
		/// Passed by ref to GenerateStripe and saved through CopyTo and CopyFrom; starts at -1.
		/// </summary>
		private int reelIndex = -1;
		/// <summary>
		/// Times the landing pauses in states 4 and 5.
		/// </summary>
		private TimeBasedAnimation animation = new TimeBasedAnimation();
		private int[] slots;
		/// <summary>
		/// spinningFlag covers the free-scrolling phase and stopFlag the landing sequence;
		/// IsSpinning is true while either is set.
		/// </summary>
		private bool spinningFlag;
		private bool stopFlag;
		private bool breakFlag;
		/// <summary>
		/// Strip pixel position the reel lands on, ReelCount * Height after Spin.
		/// </summary>
		private int stopValue;
		/// <summary>
		/// Pixels left to scroll before landing; Stop zeroes it to force an immediate landing.
		/// </summary>
		private int distance;
		/// <summary>
		/// Pixels the strip moves per Update, also passed to VirtualReel.Draw.
		/// </summary>
		private int speed;
		
		/// <summary>
		/// Keeps OnStop to a single raise per spin; Spin resets it.
		/// </summary>
		private bool stopEventTriggered;
		/// <summary>
		/// Set only in state 15, once the reel has fully settled.
		/// </summary>
		private bool stopped;

		private int lineIndex;

		private VirtualReel virtualReel;

		private Texture2D textureLight;

		/// <summary>
		/// -1 while free-spinning, then 0, 2, 3, 4, 5 and 15 during landing.
		/// </summary>
		private int state;

		private bool blur;

		private bool spinEnd;

		private Vector2 position;

		/// <summary>
		/// Overshoot in pixels, captured in state 4 and eased out in state 5.
		/// </summary>
		private int offs;

		private SymbolMovieAnimation teaser;
		private WildTransformAnimation transform;
		private FeatureReelAnimation respinanimation;

		#endregion

		#region > Events

		public event EventHandler OnStop;

		#endregion

		#region > Properties

		public override Vector2 Position {
			get { return this.position; }
			set { this.position = value; }
		}

		public int SlotX {
			get { return (int)this.Position.X; }
		}

		public int SlotY(int index) {
			// Row 0 is at Position.Y; with Height 100, row 2 is 200 pixels lower.
			return (int)this.Position.Y + (index * ReelInfo.Height);
		}

		public SlotSymbol Symbol(int index) {
			return (SlotSymbol)this.stops[index];
		}

		/// <summary>
		/// Updates the local stop and the shared StopValues matrix together, so both agree for
		/// respins.
		/// </summary>
		public void SwitchSymbol(int index, SlotSymbol symbol) {
			this.stops[index] = (int)symbol;

			//
			// Update respin matrix 
			//

			slotMachine.StopValues.SetValues(this.lineIndex, index, symbol);
		}
		
		public bool IsSpinning {
			// Stays true through every landing state until state 15 clears both flags.
			get { return this.spinningFlag || this.stopFlag; }
		}
		
		public int LineIndex {
			get { return this.lineIndex; }
		}

		public bool Stopped {
			get { return this.stopped; }
		}

		public bool Light(int slot)
		{
			return this.light[slot];
		}

		#endregion

		#region > SlotLine

		/// <summary>
		/// Requires parent to be a Slotmachine, or the cast throws. Strip length grows with
		/// lineIndex: with ReelCount 3, reel 0 gets 12 slots and reel 2 gets 24.
		/// </summary>
		public SlotLine(IWidgetManager manager, IWidget parent, int lineIndex)
			: base(manager, parent) {
			this.slotMachine = (Slotmachine)parent;
			this.lineIndex = lineIndex;

			for (int i = 0; i < ReelInfo.ReelCount; i++) {
				this.light[i] = true;
			}

			this.teaser = new SymbolMovieAnimation("Games/Fruits/Symbols/animation_teaser", 9, 15, SlotAnimationType.None);
			this.teaser.Type = AnimationType.RunOnce;

			this.transform = new WildTransformAnimation(manager, this, this);
			this.respinanimation = new FeatureReelAnimation(manager, this, this);
			this.respinanimation.Visible = false;

			this.slots = new int[4 * ReelInfo.ReelCount + lineIndex * (ReelInfo.ReelCount + 3)];
			this.virtualReel = new VirtualReel(4 * ReelInfo.ReelCount + lineIndex * (ReelInfo.ReelCount + 3), slotMachine, teaser);
		}

		#endregion

		#region > LoadContent

		public override void LoadContent(ContentManager content) {
			this.textureLight = content.Load<Texture2D>(@"Core/Textures/blank");
			this.teaser.LoadContent(content);
			this.respinanimation.LoadContent(content);
			base.LoadContent(content);
		}

		public override void UnLoadContent()
		{			
			this.respinanimation.UnLoadContent();
			this.teaser.ReleaseContent();
			this.textureLight = null;
			base.UnLoadContent();
		}

		#endregion

		#region > Update

		public override void Update(GameTime gameTime) 
		{
			// Overlay animations advance every frame, whether or not the reel is moving.
			teaser.Update(gameTime);
			this.transform.Update(gameTime);
			this.respinanimation.Update(gameTime);

			if (this.spinningFlag || this.stopFlag) {
				// Landing sequence: advances one state per frame while stopFlag is set.
				if (this.stopFlag && !this.breakFlag) {

					// Fast reels
					switch (this.state) 
					{
						#region > State 0

						// On this frame the else branch below moves the strip 70 pixels past
						// stopValue, and state 2 adds 10 more, so the reel overshoots by 80 before
						// settling.
						case 0:
							this.speed = 70;
							this.state = 2;
							break;

						#endregion

						#region > State 1

						case 1:
							this.speed = 30;
							this.state = 3;
							break;
						#endregion

						#region > State 2

						// A teaser enabled here is drawn over Diamond rows in Draw's idle path.
						case 2:
                            this.speed = 10;
                            this.state = 3;

							if (slotMachine.StopValues.NeedTransform(this.lineIndex)) {
								// Start play symbol animation
								this.teaser.Enabled = true;
							}
							break;

						#endregion

                        #region > State 3

                        // Halts movement and starts a 10 ms pause before the settle-back.
                        case 3:
                            this.speed = 0;
                            this.blur = false;
                            this.animation.Start(TimeSpan.FromMilliseconds(10), 1);
                            this.state = 4;
                            break;

						#endregion

						#region > State 4

						case 4:
							this.animation.Update(gameTime);
							if (!this.animation.Enabled) {
								this.state = 5;
								// After the 80-pixel overshoot from states 0 and 2, offs is 80.
								this.offs = stopValue - this.virtualReel.SpinPosition;
								this.animation.Start(TimeSpan.FromMilliseconds(190), -1);
							}
							break;

						#endregion

						#region > State 5

						case 5:
							this.animation.Update(gameTime);
							if (!this.animation.Enabled) {
								this.state = 15;
							}
							this.speed = 0;
							// The offset is scaled by animation.Position: with offs 80 and
							// Position 0.5, the strip sits 40 pixels short of stopValue.
							this.virtualReel.SpinPosition = this.stopValue - (int)Math.Round(this.offs * this.animation.Position);
							break;
						#endregion

						#region > State 15

						// Final settle: snaps exactly to stopValue, clears both flags so
						// IsSpinning turns false, and marks the reel stopped.
						case 15:
							this.stopFlag = false;
							this.spinningFlag = false;
							this.breakFlag = false;
							this.virtualReel.SpinPosition = this.stopValue;
							this.stopped = true;
							this.speed = 0;
							break;

						#endregion

					}

					// Reel stops .. send notification
					if (!this.stopEventTriggered) {
						// Fires on the first landing frame, before the reel has settled; Stopped
						// stays false until state 15.
						this.stopEventTriggered = true;
						if (this.OnStop != null) {
							this.OnStop(this, EventArgs.Empty);
						}
					}

				}

				// The free spin has used up its distance: snap to stopValue and hand over to the
				// landing states.
				if (this.distance <= 0 && this.state == -1) {

					// Slow down reel
					this.virtualReel.SpinPosition = this.stopValue;

					this.stopFlag = true;
					this.spinningFlag = false;

					this.speed = 0;
					this.blur = false;

					this.virtualReel.SpinPosition -= this.speed;

					// Teaser sound 
					if (slotMachine.StopValues.NeedTransform(this.lineIndex))
					{
						manager.SoundManager.PlaySoundNew("teaser");
					}

					// The stop sound plays only when this reel hasn't stopped, the machine isn't
					// stopped and no transform is pending; reel 0 uses "reelstop" and reel n uses
					// "reelstop" followed by n.
					if (!stopped) 
					{
						if (!slotMachine.Stopped) 
						{
							if (!slotMachine.StopValues.NeedTransform(this.lineIndex))
							{
								// 
								// Play reel stop sound
								//
								if (lineIndex == 0)
								{
									manager.SoundManager.PlaySound("reelstop", false);
								}
								else
								{
									manager.SoundManager.PlaySound("reelstop" + lineIndex.ToString(), false);
								}
							}
						}
					}
					this.state = 0;
				} 
				else 
				{
					// Also runs during the landing states, which is how the speeds set in states 0
					// and 2 push the strip past stopValue.
					this.distance -= this.speed;
					this.virtualReel.SpinPosition -= this.speed;
					// Wraps below zero back toward the strip end: with SlotCount 20, ReelCount 3,
					// Height 100 and position -30, the result is 1700 - 30 = 1670.
					if (this.virtualReel.SpinPosition < 0) {
						this.virtualReel.SpinPosition = ((this.virtualReel.SlotCount - ReelInfo.ReelCount) * ReelInfo.Height) - Math.Abs(this.virtualReel.SpinPosition);
					}
				}

			}

			base.Update(gameTime);
		}

		#endregion

		#region > Draw

		public override void Draw(SpriteBatch spriteBatch) 
		{
			Rectangle destRect = new Rectangle((int)this.Position.X, (int)this.Position.Y,
				ReelInfo.Width, ReelInfo.Height * ReelInfo.ReelCount);

			// While moving, the virtual reel renders the scrolling strip with blur and the current
			// speed.
			if ((this.spinningFlag || this.stopFlag) && !this.breakFlag) {				
				this.virtualReel.Draw(spriteBatch, destRect, this.blur, this.FadeColor, this.speed, this.spinEnd);
			} 
			else 
			{
				bool animationRunning = false;
				for (int i = 0; i < ReelInfo.ReelCount; i++) {
					if (this.animated[i]) {
						animationRunning = true;
						break;
					}
				}
			
				// Individual stop symbols are drawn when no row is animated, or when the reel
				// rests exactly on stopValue.
				if (!animationRunning || (this.virtualReel.SpinPosition == this.stopValue && !this.breakFlag)) {

					Vector2 destRectDesign = this.Position;

					for (int i = 0; i < ReelInfo.ReelCount; i++) {
						// Draw
						if (!this.animated[i] && !SlotInfo.IsBonus((SlotSymbol)stops[i])) {
							int stopV = this.stops[i];

							// Draw symbol
							Texture2D texture = this.slotMachine.sheetSymbols.Texture;
							Rectangle sourceRectDesign = this.slotMachine.sheetSymbols.SourceRectangle(this.stops[i]);

							// While the teaser is enabled, a Diamond row shows the teaser
							// animation instead of its static sprite.
							if (stopV == (int)SlotSymbol.Diamond && teaser.Enabled)
							{
								// Draw teaser symbol
								teaser.Draw(spriteBatch, destRectDesign, Color.White, false);
							}
							else
							{
								spriteBatch.Draw(texture, destRectDesign, sourceRectDesign, this.FadeColor);
							}

							// Overlay light
							if (!this.light[i])
								DrawLight(spriteBatch, i, false);
						}
						destRectDesign.Y += ReelInfo.Height;
					}
				} 
				else 
				{
					// Animated rows with the reel away from stopValue fall back to the static,
					// unblurred strip.
					this.virtualReel.Draw(spriteBatch, destRect, false, this.FadeColor, this.speed, this.spinEnd);
				}
			}
			
			base.Draw(spriteBatch);
		}

		/// <summary>
		/// Transform and respin overlays are kept out of Draw so they can be drawn in a separate
		/// pass.
		/// </summary>
		public void DrawOverlay(SpriteBatch spriteBatch)
		{
			this.transform.Draw(spriteBatch);
			this.respinanimation.Draw(spriteBatch);
		}

		#endregion

		#region > Initialize

		public override void Initialize() {
			// Fills the strip and takes the initial visible stops from it.
			GenerateSlots();
		}

		#endregion

		#region > ShowRespin

		/// <summary>
		/// Only locked lines react: true fades the respin animation in over 300 ms, and false fades
		/// it out over 200 ms if it is visible.
		/// </summary>
		public void ShowRespin(bool value)
		{
			if (slotMachine.StopValues.IsLocked(this.lineIndex))
			{
				if (value)
				{
					this.respinanimation.FadeInTransition(TimeSpan.FromMilliseconds(300));
				}
				else
				{
					if(this.respinanimation.Visible)
						this.respinanimation.FadeOutTransition(TimeSpan.FromMilliseconds(200));
				}
			}
		}

		#endregion

		#region > CopyTo

		/// <summary>
		/// Writes the visible stops and reelIndex into the matrix; CopyFrom reads both back.
		/// </summary>
		public void CopyTo(SlotMatrix matrix)
		{
			for(int i=0;i<ReelInfo.ReelCount;i++)
			{
				matrix.SetValues(this.lineIndex, i, (SlotSymbol)stops[i]);
			}
			matrix.ReelIndex[this.lineIndex] = this.reelIndex;
		}

		#endregion

		#region > CopyFrom

		/// <summary>
		/// Rebuilds the strip around the stored stops. A fresh stripe fills the slots, then
		/// reelIndex is taken from the matrix, replacing whatever GenerateStripe left in it by ref.
		/// </summary>
		public void CopyFrom(SlotMatrix matrix) 
		{
			// save visible stopps
			for (int i = 0; i < ReelInfo.ReelCount; i++) {
				this.stops[i] = (int)matrix.GetValues(this.lineIndex, i);
			}

			// generated slots w/o LineRequests
			int[] slots = new int[virtualReel.SlotCount];
			this.slotMachine.PARSheet.GenerateStripe(slots, LineIndex, ReelInfo.ReelCount, ref reelIndex);

			this.reelIndex = matrix.ReelIndex[this.lineIndex];
			for (int i = this.slots.GetLowerBound(0); i <= this.slots.GetUpperBound(0); i++) {
				this.slots[i] = slots[i];
			}

			// With ReelCount 3, s runs 4, 3, 2, so stops 0 to 2 land at SlotCount-4, -3 and -2.
			int s = ReelInfo.ReelCount + 1;
			int r = 0;
			while (s >= 2) {
				this.slots[virtualReel.SlotCount - s] = this.stops[r];
				s--;
				r++;
			}
			this.virtualReel.SetSlots(this.slots);
			this.virtualReel.SpinPosition = ReelInfo.Height * (this.virtualReel.SlotCount - ReelInfo.ReelCount);
		}

		#endregion

		#region > AddedToManager

		public override void AddedToManager() {
			base.AddedToManager();
		}

		public override void RemovedFromManager() {
			base.RemovedFromManager();
		}

		#endregion

		#region > SwitchLight

		public void SwitchLight(int index, bool value)
		{
			this.light[index] = value;
		}

		#endregion

		#region > DrawLight

		/// <summary>
		/// Dims one row with the blank texture at 40% black. With batchDraw true it wraps its own
		/// Begin and End, and finally makes End run even if Draw throws.
		/// </summary>
		public void DrawLight(SpriteBatch batch, int slot, bool batchDraw)
		{
			if (batchDraw)
				batch.Begin();
			try
			{
				Rectangle destRect = new Rectangle((int)Position.X, (int)Position.Y + slot * ReelInfo.Height,
						ReelInfo.Width, ReelInfo.Height);
				batch.Draw(this.textureLight, destRect, Color.Black * 0.40f);
			}
			finally
			{
				if(batchDraw)
					batch.End();
			}
		}

		#endregion

		#region > GenerateSlots

		/// <summary>
		/// With ReelCount 3, s runs 5, 4, 3, so the stops come from SlotCount-5 to -3, the same
		/// slots where a later Spin places the previous stops.
		/// </summary>
		protected void GenerateSlots() 
		{
			// Generate stripe
			slotMachine.PARSheet.GenerateStripe(this.slots, this.LineIndex, ReelInfo.ReelCount, ref reelIndex);

			int s = ReelInfo.ReelCount + 2;
			for (int i = this.stops.GetLowerBound(0); i <= this.stops.GetUpperBound(0); i++) 
			{
				this.stops[i] = this.slots[this.virtualReel.SlotCount - s];
				s--;
			}
			this.virtualReel.SetSlots(this.slots);

		}

		#endregion

		#region > Restore

		/// <summary>
		/// Writes the matrix's symbols into the tail of the current strip and into stops, without
		/// regenerating the stripe or moving SpinPosition.
		/// </summary>
		public void Restore(SlotMatrix matrix) 
		{
			int[] newSlots = this.virtualReel.GetSlots;
			newSlots[this.virtualReel.SlotCount - 5] = (int)matrix.GetValues(this.lineIndex, 0);
			newSlots[this.virtualReel.SlotCount - 4] = (int)matrix.GetValues(this.lineIndex, 1);
			newSlots[this.virtualReel.SlotCount - 3] = (int)matrix.GetValues(this.lineIndex, 2);
			newSlots[this.virtualReel.SlotCount - 2] = (int)matrix.GetValues(this.lineIndex, 0);
			this.virtualReel.SetSlots(newSlots);

			this.stops[0] = (int)matrix.GetValues(this.lineIndex, 0);
			this.stops[1] = (int)matrix.GetValues(this.lineIndex, 1);
			this.stops[2] = (int)matrix.GetValues(this.lineIndex, 2);
		}

		#endregion

		#region > SetAnimation

		public void SetAnimation(int index, bool value) 
		{
			this.animated[index] = value;
		}
	
		#endregion

		#region > Spin

		/// <summary>
		/// order sets the strip length and so how long the reel runs: with ReelCount 3, order 0
		/// gives 18 slots and each higher order adds 4. The previous stops are kept as requests,
		/// and the matrix's values become the new stops.
		/// </summary>
		public void Spin(SlotMatrix matrix, int order) 
		{
			this.virtualReel.Init(4 * ReelInfo.ReelCount + order * (ReelInfo.ReelCount + 1) + 6);
			this.slots = new int[this.virtualReel.SlotCount];

			int[] requests = new int[ReelInfo.ReelCount];
			for (int i = 0; i < ReelInfo.ReelCount; i++)
				requests[i] = stops[i];

			for (int i = 0; i < ReelInfo.ReelCount; i++)
				stops[i] = (int)matrix.GetValues(LineIndex, i);

			int[] newSlots = new int[this.virtualReel.SlotCount];

			this.reelIndex = this.slotMachine.StopValues.ReelIndex[this.lineIndex] - 1;
			
			this.slotMachine.PARSheet.GenerateStripe(newSlots, LineIndex, ReelInfo.ReelCount, ref reelIndex);

			for (int i = this.slots.GetLowerBound(0); i <= this.slots.GetUpperBound(0); i++)
				this.slots[i] = newSlots[i];

			// Set requests
			this.slots[4] = stops[0];
			this.slots[5] = stops[1];
			this.slots[6] = stops[2];

			this.slots[this.virtualReel.SlotCount - 5] = requests[0];
			this.slots[this.virtualReel.SlotCount - 4] = requests[1];
			this.slots[this.virtualReel.SlotCount - 3] = requests[2];

			// Start
			this.spinningFlag = true;
			this.stopFlag = false;
			
			this.virtualReel.SetSlots(this.slots);
			// Start and stop positions give distance = Height * (SlotCount - 2 * ReelCount - 3);
			// with SlotCount 18 and ReelCount 3 that is 9 rows.
			this.virtualReel.SpinPosition = ReelInfo.Height * (this.virtualReel.SlotCount - (ReelInfo.ReelCount + 3));
			this.stopValue = ReelInfo.ReelCount * ReelInfo.Height;
			this.distance = this.virtualReel.SpinPosition - this.stopValue;
			this.speed = 60;
			this.stopEventTriggered = false;
			this.stopped = false;

			this.blur = true;

			// Starting 
			this.state = -1;

			this.spinEnd = false;
		}

		#endregion

		#region > Stop

		/// <summary>
		/// Acts only during a free spin: jumping to stopValue with zero distance makes the next
		/// Update start the landing sequence at once.
		/// </summary>
		public void Stop() 
		{
			if (this.spinningFlag) {
				this.virtualReel.SpinPosition = this.stopValue;
                this.distance = 0;
			}
		}

		#endregion

		#region > TransformWildSymbol

		/// <summary>
		/// Loads the wild transform only for lines whose StopValues need it; StartTransform uses
		/// the same check.
		/// </summary>
		public void LoadTransformIfNeeded()
		{
			if (slotMachine.StopValues.NeedTransform(lineIndex))
			{
				transform.LoadContent(null);
			}
		}
		
		/// <summary>
		/// True until the transform animation reports that it has finished.
		/// </summary>
		public bool Transforming
		{
			get
			{
				return !transform.IsFinished;
			}
		}

		public void StartTransform()
		{
			if (slotMachine.StopValues.NeedTransform(lineIndex))
			{
				transform.Start();
			}
		}

		#endregion
	}
}
