/*
 * Draws and drives a slot-machine control bar: a sprite-sheet background, ten buttons, text
 * widgets for score values and win messages, an optional progress bar and a scaling status
 * indicator. CreateControls runs from the constructor and stores each button in an array indexed
 * by its SlotGameBarButton value, so every public button method finds its button by casting the
 * enum to int. The score properties keep integer fields and their text widgets in step, either
 * setting text directly or letting the widget animate the change. DoUpdate advances the animations
 * whose positions DoDraw and DrawProgress read, and clicks reach listeners through OnButtonClick
 * with the matching enum value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Localization;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI2;
using SpriteFontText = RENNONEX.Core.UI.SpriteFontText;
using SpriteSheetRuntime;

namespace RENNONEX.UI {

	public class SlotGameBar3 : PlayerUserInterface {

		private SpriteSheet sheet;
		private Texture2D blank;

		private SpriteFontText textPunktegewinn;
		private SpriteFontText textPunktespeicher;
		private SpriteFontText textEinsatz;
		private SpriteFontText textFreeGames;
		private SpriteFontText textEinsatzFreeGames;
		private SpriteFontText textLineWin;
		private SpriteFontText textGameWin;
		private SpriteFontText textStatus;

		/// <summary>
		/// Backing values for the score properties; the text widgets show them but may lag behind
		/// while an animated add is still counting.
		/// </summary>
		private int punkteSpeicher;
        private int punkteGewinn;
        private int einsatz;

        private bool freegames;

		private Color textColor = Color.White;

		/// <summary>
		/// status_visible is always the opposite of the win text's visibility, as
		/// SwitchPunkteGewinn sets both; status_scale is the draw scale of the status indicator and
		/// is fed by aniStatusBig.
		/// </summary>
		private bool status_visible = true;
		private float status_scale = 1.0f;
		
		/// <summary>
		/// progress is the current target value; progress_step is the distance of the last change,
		/// which DrawProgress uses to interpolate the fill while aniProgress runs.
		/// </summary>
		private int progress;
		private int progress_step;

		private bool progress_boost;

		#region Buttons

		private UISlotGameBarButton3 btnStart;
		private UISlotGameBarButton3 btnPaytable;
		private UISlotGameBarButton3 btnGamble;
		private UISlotGameBarButton3 btnCollect;
		private UISlotGameBarButton3 btnBetInc;
		private UISlotGameBarButton3 btnBetDec;
		private UISlotGameBarButton3 btnAutostart;
		private UISlotGameBarButton3 btnStop;
		private UISlotGameBarButton3 btnMoreInfo;
		private UISlotGameBarButton3 btnSkip;

		#endregion

		#region Animationen
		private TimeBasedAnimation aniStatusBig = new TimeBasedAnimation();
		private TimeBasedAnimation aniProgress = new TimeBasedAnimation();
		private TimeBasedAnimation aniProgressGlow = new TimeBasedAnimation();
		#endregion

		/// <summary>
		/// Indexed by (int)SlotGameBarButton, so the size of 10 must cover every enum value used;
		/// CreateControls fills each slot, and an empty slot would throw in the button methods.
		/// </summary>
		private UISlotGameBarButton3[] buttons = new UISlotGameBarButton3[10];

		public event EventHandler<SlotGameBarEventArgs> OnButtonClick;

		/// <summary>
		/// When Progressbar is true, DrawProgress runs before the background. ProgressMax is the
		/// value that fills the bar: with a fill 400 px wide and ProgressMax 100, Progress 25 draws
		/// 100 px.
		/// </summary>
		public bool Progressbar = true;
		public int ProgressMin = 0;
		public int ProgressMax = 100;

		public SlotGameBar3(IWidgetManager manager, IWidget parent)
			: base(manager, parent) {

			// The child widgets are built here, before any content load, so the property setters
			// that write to text widgets can be used from construction on.
			CreateControls();
			
			ContentName = "default";

			this.Enabled = true;

		}
		
		/// <summary>
		/// Changes only visibility; Enabled, Highlighted and Down are left as they are.
		/// </summary>
		public void SwitchButton(SlotGameBarButton button, bool value) {
			
			buttons[(int)button].Visible = value;
			
		}
		
		/// <summary>
		/// Shows every button in the list and hides, disables and unhighlights all others. Listed
		/// buttons are only made visible, so their Enabled state stays what it was. The parameter
		/// shadows the field, hence this.buttons for the array.
		/// </summary>
		public void SwitchButton(SlotGameBarButton[] buttons) {
            
            for (int z = this.buttons.GetLowerBound(0); z <= this.buttons.GetUpperBound(0); z++) {

                SlotGameBarButton button = this.buttons[z].Button;

                // In free games BetDec, BetInc and Gamble are skipped entirely, so the FreeGames
                // setter's hiding of the bet buttons is not undone here.
                if (FreeGames && (button == SlotGameBarButton.BetDec || button == SlotGameBarButton.BetInc || button == SlotGameBarButton.Gamble))
                    continue;
                
                if (!buttons.Contains(button)) {
					this.buttons[(int)button].Highlighted = false;
					this.buttons[(int)button].Visible = false;
					this.buttons[(int)button].Enabled = false;
				} else {
					this.buttons[(int)button].Visible = true;
				}
				
			}
		}

		public void EnableButton(SlotGameBarButton button, bool value) {
			
			buttons[(int)button].Enabled = value;
			
		}

		public bool ButtonIsEnabled(SlotGameBarButton button) {
			
			return buttons[(int)button].Enabled;
			
		}

		public void BlinkButton(SlotGameBarButton button, bool value) {
			
			buttons[(int)button].Blink = value;
			
		}

		/// <summary>
		/// Has an effect only on buttons with AllowDown, which CreateControls sets for Paytable,
		/// Autostart and Stop.
		/// </summary>
		public void DownButton(SlotGameBarButton button, bool value) {
			
			if (buttons[(int)button].AllowDown) {
				buttons[(int)button].Down = value;
			}
			
		}
		
		public bool ButtonIsDown(SlotGameBarButton button) {
			
			return buttons[(int)button].Down;
			
		}
        
		/// <summary>
		/// The setter rewrites the text on every assignment, even when the value is unchanged.
		/// </summary>
		public override int Punktespeicher {
			get {
				return punkteSpeicher;
			}
			set {
				if (punkteSpeicher != value) {
					punkteSpeicher = value;
				}
				textPunktespeicher.Text = punkteSpeicher.ToString();
			}
		}

        /// <summary>
        /// Acts only on a change. A positive value shows the win text; zero or a negative value
        /// hides it and restarts the status indicator's grow animation through SwitchPunkteGewinn.
        /// </summary>
        public override int Punktegewinn {
			get {
				return punkteGewinn;
			}
			set {
                if (punkteGewinn != value) {
                    punkteGewinn = value;
                    if (punkteGewinn == 0)
                    {
                        textPunktegewinn.Text = "0";
                    }
                    else
                    {
                        textPunktegewinn.Text = value.ToString();
                    }
                    SwitchPunkteGewinn(Punktegewinn > 0);
				}
			}
		}
        
        /// <summary>
        /// Both bet texts are written so that toggling FreeGames always shows the current bet.
        /// </summary>
        public override int Einsatz {
			get {
				return einsatz;
			}
			set {
				if (einsatz != value) {
					einsatz = value;
                    textEinsatz.Text = einsatz.ToString();
                    textEinsatzFreeGames.Text = einsatz.ToString();
				}
			}
		}

		/// <summary>
		/// The field changes at once while the text widget counts by addValue over time;
		/// InAnimation reports true until it finishes. A negative add keeps the text visible during
		/// the count, and textPunktegewinn_OnFinished hides it once the field is zero.
		/// </summary>
		public override void AddPunktegewinn(int addValue, TimeSpan time) {

			SwitchPunkteGewinn(addValue != 0);

			punkteGewinn += addValue;

			textPunktegewinn.AnimateValue(addValue, time);


		}

        /// <summary>
        /// Non-animated variant: the text jumps straight to the new total.
        /// </summary>
        public void AddPunktegewinn(int addValue)
        {
            SwitchPunkteGewinn(addValue != 0);

            punkteGewinn += addValue;

            textPunktegewinn.Text = punkteGewinn.ToString();
        }


		public override void AddPunktespeicher(int addValue, TimeSpan time) {

			punkteSpeicher += addValue;

			textPunktespeicher.AnimateValue(addValue, time);

		}

		/// <summary>
		/// Moves the win into the store. With win 50 and store 100: AddPunktespeicher(50) sets
		/// store to 150 and animates +50, then AddPunktegewinn(-50) sets win to 0 and counts down.
		/// By then punkteGewinn is already 0, so the last two lines leave the values at 150 and 0.
		/// </summary>
		public void GewinnBuchen(TimeSpan time) {
			AddPunktespeicher(Punktegewinn, time);
			AddPunktegewinn(-1 * Punktegewinn, time);
			punkteSpeicher += punkteGewinn;
			punkteGewinn = 0;
		}
		
		/// <summary>
		/// True while either score text is still counting, which callers can poll before the next
		/// step.
		/// </summary>
		public override bool InAnimation {
			get {
				return (textPunktegewinn.InAnimation || textPunktespeicher.InAnimation);
			}
		}

		/// <summary>
		/// Stops both counting animations.
		/// </summary>
		public override void AbortAnimation() {
			textPunktespeicher.AbortAnimation();
			textPunktegewinn.AbortAnimation();
		}
		
		/// <summary>
		/// Gates HandleInput; while false, the base input handling is skipped for the whole bar.
		/// </summary>
		public bool Enabled { get; set; }
		
		/// <summary>
		/// Acts only on a change: hides the bet buttons and the normal bet text, and shows the
		/// free-game counter and the second bet text at its other position.
		/// </summary>
		public bool FreeGames {
			get { return freegames; }
			set {
				if (freegames != value) {
					
					freegames = value;
					
					btnBetDec.Visible = !freegames;
					btnBetInc.Visible = !freegames;

					textEinsatz.Visible = !freegames;

					textFreeGames.Visible = freegames;
					textEinsatzFreeGames.Visible = freegames;

				}
			}
		}
		
		/// <summary>
		/// Shows the games left, for example total 10 and played 3 gives "7", and switches into
		/// free-game mode first if needed.
		/// </summary>
		public void UpdateFreeGames(int played, int total, int multiplier)
        {
			
			if (!FreeGames)
				FreeGames = true;
				
			textFreeGames.Text = (total - played).ToString();
			
		}
		
		/// <summary>
		/// Shows the passed number as it is, also switching into free-game mode if needed.
		/// </summary>
		public void UpdateFreeGames(int played) {
			
			if (!FreeGames)
				FreeGames = true;
				
			textFreeGames.Text = played.ToString();

		}
		
		/// <summary>
		/// A decrease starts aniProgress for 1000 ms with direction 1; an increase starts it for
		/// 500 ms with direction -1. progress_step holds the absolute distance, so going from 40 to
		/// 70 stores 30.
		/// </summary>
		public int Progress {
			get {
				return progress;
			}
			set {
				if (progress != value) {
					if (value < progress) {
						progress_step = progress - value;
						aniProgress.Start(TimeSpan.FromMilliseconds(1000), 1);
					} else {
						progress_step = value - progress;
						aniProgress.Start(TimeSpan.FromMilliseconds(500), -1);
					}
					progress = value;
				}
			}
		}

		/// <summary>
		/// Turning boost on starts the 700 ms glow; DoUpdate restarts it with the opposite
		/// direction whenever it ends, which makes it pulse until boost is turned off.
		/// </summary>
		public bool ProgressBoost {
			get {
				return progress_boost;
			}
			set {
				if (progress_boost != value) {
					progress_boost = value;
					if (!progress_boost) {
						aniProgressGlow.Stop();
					} else {
						aniProgressGlow.Start(TimeSpan.FromMilliseconds(700), 1);
					}
				}
			}
		}
		
		/// <summary>
		/// Applies only to the three message texts; the score texts keep their own colours.
		/// </summary>
		public Color TextColor {
			get {
				return textColor;
			}
			set {
				if (textColor != value) {
					textColor = value;
					textLineWin.TextColor = textColor;
					textGameWin.TextColor = textColor;
                    textStatus.TextColor = textColor;
				}
			}
		}

		/// <summary>
		/// Clears the message when either line or pays is 0. The scatter format receives only the
		/// pays, and the line format receives line and pays in that order.
		/// </summary>
		public void UpdateLinePays(int line, int pays, bool scatter) {

			if (line == 0 || pays == 0) {
				textLineWin.Text = "";
				return;
			}
			
			if (scatter) {
				textLineWin.Text = String.Format(MultiLanguageSupport.GetLocalizedString("scatterpays"), pays.ToString());
			} else {
				textLineWin.Text = String.Format(MultiLanguageSupport.GetLocalizedString("linepays"), line.ToString(), pays.ToString());
			}

		}
		
		/// <summary>
		/// An empty string also hides the status backdrop drawn in DoDraw.
		/// </summary>
		public string StatusText {
			get {
				return textStatus.Text;
			}
			set {
				textStatus.Text = value;
			}
		}

		/// <summary>
		/// Clears on 0; in free games a different localized format key is used.
		/// </summary>
		public void UpdateGamePays(int pays) {

			if (pays == 0) {
				textGameWin.Text = "";
				return;
			}

			if (freegames) {
				textGameWin.Text = String.Format(MultiLanguageSupport.GetLocalizedString("gamepays_feature"), pays.ToString());
			} else {
				textGameWin.Text = String.Format(MultiLanguageSupport.GetLocalizedString("gamepays"), pays.ToString());
			}

		}

		public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures) {

			if (Enabled) {
				base.HandleInput(touchState, gestures);
			}

			return;

		}

		protected override void DoUpdate(GameTime gameTime) {

			aniProgress.Update(gameTime);
			aniProgressGlow.Update(gameTime);

			// Restarting with the flipped direction whenever the glow animation ends keeps the
			// boost glow going back and forth.
			if (!aniProgressGlow.Enabled && progress_boost) {
				aniProgressGlow.Start(TimeSpan.FromMilliseconds(700), aniProgressGlow.Direction * -1);
			}
			
			// status_scale is copied only while the animation runs, so after it ends the last
			// position stays in use.
			if (aniStatusBig.Enabled) {
				aniStatusBig.Update(gameTime);
				status_scale = aniStatusBig.Position;
			}

			base.DoUpdate(gameTime);

		}

		protected override void DoLoadContent(ContentManager content) {

			blank = content.Load<Texture2D>("Core/Textures/blank");
			sheet = content.Load<SpriteSheet>("Gamebar/gamebar3");

			// The bar takes its size from sheet frame 0, the background, which AfterLoadContent
			// needs for placement.
			Height = sheet.SourceRectangle(0).Height;
			Width = sheet.SourceRectangle(0).Width;
			
		}
		
		/// <summary>
		/// Drops the references to the texture and sheet before the base unload.
		/// </summary>
		public override void UnLoadContent() {
			sheet = null;
			blank = null;
			base.UnLoadContent();
		}
		
		protected override void AfterLoadContent() {

			// Bottom-aligns the bar 10 px above y = 800: a Height of 90 gives y = 700.
			TopLeft = new Vector2(34, 800 - (Height + 10));

			base.AfterLoadContent();

		}

		protected override void DoDraw(SpriteBatch spriteBatch, Color color) {

			// The progress bar uses its own Begin/End batches and is drawn first, so the
			// background drawn next lies over it.
			if (Progressbar) {
				DrawProgress(spriteBatch, color);
			}
			
			spriteBatch.Begin();

			// try/finally keeps Begin and End paired even if a draw throws, since a second Begin
			// without End makes SpriteBatch throw.
			try
			{
                //Haupttexture zeichnen
				spriteBatch.Draw(sheet.Texture, Position, sheet.SourceRectangle(0), color);
				
				//Freegame Textur zeichnen
				if (freegames)
				{
					spriteBatch.Draw(sheet.Texture, Position + new Vector2(554, 4), sheet.SourceRectangle(7), color);
				}
				
				//Auswahlstatustext
				if (textStatus.Text != "")
				{
					// Frame 6 is centred horizontally and placed above the bar's top edge,
					// overlapping it by 1 px, at 80% opacity.
					spriteBatch.Draw(sheet.Texture, Position + new Vector2((Width / 2) - (sheet.SourceRectangle(6).Width / 2), -sheet.SourceRectangle(6).Height + 1), sheet.SourceRectangle(6), color * 0.8f);
				}
				

				if (status_visible)
				{
					// The origin is set to the frame's centre so scaling grows from the middle;
					// adding partsSize to the position puts the unscaled frame's top-left at (928,
					// 33).
					Vector2 partsSize = new Vector2(sheet.SourceRectangle(10).Width / 2, sheet.SourceRectangle(10).Height / 2);
					spriteBatch.Draw(sheet.Texture, Position + new Vector2(928, 33) + partsSize, sheet.SourceRectangle(10), color, 0, partsSize, status_scale, SpriteEffects.None, 0);
				}
				
			}
			finally {
				spriteBatch.End();
			}

		}

		/// <summary>
		/// Returns b + c * ((t/d - 1)^3 + 1), a curve that starts fast and slows toward the end.
		/// </summary>
		protected static double CubicEaseOut(double t, double b, double c, double d) {
			return c*((t=t/d-1)*t*t + 1) + b;
		}
		
		/// <summary>
		/// Returns b + c * (t/d)^3; halfway, with t/d = 0.5, this gives b + 0.125c.
		/// </summary>
		protected static double CubicEaseIn(double t, double b, double c, double d) {
			return c*(t/=d)*t*t + b;
		}

		protected void DrawProgress(SpriteBatch spriteBatch, Color color) {

			// The backdrop uses frame 8's size but is moved to (161, 76) within the bar and drawn
			// with the blank texture as 80% black.
			Rectangle part = sheet.SourceRectangle(8);
			part.X = 161;
			part.Y = 76;
			part.Offset((int)Position.X, (int)Position.Y);

			spriteBatch.Begin();
			
			try
			{
            
				spriteBatch.Draw(blank, part, Color.Black * 0.8f);
				
				// The fill uses frame 9 while boost is on, else frame 8, and its width is then cut
				// to the progress.
				if (ProgressBoost) {
					part = sheet.SourceRectangle(9);
				} else {
					part = sheet.SourceRectangle(8);
				}
	            
				if (aniProgress.Enabled) {
	            
					// The durations cancel, so progress_relative is simply the animation position
					// cubed: position 0.5 gives 0.125.
					double progress_relative = CubicEaseIn(aniProgress.Duration.TotalSeconds * aniProgress.Position, 0, 1, aniProgress.Duration.TotalSeconds);
	            
					if (aniProgress.Direction > 0) {
						// Width is W * (1 - relative): for W = 400 and relative 0.125 this gives
						// 350.
						part.Width = sheet.SourceRectangle(8).Width - (int)(sheet.SourceRectangle(8).Width * progress_relative);
					} else {
						// Width is W / ProgressMax * (Progress - step * relative): for W = 400,
						// max 100, Progress 70, step 30 and relative 0.125, this is 4 * 66.25 =
						// 265.
						part.Width = (int)Math.Round((((float)sheet.SourceRectangle(8).Width / ProgressMax) * (float)(Progress - progress_step * progress_relative)));
					}
	            
				} else {
					part.Width = (int)Math.Round((((float)sheet.SourceRectangle(8).Width / ProgressMax) * Progress));
				}
	            
				// A zero or negative width is not drawn; the glow pass below reuses the same part.
				if (part.Width > 0) {
					spriteBatch.Draw(sheet.Texture, Position + new Vector2(161, 76), part, Color.White);
				}
			}
			finally {
				spriteBatch.End();
			}

			if (progress_boost) {

				// Additive blending brightens the fill, with alpha 0.5 times the glow position, so
				// the pulse shows as changing brightness.
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
				
				try
				{

					if (part.Width > 0) {
						spriteBatch.Draw(sheet.Texture, Position + new Vector2(161, 76), part, Color.White * (0.5f * aniProgressGlow.Position));
					}
				}
				finally {
					spriteBatch.End();
				}
			}


		}

		/// <summary>
		/// Start, Skip, Collect and MoreInfo share the position (1186, 4), and Autostart, Stop and
		/// Gamble share (26, 4). Visibility decides which one of each group shows, and Skip,
		/// Gamble, Collect, Stop and MoreInfo start hidden.
		/// </summary>
		protected void CreateControls() {

			btnStart = new UISlotGameBarButton3(manager, this);
			btnStart.Button = SlotGameBarButton.Start;
			btnStart.TopLeft = new Vector2(1186, 4);
			btnStart.OnClick += button_OnClick;
			buttons[(int)btnStart.Button] = btnStart;

			btnSkip = new UISlotGameBarButton3(manager, this);
			btnSkip.Button = SlotGameBarButton.Skip;
			btnSkip.Visible = false;
			btnSkip.TopLeft = new Vector2(1186, 4);
			btnSkip.OnClick += button_OnClick;
			buttons[(int)btnSkip.Button] = btnSkip;

			btnPaytable = new UISlotGameBarButton3(manager, this);
			btnPaytable.Button = SlotGameBarButton.Paytable;
			btnPaytable.TopLeft = new Vector2(178, 11);
			btnPaytable.AllowDown = true;
			btnPaytable.OnClick += button_OnClick;
			buttons[(int)btnPaytable.Button] = btnPaytable;

			btnGamble = new UISlotGameBarButton3(manager, this);
			btnGamble.Button = SlotGameBarButton.Gamble;
			btnGamble.TopLeft = new Vector2(26, 4);
			btnGamble.Visible = false;
			btnGamble.Enabled = false;
			btnGamble.OnClick += button_OnClick;
			buttons[(int)btnGamble.Button] = btnGamble;
			
			btnCollect = new UISlotGameBarButton3(manager, this);
			btnCollect.Button = SlotGameBarButton.Collect;
			btnCollect.TopLeft = new Vector2(1186, 4);
			btnCollect.Visible = false;
			btnCollect.OnClick += button_OnClick;
			buttons[(int)btnCollect.Button] = btnCollect;

			btnAutostart = new UISlotGameBarButton3(manager, this);
			btnAutostart.Button = SlotGameBarButton.Autostart;
            btnAutostart.TopLeft = new Vector2(26, 4);
			btnAutostart.AllowDown = true;
			btnAutostart.OnClick += button_OnClick;
			buttons[(int)btnAutostart.Button] = btnAutostart;
			
			btnStop = new UISlotGameBarButton3(manager, this);
			btnStop.Button = SlotGameBarButton.Stop;
			btnStop.TopLeft = new Vector2(26, 4);
			btnStop.Visible = false;
			btnStop.AllowDown = true;
			btnStop.OnClick += button_OnClick;
			buttons[(int)btnStop.Button] = btnStop;
			
			btnMoreInfo = new UISlotGameBarButton3(manager, this);
			btnMoreInfo.Button = SlotGameBarButton.MoreInfo;
			btnMoreInfo.TopLeft = btnStart.TopLeft;
			btnMoreInfo.Visible = false;
			btnMoreInfo.Enabled = false;
			btnMoreInfo.OnClick += button_OnClick;
			buttons[(int)btnMoreInfo.Button] = btnMoreInfo;
			
			btnBetInc = new UISlotGameBarButton3(manager, this);
			btnBetInc.Button = SlotGameBarButton.BetInc;
            btnBetInc.TopLeft = new Vector2(555, 11);
			btnBetInc.OnClick += button_OnClick;
			buttons[(int)btnBetInc.Button] = btnBetInc;
			
			btnBetDec = new UISlotGameBarButton3(manager, this);
			btnBetDec.Button = SlotGameBarButton.BetDec;
            btnBetDec.TopLeft = new Vector2(777, 11);
			btnBetDec.OnClick += button_OnClick;
			buttons[(int)btnBetDec.Button] = btnBetDec;

			textPunktespeicher = new SpriteFontText(manager, this, "Gamebar/fontScoreSmall");
			textPunktespeicher.Alignment = TextAlignment.taRight;
			textPunktespeicher.Spacing = -8;
            textPunktespeicher.TopLeft = new Vector2(533, 51);
			textPunktespeicher.TextColor = Color.White;

			textEinsatz = new SpriteFontText(manager, this, "Gamebar/fontScoreSmall");
			textEinsatz.Alignment = TextAlignment.taRight;
            textEinsatz.TopLeft = new Vector2(757, 51);
			textEinsatz.Spacing = -8;
			textEinsatz.TextColor = Color.White;
			
			textPunktegewinn = new SpriteFontText(manager, this, "Gamebar/fontScore");
			textPunktegewinn.TopLeft = new Vector2(1160, 59);
			textPunktegewinn.Alignment = TextAlignment.taRight;
			textPunktegewinn.Spacing = -6;
			textPunktegewinn.TextColor = Color.White;
			textPunktegewinn.Text = "0";
			textPunktegewinn.Visible = false;
			// Lets the win text hide itself once a count down to zero has finished.
			textPunktegewinn.OnFinished += textPunktegewinn_OnFinished;

			textFreeGames = new SpriteFontText(manager, this, "Gamebar/fontMessage");
			textFreeGames.Alignment = TextAlignment.taCenter;
            textFreeGames.TopLeft = new Vector2(628, 51);
			textFreeGames.TextColor = Color.Yellow;
			textFreeGames.Spacing = 2;
			textFreeGames.Visible = false;
			
			textEinsatzFreeGames = new SpriteFontText(manager, this, "Gamebar/fontScoreSmall");
			textEinsatzFreeGames.Alignment = TextAlignment.taRight;
            textEinsatzFreeGames.TopLeft = new Vector2(830, 51);
			textEinsatzFreeGames.Spacing = -8;
			textEinsatzFreeGames.TextColor = Color.White;
			textEinsatzFreeGames.Visible = false;
            
			textLineWin = new SpriteFontText(manager, this, "Gamebar/fontMessage");
			textLineWin.Alignment = TextAlignment.taLeft;
			textLineWin.TopLeft = new Vector2(56, -14);
			textLineWin.TextColor = Color.White;
			textLineWin.ShadowOffset = new Vector2(0, 1);
			textLineWin.DropShadow = true;
			textLineWin.Scale = 0.6f;
			textLineWin.Text = "";
			textLineWin.Spacing = 2;

			textGameWin = new SpriteFontText(manager, this, "Gamebar/fontMessage");
			textGameWin.Alignment = TextAlignment.taRight;
			textGameWin.TopLeft = new Vector2(1293, -14);
			textGameWin.TextColor = Color.White;
			textGameWin.ShadowOffset = new Vector2(0, 1);
			textGameWin.DropShadow = true;
			textGameWin.Scale = 0.6f;
            textGameWin.Text = "";
			textGameWin.Spacing = 2;

			textStatus = new SpriteFontText(manager, this, "Gamebar/fontMessage");
			textStatus.Spacing = 2;
			textStatus.Alignment = TextAlignment.taCenter;
			textStatus.TopLeft = new Vector2(677, -14);
			textStatus.TextColor = Color.White;
			textStatus.ShadowOffset = new Vector2(1, 1);
			textStatus.DropShadow = true;
			textStatus.Scale = 0.6f;
			// The bar starts showing the localized game-over status.
			textStatus.Text = MultiLanguageSupport.GetLocalizedString("status_gameover");
			
		}

        /// <summary>
        /// Hides the win text only if the field is zero; a count that ends on a positive value
        /// leaves it shown.
        /// </summary>
        private void textPunktegewinn_OnFinished(object sender, EventArgs e)
        {
            if (punkteGewinn == 0)
            {
                SwitchPunkteGewinn(false);
            }
        }

		protected void button_OnClick(object sender, EventArgs e) {
			doButtonClick(sender);
		}

		/// <summary>
		/// Finds the sender in the array by reference and raises OnButtonClick with its enum value;
		/// without subscribers nothing happens.
		/// </summary>
		protected void doButtonClick(object sender) {

			if (OnButtonClick != null) {

				for (int z = buttons.GetLowerBound(0); z <= buttons.GetUpperBound(0); z++) {

					if (buttons[z] == sender) {
						SlotGameBarEventArgs args = new SlotGameBarEventArgs();
						args.Button = buttons[z].Button;
						OnButtonClick(buttons[z], args);
						break;
					}
				}
			}

		}

		/// <summary>
		/// Showing the win text hides the status indicator. Hiding it resets status_scale to 0 and
		/// starts a 300 ms animation, which DoUpdate copies into status_scale so the indicator
		/// grows back in.
		/// </summary>
		protected void SwitchPunkteGewinn(bool value) {
			textPunktegewinn.Visible = value;
			status_visible = !value;
			if (status_visible) {
				status_scale = 0;
				aniStatusBig.Start(TimeSpan.FromMilliseconds(300), 1);
			}
		}
	}
}
