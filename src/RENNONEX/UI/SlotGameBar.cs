/*
 * Draws and drives a slot machine control bar. It has a background sprite with nine buttons,
 * score, bet and free-game text fields, status and win messages, and a progress bar that eases
 * toward new values. Game code pushes values in through the properties and the Add and Update
 * methods, and these change the child text fields and the button visibility. DoUpdate advances the
 * three time-based animations, which DoDraw and DrawProgress then read. CreateControls runs in the
 * constructor and has to come first, because most setters write to the text fields it creates;
 * clicks return to the game through OnButtonClick, tagged with the button's SlotGameBarButton
 * value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Localization;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI2;
using SpriteSheetRuntime;
using System;
using System.Collections.Generic;
using System.Linq;
namespace RENNONEX.UI
{
    /// <summary>
    /// Spielleiste
    /// </summary>
    public class SlotGameBar : PlayerUserInterface
    {
        #region locales

        /// <summary>
        /// Sprite sheet of the bar: index 0 is the background and sets the bar's size, 6 the status
        /// backdrop, 7 the free-game overlay, 8 the progress fill and 9 the fill drawn while
        /// ProgressBoost is on.
        /// </summary>
        protected SpriteSheet sheet = null;
        /// <summary>
        /// Texture stretched over the progress track and tinted black, so only the destination
        /// rectangle decides its size.
        /// </summary>
        protected Texture2D blank = null;
        protected SpriteFontText textPunktegewinn = null;
        protected SpriteFontText textPunktespeicher = null;
        protected SpriteFontText textEinsatz = null;
        protected SpriteFontText textFreeGames = null;
        protected SpriteFontText textEinsatzFreeGames = null;
        protected SpriteFontText textLineWin = null;
        protected SpriteFontText textGameWin = null;
        protected SpriteFontText textStatus = null;
        protected SpriteFontText textStatusBig = null;
        /// <summary>
        /// Applied only to textLineWin, textGameWin and textStatus through TextColor; the other
        /// text fields keep the colors set in CreateControls.
        /// </summary>
        protected Color textColor = Color.White;

        /// <summary>
        /// aniStatusBig scales textStatusBig in after it becomes visible, aniProgress blends the
        /// bar from the old to the new Progress, and aniProgressGlow pulses the additive glow while
        /// ProgressBoost is set.
        /// </summary>
        protected TimeBasedAnimation aniStatusBig = new TimeBasedAnimation();
        protected TimeBasedAnimation aniProgress = new TimeBasedAnimation();
        protected TimeBasedAnimation aniProgressGlow = new TimeBasedAnimation();

        protected int punkteSpeicher = 0;
        protected int punkteGewinn = 0;
        protected int einsatz = 0;
        protected bool freegames = false;
        /// <summary>
        /// progress already holds the new value; progress_step is the distance from the previous
        /// value, which DrawProgress blends away while aniProgress runs.
        /// </summary>
        protected int progress = 0;
        protected int progress_step = 0;
        protected bool progress_boost = false;

        protected UISlotGameBarButton btnStart;
        protected UISlotGameBarButton btnPaytable;
        protected UISlotGameBarButton btnGamble;
        protected UISlotGameBarButton btnCollect;
        protected UISlotGameBarButton btnBetInc;
        protected UISlotGameBarButton btnBetDec;
        protected UISlotGameBarButton btnAutostart;
        protected UISlotGameBarButton btnStop;
        protected UISlotGameBarButton btnMoreInfo;
        /// <summary>
        /// Indexed by (int)SlotGameBarButton; CreateControls stores each button at the index equal
        /// to its own Button value, and every lookup in this class relies on that.
        /// </summary>
        protected UISlotGameBarButton[] buttons = new UISlotGameBarButton[9];

        #endregion


        #region properties

        /// <summary>
        /// Wert für die Industriebildung
        /// </summary>
        public int ProgressMin = 0;

        /// <summary>
        /// Zeige die Fortschrittsanzeige an
        /// </summary>
        public bool Progressbar = true;

        /// <summary>
        /// Wert für die Fortschrittsanzeige
        /// </summary>
        public int ProgressMax = 100;

        /// <summary>
        /// Ein Spielerpunktespeicher
        /// </summary>
        public override int Punktespeicher
        {
            get
            {
                return punkteSpeicher;
            }
            // Unlike the other setters, the text is rewritten even when the value is unchanged.
            set
            {
                if (punkteSpeicher != value)
                {
                    punkteSpeicher = value;
                }

                textPunktespeicher.Text = punkteSpeicher.ToString();
            }
        }

        /// <summary>
        /// Der Punktegewinn
        /// </summary>
        public override int Punktegewinn
        {
            get
            {
                return punkteGewinn;
            }
            // Only a real change updates the text and calls SwitchPunkteGewinn: a positive win
            // shows the win field, while zero or a negative value hides it and restarts the
            // growing status message instead.
            set
            {
                if (punkteGewinn != value)
                {
                    punkteGewinn = value;

                    if (punkteGewinn == 0)
                    {
                        textPunktegewinn.Text = "0";
                    }
                    else
                    {
                        textPunktegewinn.Text = value.ToString();
                    }

                    SwitchPunkteGewinn(punkteGewinn > 0);
                }
            }
        }

        /// <summary>
        /// Der Einsatz pro Spiel
        /// </summary>
        public override int Einsatz
        {
            get
            {
                return einsatz;
            }
            // Both bet fields get the same number, so the free-game bet field is already current
            // when FreeGames swaps it in.
            set
            {
                if (einsatz != value)
                {
                    einsatz = value;
                    textEinsatz.Text = einsatz.ToString();
                    textEinsatzFreeGames.Text = einsatz.ToString();
                }
            }
        }

        /// <summary>
        /// Gibt an, ob eine Animation läuft
        /// </summary>
        public override bool InAnimation
        {
            get
            {
                // True while either score field is still counting through AnimateValue; the
                // progress and status animations are not part of it.
                return textPunktegewinn.InAnimation || textPunktespeicher.InAnimation;
            }
        }

        /// <summary>
        /// Gibt an, ob das Interface eingabebereit ist
        /// </summary>
        public bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// FreeGames aktiv
        /// </summary>
        public bool FreeGames
        {
            get
            {
                return freegames;
            }
            set
            {
                // Only an actual change touches visibility: during free games the bet buttons and
                // the normal bet field are hidden and the remaining-games count and second bet
                // field are shown, and switching back reverses this. Enabled states of the buttons
                // are left as they were.
                if (freegames != value)
                {
                    freegames = value;

                    //Buttons ausblenden
                    btnBetDec.Visible = !freegames;
                    btnBetInc.Visible = !freegames;
                    textEinsatz.Visible = !freegames;

                    //FreeGames einblenden
                    textFreeGames.Visible = freegames;
                    textEinsatzFreeGames.Visible = freegames;
                }
            }
        }

        /// <summary>
        /// Der Status im Spiel
        /// </summary>
        public string StatusText
        {
            get
            {
                return textStatus.Text;
            }
            set
            {
                textStatus.Text = value;
            }
        }

        /// <summary>
        /// Die Textfarbe
        /// </summary>
        public new Color TextColor
        {
            get
            {
                return textColor;
            }

            set
            {
                // Declared with new, so a call through a base-typed reference sets the inherited
                // property and does not reach these three fields.
                if (textColor != value)
                {
                    textColor = value;
                    textLineWin.TextColor = textColor;
                    textGameWin.TextColor = textColor;
                    textStatus.TextColor = textColor;
                }
            }
        }

        /// <summary>
        /// Gibt den Industriestatus an (0 - 100)
        /// </summary>
        public int Progress
        {
            get
            {
                return progress;
            }
            set
            {
                if (progress != value)
                {
                    // Example: going from 70 to 40 sets progress_step to 30 and starts aniProgress
                    // for 1000 ms with direction 1; going from 40 to 70 also gives 30 but starts
                    // it for 500 ms with direction -1. DrawProgress picks its blending formula
                    // from that direction.
                    if(value < progress)
                    {
                        //runtergehen
                        progress_step = progress - value;
                        aniProgress.Start(TimeSpan.FromMilliseconds(1000), 1);
                    }
                    else
                    {
                        progress_step = value - progress;
                        aniProgress.Start(TimeSpan.FromMilliseconds(500), -1);
                    }
                    
                    progress = value;
                }
            }
        }

        /// <summary>
        /// Fortschrittsanzeige blitzt
        /// </summary>
        public bool ProgressBoost
        {
            get
            {
                return progress_boost;
            }
            set
            {
                // Turning boost off stops the glow at once; turning it on starts a 700 ms run with
                // direction 1, which DoUpdate keeps restarting in the opposite direction as long
                // as the flag stays set.
                if(progress_boost != value)
                {
                    progress_boost = value;

                    if(!progress_boost)
                    {
                        aniProgressGlow.Stop();
                    }
                    else
                    {
                        aniProgressGlow.Start(TimeSpan.FromMilliseconds(700), 1);
                    }
                }
            }
        }

        #endregion

        #region events

        /// <summary>
        /// Event für OnClick
        /// </summary>
        public event EventHandler<SlotGameBarEventArgs> OnButtonClick;

        #endregion

        #region constructor

        public SlotGameBar(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            // CreateControls has to run first because the property setters write to the fields it
            // creates; Enabled starts true so HandleInput forwards input.
            CreateControls();

            //Inhalte laden
            ContentName = "default";
            Enabled = true;
        }

        #endregion

        #region methods

        /// <summary>
        /// Schalte den Button ein oder aus
        /// </summary>
        /// <param name="button"></param>
        /// <param name="value"></param>
        public void SwitchButton(SlotGameBarButton button, bool value)
        {
            // Only Visible changes; Enabled, Highlighted and Down stay as they were.
            buttons[(int)button].Visible = value;
        }

        /// <summary>
        /// Schalte die angegebenen Button ein oder aus, alle anderen werden ausgeschaltet
        /// </summary>
        /// <param name="buttons"></param>
        public void SwitchButton(SlotGameBarButton[] buttons)
        {
            // The parameter shadows the field, so this.buttons is the full nine-slot array and
            // buttons is the caller's list. During free games BetDec, BetInc and Gamble are
            // skipped entirely and keep the state FreeGames gave them. Every other button not
            // listed is unhighlighted, hidden and disabled; a listed button is only made visible,
            // so one disabled earlier still needs EnableButton. Outside free games, passing Start
            // and Paytable hides and disables the other seven.
            for (int i = this.buttons.GetLowerBound(0); i <= this.buttons.GetUpperBound(0); i++)
            {
                SlotGameBarButton button = this.buttons[i].Button;
                if (!FreeGames || (button != SlotGameBarButton.BetDec && button != SlotGameBarButton.BetInc && button != SlotGameBarButton.Gamble))
                {
                    if (!buttons.Contains(button))
                    {
                        this.buttons[(int)button].Highlighted = false;
                        this.buttons[(int)button].Visible = false;
                        this.buttons[(int)button].Enabled = false;
                    }
                    else
                    {
                        this.buttons[(int)button].Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Schalte einen Button frei oder sperre ihn
        /// </summary>
        /// <param name="button"></param>
        /// <param name="value"></param>
        public void EnableButton(SlotGameBarButton button, bool value)
        {
            buttons[(int)button].Enabled = value;
        }

        /// <summary>
        /// Gibt an, ob der Button eingeschaltet ist
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        public bool ButtonIsEnabled(SlotGameBarButton button)
        {
            return buttons[(int)button].Enabled;
        }

        /// <summary>
        /// Gibt an, ob der Button blinkt
        /// </summary>
        /// <param name="button"></param>
        /// <param name="value"></param>
        public void BlinkButton(SlotGameBarButton button, bool value)
        {
            buttons[(int)button].Blink = value;
        }

        public void DownButton(SlotGameBarButton button, bool value)
        {
            // Only buttons created with AllowDown true, here Paytable, Autostart and Stop, take a
            // pressed state; for all others the call does nothing.
            if (buttons[(int)button].AllowDown)
            {
                buttons[(int)button].Down = value;
            }
        }

        /// <summary>
        /// Gibt an, ob der Button unten ist
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        public bool ButtonIsDown(SlotGameBarButton button)
        {
            return buttons[(int)button].Down;
        }

        /// <summary>
        /// Addiert einen Wert zum Punktegewinn mit Animation welche nach der angegebenen Zeit beendet ist
        /// </summary>
        /// <param name="addValue"></param>
        /// <param name="time"></param>
        public override void AddPunktegewinn(int addValue, TimeSpan time)
        {
            // A zero addValue switches back to the status message; any other value, negative
            // included, shows the win field. The stored total changes at once while AnimateValue
            // only moves the display, so Punktegewinn reads the end value during the animation.
            SwitchPunkteGewinn(addValue != 0);

            punkteGewinn += addValue;
            textPunktegewinn.AnimateValue(addValue, time);
        }

        /// <summary>
        /// Addiert einen Wert zum Punktegewinn ohne Animation
        /// </summary>
        /// <param name="addValue"></param>
        public void AddPunktegewinn(int addValue)
        {
            SwitchPunkteGewinn(addValue != 0);

            punkteGewinn += addValue;
            textPunktegewinn.Text = punkteGewinn.ToString();
        }

        /// <summary>
        /// Addiert einen Wert zum Punktespeicher mit Animation welche nach der angegebenen Zeit beendet ist
        /// </summary>
        /// <param name="addValue"></param>
        /// <param name="time"></param>
        public override void AddPunktespeicher(int addValue, TimeSpan time)
        {
            // As with the win, the stored value jumps to its end state while the text counts
            // toward it over the given time.
            punkteSpeicher += addValue;
            textPunktespeicher.AnimateValue(addValue, time);
        }

        /// <summary>
        /// Bucht den Punktegewinn im Punktespeicher mit einer Animation
        /// </summary>
        /// <param name="time">gewünschte Animierungszeit</param>
        public void GewinnBuchen(TimeSpan time)
        {
            // Traced with a win of 50 and a store of 100: the store becomes 150 and its field
            // counts up, then the win becomes 0 and its field counts down while staying visible
            // until textPunktegewinn raises OnFinished. punkteGewinn is already 0 here, so the
            // next two lines add nothing. With a win of 0 both calls add zero and the status
            // message is shown.
            AddPunktespeicher(Punktegewinn, time);
            AddPunktegewinn(-Punktegewinn, time);
            punkteSpeicher += punkteGewinn;
            punkteGewinn = 0;
        }

        /// <summary>
        /// Überspringe alle aktuellen Animationen und stelle den Endwert dar
        /// </summary>
        public override void AbortAnimation()
        {
            // Both fields jump to their end text; the stored values are already final, so nothing
            // else is reset.
            textPunktespeicher.AbortAnimation();
            textPunktegewinn.AbortAnimation();
        }

        /// <summary>
        /// Zeige die FreeGames an
        /// </summary>
        /// <param name="played"></param>
        /// <param name="total"></param>
        /// <param name="multiplier"></param>
        public void UpdateFreeGames(int played, int total, int multiplier)
        {
            if (!FreeGames)
            {
                FreeGames = true;
            }

            // Shows the games left, not those played: a total of 10 with 3 played displays 7. The
            // first call also switches the bar into the free-game layout.
            textFreeGames.Text = (total - played).ToString();
        }

        /// <summary>
        /// Zeige die FreeGames an
        /// </summary>
        /// <param name="played"></param>
        public void UpdateFreeGames(int played)
        {
            if (!FreeGames)
            {
                FreeGames = true;
            }

            // This overload shows the number as passed, without subtracting it from a total.
            textFreeGames.Text = played.ToString();
        }

        /// <summary>
        /// Zeige den LineWin Status an
        /// </summary>
        /// <param name="line"></param>
        /// <param name="pays"></param>
        /// <param name="scatter"></param>
        public void UpdateLinePays(int line, int pays, bool scatter)
        {
            // A zero line or zero pay clears the message. The scatter pattern takes only the pay,
            // while the line pattern takes the line number first and then the pay.
            if (line == 0 || pays == 0)
            {
                textLineWin.Text = "";
            }
            else
            {
                if (scatter)
                {
                    textLineWin.Text = String.Format(MultiLanguageSupport.GetLocalizedString("scatterpays"), pays.ToString());
                }
                else
                {
                    textLineWin.Text = String.Format(MultiLanguageSupport.GetLocalizedString("linepays"), line.ToString(), pays.ToString());
                }
            }
        }

        public void UpdateGamePays(int pays)
        {
            if (pays == 0)
            {
                textGameWin.Text = "";
            }
            else
            {
                // Free games use their own localized pattern for the game total.
                if (freegames)
                {
                    textGameWin.Text = String.Format(MultiLanguageSupport.GetLocalizedString("gamepays_feature"), pays.ToString());
                }
                else
                {
                    textGameWin.Text = String.Format(MultiLanguageSupport.GetLocalizedString("gamepays"), pays.ToString());
                }
            }
        }

        /// <summary>
        /// Handled Nutzereingaben
        /// </summary>
        /// <param name="touchState"></param>
        /// <param name="gestures"></param>
        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // With Enabled false nothing is passed to the base handler, so the bar ignores touches
            // and gestures entirely.
            if (Enabled)
            {
                base.HandleInput(touchState, gestures);
            }
        }

        #endregion

        #region overrides

        /// <summary>
        /// Aktualisiert das Control
        /// </summary>
        protected override void DoUpdate(GameTime gameTime)
        {
            // Both progress animations advance every frame, even while Progressbar is false and
            // nothing is drawn.
            aniProgress.Update(gameTime);
            aniProgressGlow.Update(gameTime);

            // When a glow run has ended while boost is still set, a new 700 ms run starts with the
            // direction negated, so the glow swings back and forth; once ProgressBoost is false
            // this branch no longer fires.
            if(!aniProgressGlow.Enabled && progress_boost)
            {
                aniProgressGlow.Start(TimeSpan.FromMilliseconds(700), aniProgressGlow.Direction * -1);
            }

            // The pop-in scale is applied only while aniStatusBig runs; afterwards textStatusBig
            // keeps the last scale it was given.
            if (aniStatusBig.Enabled)
            {
                aniStatusBig.Update(gameTime);
                textStatusBig.Scale = aniStatusBig.Position;
            }
            // The base update runs after this bar's own animations have advanced.
            base.DoUpdate(gameTime);
        }

        protected override void DoLoadContent(ContentManager content)
        {
            // The bar's size comes from background sprite 0, so AfterLoadContent can use Height
            // for placement.
            blank = content.Load<Texture2D>("Core/Textures/blank");
            // The texture name goes through localization, so each language can bring its own bar
            // graphics.
            sheet = content.Load<SpriteSheet>(MultiLanguageSupport.FormatLocalizedTexture("Gamebar", "gamebar"));

            //Größe setzen
            Height = sheet.SourceRectangle(0).Height;
            Width = sheet.SourceRectangle(0).Width;
        }

        /// <summary>
        /// Entlade den Inhalt
        /// </summary>
        public override void UnLoadContent()
        {
            sheet = null;
            blank = null;
            base.UnLoadContent();
        }

        /// <summary>
        /// Wird nachdem die Resourcen geladen wurden aufgerufen
        /// </summary>
        protected override void AfterLoadContent()
        {
            //Positionieren
            if (manager.ScreenRect.Width > 1280)
            {
                // Wider than 1280 pixels, the bar sits 82 pixels from the left and 10 pixels above
                // the screen bottom.
                TopLeft = new Vector2(82, manager.ScreenRect.Bottom - (Height + 10));
            }
            else
            {
                // Otherwise it is placed against a fixed 768-pixel height: a Height of 100 gives y
                // = 673, so the bar runs 5 pixels past 768.
                TopLeft = new Vector2(5, 768 - Height + 5);
            }
        }

        /// <summary>
        /// Zeichnet das Control
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="color"></param>
        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            //Fortschrittsanzeige
            if (Progressbar)
            {
                // Progress is drawn first in its own batches, so the background drawn next lies
                // over it.
                DrawProgress(spriteBatch, color);      
            }

            // The try/finally ends the batch even if a draw throws, since a SpriteBatch left open
            // fails on the next Begin.
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.Draw(sheet.Texture, Position, sheet.SourceRectangle(0), color);

                if(freegames)
                {
                    // (546, 5) is the offset of the free-game overlay inside the bar.
                    spriteBatch.Draw(sheet.Texture, Position + new Vector2(546, 5), sheet.SourceRectangle(7), color);
                }

                if(textStatus.Text != "")
                {
                    // The backdrop is centered horizontally and raised by its own height minus one
                    // pixel, so it sits on the bar's top edge with one row of overlap. With a bar
                    // 1280 wide and a backdrop 400 wide, x = 440. It is drawn at 80 % opacity and
                    // only while a status text is set.
                    spriteBatch.Draw(sheet.Texture, Position + new Vector2((Width / 2) - (sheet.SourceRectangle(6).Width / 2), -sheet.SourceRectangle(6).Height + 1), sheet.SourceRectangle(6), color * 0.8f);
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }

        #endregion

        #region helper

        /// <summary>
        /// Kubische Ease Out Transitionsfunktion
        /// </summary>
        /// <param name="t"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <param name="d"></param>
        /// <returns></returns>
        protected static double CubicEaseOut(double t, double b, double c, double d)
        {
            // t is first scaled to a fraction of d and then shifted by -1 before cubing: halfway,
            // t = -0.5 gives c * 0.875 + b, so most of the change comes early.
            t = ((t /= d) - 1);

            return c * (t * t * t + 1) + b;
        }

        /// <summary>
        /// Kubische Ease In Transitionsfunktion
        /// </summary>
        /// <param name="t"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <param name="d"></param>
        /// <returns></returns>
        protected static double CubicEaseIn(double t, double b, double c, double d)
        {
            // Halfway gives c * 0.125 + b, so the change is slow at first and fast at the end.
            t /= d;
            return c * t * t * t + b;
        }

        /// <summary>
        /// Zeichne die Fortschrittanzeige für die Industriebildung
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="color"></param>
        protected void DrawProgress(SpriteBatch spriteBatch, Color color)
        {
            //Darkbar
            Rectangle dest = sheet.SourceRectangle(8);
            // The track takes the fill sprite's size, sits at (161, 76) inside the bar and is
            // moved to screen coordinates by Position.
            dest.X = 161;
            dest.Y = 76;
            dest.Offset((int)Position.X, (int)Position.Y);

            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // A dark track spans the full bar length; the colored fill drawn over it shows the
                // current value.
                spriteBatch.Draw(blank, dest, Color.Black * 0.8f);

                //Glow
                if(ProgressBoost)
                {
                    // From here dest serves as a source rectangle; only its width changes below,
                    // so the sprite is cut off from the right and its left part is drawn.
                    dest = sheet.SourceRectangle(9);
                }
                else
                {
                    dest = sheet.SourceRectangle(8);
                }

                if (aniProgress.Enabled)
                {
                    // val eases aniProgress.Position through CubicEaseIn. With a fill sprite 200
                    // wide, ProgressMax 100, Progress 40, progress_step 20 and val 0.5, the
                    // direction-1 branch gives 2 * (40 + 10) = 100 pixels and the other branch
                    // gives 2 * (40 - 10) = 60.
                    double val = CubicEaseIn(aniProgress.Duration.TotalSeconds * aniProgress.Position, 0, 1, aniProgress.Duration.TotalSeconds);
                    if (aniProgress.Direction > 0)
                    {
                        dest.Width = (int)(Math.Round((((float)sheet.SourceRectangle(8).Width / ProgressMax) * (Progress + (progress_step * (1 - val))))));
                    }
                    else
                    {
                        dest.Width = (int)(Math.Round((((float)sheet.SourceRectangle(8).Width / ProgressMax) * (Progress - (progress_step * val)))));
                    }
                }
                else
                {
                    // Without animation the width is proportional: Progress 40 of 100 on a
                    // 200-pixel sprite gives 80 pixels.
                    dest.Width = (int)Math.Round(((float)sheet.SourceRectangle(8).Width / ProgressMax) * Progress);
                }

                // A width of zero or less skips the draw.
                if (dest.Width > 0)
                {
                    spriteBatch.Draw(sheet.Texture, Position + new Vector2(161, 76), dest, Color.White);
                }
            }
            finally
            {
                spriteBatch.End();
            }

            if(progress_boost)
            {
                // The boost pass draws the same cropped fill again with additive blending at 0.5
                // times the glow position, so the bar brightens and dims along with
                // aniProgressGlow.
                SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.Additive);
                try
                {
                    if (dest.Width > 0)
                    {
                        spriteBatch.Draw(sheet.Texture, Position + new Vector2(161, 76), dest, Color.White * (0.5f * aniProgressGlow.Position));
                    }
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }

        /// <summary>
        /// Erzeuge die Control
        /// </summary>
        protected void CreateControls()
        {
            //UIButton erzeugen
            btnStart = new UISlotGameBarButton(manager, this);
            // Start, Collect and MoreInfo share one spot, and Gamble, Autostart and Stop share
            // another; only one of each group starts visible, and SwitchButton changes which one
            // shows.
            btnStart.Button = SlotGameBarButton.Start;
            btnStart.TopLeft = new Vector2(1107, 8);
            btnStart.OnClick += button_OnClick;
            // Storing each button at (int)Button keeps the array index equal to the value that
            // SwitchButton and doButtonClick read back.
            buttons[(int)btnStart.Button] = btnStart;
            
            btnPaytable = new UISlotGameBarButton(manager, this);
            btnPaytable.Button = SlotGameBarButton.Paytable;
            btnPaytable.TopLeft = new Vector2(172, 11);
            // AllowDown lets DownButton hold Paytable pressed; Autostart and Stop get the same.
            btnPaytable.AllowDown = true;
            btnPaytable.OnClick += button_OnClick;
            buttons[(int)btnPaytable.Button] = btnPaytable;

            btnGamble = new UISlotGameBarButton(manager, this);
            btnGamble.Button = SlotGameBarButton.Gamble;
            btnGamble.TopLeft = new Vector2(27, 8);
            // Gamble starts hidden and disabled, and listing it in SwitchButton only makes it
            // visible, so EnableButton is needed as well.
            btnGamble.Visible = false;
            btnGamble.Enabled = false;
            btnGamble.OnClick += button_OnClick;
            buttons[(int)btnGamble.Button] = btnGamble;

            btnCollect = new UISlotGameBarButton(manager, this);
            btnCollect.Button = SlotGameBarButton.Collect;
            btnCollect.TopLeft = new Vector2(1107, 8);
            btnCollect.Visible = false;
            btnCollect.OnClick += button_OnClick;
            buttons[(int)btnCollect.Button] = btnCollect;

            btnAutostart = new UISlotGameBarButton(manager, this);
            btnAutostart.Button = SlotGameBarButton.Autostart;
            btnAutostart.TopLeft = new Vector2(27, 8);
            btnAutostart.AllowDown = true;
            btnAutostart.OnClick += button_OnClick;
            buttons[(int)btnAutostart.Button] = btnAutostart;

            btnStop = new UISlotGameBarButton(manager, this);
            btnStop.Button = SlotGameBarButton.Stop;
            btnStop.TopLeft = new Vector2(27, 8);
            btnStop.Visible = false;
            btnStop.AllowDown = true;
            btnStop.OnClick += button_OnClick;
            buttons[(int)btnStop.Button] = btnStop;

            btnMoreInfo = new UISlotGameBarButton(manager, this);
            btnMoreInfo.Button = SlotGameBarButton.MoreInfo;
            btnMoreInfo.TopLeft = btnStart.TopLeft;
            btnMoreInfo.Visible = false;
            btnMoreInfo.Enabled = false;
            btnMoreInfo.OnClick += button_OnClick;
            buttons[(int)btnMoreInfo.Button] = btnMoreInfo;

            btnBetInc = new UISlotGameBarButton(manager, this);
            btnBetInc.Button = SlotGameBarButton.BetInc;
            btnBetInc.TopLeft = new Vector2(553, 4);
            btnBetInc.OnClick += button_OnClick;
            buttons[(int)btnBetInc.Button] = btnBetInc;

            btnBetDec = new UISlotGameBarButton(manager, this);
            btnBetDec.Button = SlotGameBarButton.BetDec;
            btnBetDec.TopLeft = new Vector2(773, 4);
            btnBetDec.OnClick += button_OnClick;
            buttons[(int)btnBetDec.Button] = btnBetDec;

            //SpriteFontText erzeugen
            textPunktespeicher = new SpriteFontText(manager, this, "Gamebar/fontScoreSmall");
            textPunktespeicher.Alignment = TextAlignment.taRight;
            textPunktespeicher.Spacing = -1;
            textPunktespeicher.TopLeft = new Vector2(531, 51);
            textPunktespeicher.TextColor = Color.White;

            textEinsatz = new SpriteFontText(manager, this, "Gamebar/fontScoreSmall");
            textEinsatz.Alignment = TextAlignment.taRight;
            textEinsatz.TopLeft = new Vector2(757, 51);
            textEinsatz.Spacing = -1;
            textEinsatz.TextColor = Color.White;

            textPunktegewinn = new SpriteFontText(manager, this, "Gamebar/fontScore");
            textPunktegewinn.TopLeft = new Vector2(980, 56);
            textPunktegewinn.Alignment = TextAlignment.taCenter;
            textPunktegewinn.Spacing = -1;
            textPunktegewinn.TextColor = Color.White;
            textPunktegewinn.Text = "0";
            // The win field starts hidden, and textStatusBig at the same position shows in its
            // place until SwitchPunkteGewinn swaps them.
            textPunktegewinn.Visible = false;
            // OnFinished lets the bar hide the win field once a count-down to zero has ended.
            textPunktegewinn.OnFinished += textPunktegewinn_OnFinished;

            textStatusBig = new SpriteFontText(manager, this, "Gamebar/fontMessage");
            textStatusBig.TopLeft = new Vector2(980, 56);
            textStatusBig.CenterScale = true;
            textStatusBig.Alignment = TextAlignment.taCenter;
            textStatusBig.Spacing = 2;
            textStatusBig.TextColor = Color.Yellow;
            textStatusBig.Text = MultiLanguageSupport.GetLocalizedString("status_luck");

            textFreeGames = new SpriteFontText(manager, this, "Gamebar/fontMessage");
            textFreeGames.Alignment = TextAlignment.taCenter;
            textFreeGames.TopLeft = new Vector2(628, 51);
            textFreeGames.TextColor = Color.Yellow;
            textFreeGames.Spacing = 2;
            textFreeGames.Visible = false;

            textEinsatzFreeGames = new SpriteFontText(manager, this, "Gamebar/fontScoreSmall");
            textEinsatzFreeGames.Alignment = TextAlignment.taRight;
            textEinsatzFreeGames.TopLeft = new Vector2(830, 51);
            textEinsatzFreeGames.Spacing = -1;
            textEinsatzFreeGames.TextColor = Color.White;
            textEinsatzFreeGames.Visible = false;

            textLineWin = new SpriteFontText(manager, this, "Gamebar/fontMessage");
            textLineWin.Alignment = TextAlignment.taLeft;
            // Negative Y places the line-win, game-win and status messages above the bar's top
            // edge.
            textLineWin.TopLeft = new Vector2(56, -14);
            textLineWin.TextColor = Color.White;
            textLineWin.ShadowOffset = new Vector2(0, 1);
            textLineWin.DropShadow = true;
            textLineWin.Scale = 0.6f;
            textLineWin.Text = "";
            textLineWin.Spacing = 2;

            textGameWin = new SpriteFontText(manager, this, "Gamebar/fontMessage");
            textGameWin.Alignment = TextAlignment.taRight;
            textGameWin.TopLeft = new Vector2(1217, -14);
            textGameWin.TextColor = Color.White;
            textGameWin.ShadowOffset = new Vector2(0, 1);
            textGameWin.DropShadow = true;
            textGameWin.Scale = 0.6f;
            textGameWin.Text = "";
            textGameWin.Spacing = 2;

            textStatus = new SpriteFontText(manager, this, "Gamebar/fontMessage");
            textStatus.Spacing = 2;
            textStatus.Alignment = TextAlignment.taCenter;
            textStatus.TopLeft = new Vector2(640, -14);
            textStatus.TextColor = Color.White;
            textStatus.ShadowOffset = new Vector2(1, 1);
            textStatus.DropShadow = true;
            textStatus.Scale = 0.6f;
            // The status starts with text, so DoDraw shows its backdrop from the first frame.
            textStatus.Text = MultiLanguageSupport.GetLocalizedString("status_gameover");
        }
      
        #endregion

        #region events

        void textPunktegewinn_OnFinished(object sender, EventArgs e)
        {
            // The field is hidden only if the win ended at zero; an animation that leaves a
            // positive win keeps it visible.
            if (punkteGewinn == 0)
            {
                SwitchPunkteGewinn(false);
            }
        }
       
        /// <summary>
        /// Forward
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void button_OnClick(object sender, EventArgs e)
        {
            doButtonClick(sender);
        }

        /// <summary>
        /// löst das OnClick Event aus
        /// </summary>
        /// <param name="sender"></param>
        protected void doButtonClick(object sender)
        {
            // With no subscribers nothing happens. The sender is looked up in the array to get its
            // button value, and a sender not found there raises no event.
            if (OnButtonClick != null)
            {
                for (int i = buttons.GetLowerBound(0); i <= buttons.GetUpperBound(0); i++)
                {
                    if (buttons[i] == sender)
                    {
                        SlotGameBarEventArgs args = new SlotGameBarEventArgs();
                        args.Button = buttons[i].Button;
                        OnButtonClick(buttons[i], args);
                        return;
                    }
                }
            }
        }

        protected void SwitchPunkteGewinn(bool value)
        {
            // The win field and the large status text share a position, so one of them is visible
            // at a time. When the status shows, its scale restarts at 0, and DoUpdate copies
            // aniStatusBig's position into Scale over the 200 ms run.
            textPunktegewinn.Visible = value;
            textStatusBig.Visible = !value;

            if (textStatusBig.Visible)
            {
                textStatusBig.Scale = 0;
                aniStatusBig.Start(TimeSpan.FromMilliseconds(200), 1);
            }
        }

        #endregion
    }
}
