/*
 * A numeric text widget drawn from two glyph-strip textures, a large and a small one, that can
 * count toward a new value over time and cross-fade changed digits. Setting Text splits it through
 * TextHelper.ExtractValues into the parts drawn with each strip. The setter also builds a copy of
 * the previous parts that keeps only the changed characters, starts a short fade of that copy and
 * recomputes the draw position. DoUpdate advances the fade and, when no fade is running, the count
 * animation started by AnimateValue, which writes each step back through Text. Positions are
 * computed only once content is loaded, using TextHelper.DrawScore in measuring mode to size and
 * align the text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;

namespace RENNONEX.Core.UI2
{
    public class ScoreText : Widget2
    {
        /// <summary>
        /// Where the current text is drawn; oldTextPosition keeps the previous spot so the fading
        /// copy stays where it was.
        /// </summary>
        private Vector2 textPosition;
        private Vector2 oldTextPosition;

        protected int charOffsetS = 1;
        protected int charOffsetL = 1;

        protected int valuesOffset = 2;


        private string text = "";
        /// <summary>
        /// Only tested for emptiness when deciding whether a fade starts.
        /// </summary>
        private string oldText = "";

        private bool animation;
        private TimeSpan animationTime;
        private float animationPosition;
        /// <summary>
        /// Amount added to tempValue over the animation; tempValue is the start value parsed from
        /// Text by AnimateValue.
        /// </summary>
        private int animationValue;
        private int tempValue;
        private bool textFade;
        /// <summary>
        /// Alpha of the fading old text: it starts at 1 and drops by 0.3333 per update.
        /// </summary>
        private float textFadePosition;
        private bool vertTexture;
        private string textL = "";
        private string textS = "";
        /// <summary>
        /// Previous parts; when lengths match, unchanged characters are replaced by '¤' so only the
        /// changed ones remain.
        /// </summary>
        private string oldTextL = "";
        private string oldTextS = "";

        protected Color FadeColor
        {
            get
            {
                // An active Transition scales the colour by its position; otherwise, during a
                // transition with a parent, the colour follows the parent's alpha.
                if (Transition != null)
                    return textColor * Transition.TransitionPosition;
                else
                {
                    if (InTransition && Parent != null)
                        return textColor * (Parent.Color.A / 255.0f);
                    else
                        return textColor;
                }
            }
        }

        public Rectangle Bounds
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, Width, Height);
            }
        }

        #region Параметры
        private Color textColor = new Color(255, 255, 0);
        private string fontName = "FontWhite";
        public TextAlignment Alignment;
        public float Spacing;
        /// <summary>
        /// When set, a resulting value of 0 becomes empty text, which draws nothing.
        /// </summary>
        public bool AllowNull;
        /// <summary>
        /// When positive, CalculateTextPosition shrinks Scale until the measured width fits within
        /// this many pixels.
        /// </summary>
        public int MaxLen;
        public bool UseFade = true;
        /// <summary>
        /// Number of cells in the large glyph strip; read in DoLoadContent, so set it before
        /// loading. The small strip always has 10.
        /// </summary>
        public int LargeCharCount = 11;  
        #endregion

        public bool InAnimation
        {
            get { return animation; }
        }

        public Color TextColor
        {
            get { return textColor; }
            set
            {
                if (!textColor.Equals(value))
                {
                    textColor = value;
                }
            }
        }

        private bool currencyMode = false;

        public bool CurrencyMode
        {
            get { return currencyMode; }
            set
            {
                // Picks the valuesOffset passed to DrawScore, 10 or 2; the mode is also passed to
                // ExtractValues, but changing it does not re-split the current text.
                if (currencyMode != value)
                {
                    currencyMode = value;
                    if (currencyMode)
                        valuesOffset = 10;
                    else
                        valuesOffset = 2;
                }
            }
        }

        #region Конструкторы
        public ScoreText(IWidgetManager manager, IWidget parent, string fontName) : base(manager, parent)
        {
            this.fontName = fontName;
        }
        #endregion

        Texture2D fontL;
        Texture2D fontS;
        Vector2 fontDimL;
        Vector2 fontDimS;
        protected override void DoLoadContent(ContentManager content)        
        {
            // Both strips come from the Fonts folder, named by fontName with an S or L suffix.
            fontS = content.Load<Texture2D>("Fonts/" + fontName + "S");
            fontL = content.Load<Texture2D>("Fonts/" + fontName + "L");
            // Cells divide the strip along its longer side, e.g. a 330x40 large strip with 11
            // cells gives 30x40 cells.
            if (fontL.Width > fontL.Height)
                fontDimL = new Vector2(fontL.Width / LargeCharCount, fontL.Height);
            else
                fontDimL = new Vector2(fontL.Width, fontL.Height / LargeCharCount);
            if (fontS.Width > fontS.Height)
                fontDimS = new Vector2(fontS.Width / 10, fontS.Height);
            else
                fontDimS = new Vector2(fontS.Width, fontS.Height / 10);

            // Treated as vertical if either strip is taller than wide.
            vertTexture = fontL.Height > fontL.Width || fontS.Height > fontS.Width;
        }

        protected override void AfterLoadContent()
        {
            // Text set before loading gets its first position here, once the strips and cell sizes
            // exist.
            UpdateTextPosition();
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            // Empty text draws nothing, including any fading copy.
            if (!text.Equals(""))
            {
                SpriteBatchExtension.Begin(spriteBatch);
                try
                {
                    // The old changed characters are drawn first, under the new text, with alpha
                    // falling from 1; they use TextColor, not FadeColor, so they do not follow the
                    // transition alpha.
                    if (UseFade && textFade)
                        TextHelper.DrawScore(
                            spriteBatch,
                            oldTextL, oldTextS,
                            fontL, fontS,
                            fontDimL, fontDimS,
                            charOffsetL, charOffsetS,
                            valuesOffset,
                            oldTextPosition,
                            TextColor * textFadePosition,
                            Scale,
                            vertTexture,
                            CurrencyMode
                            );
                    TextHelper.DrawScore(
                            spriteBatch,
                            textL, textS,
                            fontL, fontS,
                            fontDimL, fontDimS,
                            charOffsetL, charOffsetS,
                            valuesOffset,
                            textPosition,
                            FadeColor,
                            Scale,
                            vertTexture,
                            CurrencyMode
                            );
                                        
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }

        /// <summary>
        /// Same drawing as DoDraw, but into a batch the caller has already begun and will end.
        /// </summary>
        public void DrawTo(SpriteBatch spriteBatch)
        {
            if (!text.Equals(""))
            {
                if (UseFade && textFade)
                    TextHelper.DrawScore(
                        spriteBatch,
                        oldTextL, oldTextS,
                        fontL, fontS,
                        fontDimL, fontDimS,
                        charOffsetL, charOffsetS,
                        valuesOffset,
                        oldTextPosition,
                        TextColor * textFadePosition,
                        Scale,
                        vertTexture,
                        CurrencyMode
                        );
                TextHelper.DrawScore(
                        spriteBatch,
                        textL, textS,
                        fontL, fontS,
                        fontDimL, fontDimS,
                        charOffsetL, charOffsetS,
                        valuesOffset,
                        textPosition,
                        FadeColor,
                        Scale,
                        vertTexture,
                        CurrencyMode
                        );
            }
        }



        protected override void DoUpdate(GameTime gameTime)
        {
            // The count waits while a fade runs; each step changes Text, so with UseFade each step
            // waits for its own fade.
            if (animation && !textFade)
                UpdateAnimation(gameTime, animationTime);
            if (textFade)
            {
                // A fade lasts four updates: 1 -> 0.6667 -> 0.3334 -> about 0.0001 -> clamped to
                // 0, which ends it.
                textFadePosition -= 0.3333F;
                textFadePosition = MathHelper.Clamp(textFadePosition, 0F, 1F);
                textFade = textFadePosition > 0F;
            }
        }

        protected override void DoPositionChanged()
        {
            // Clearing oldText and stopping the fade keeps the old copy from lingering at the
            // previous location after a move.
            oldText = "";
            textFade = false;
            UpdateTextPosition();
        }

        protected void CalculateTextPosition(string textLarge, string textSmall, ref Vector2 position)
        {
            Vector2 dimension, dimensionold;
            // Measures the current textL and textS through DrawScore with no batch and calcMode
            // set, which returns the size.
            if (MaxLen > 0)
            {
                dimensionold = TextHelper.DrawScore(
                            spriteBatch: null,
                            textoriginalL: textL, textoriginalS: textS,
                            fontL: fontL, fontS: fontS,
                            fontDimL: fontDimL, fontDimS: fontDimS,
                            charOffsetLarge: charOffsetL, charOffsetSmall: charOffsetS,
                            valuesOffset: valuesOffset,
                            position: Vector2.Zero,
                            color: FadeColor,
                            scale: 1,
                            vertTexture: vertTexture,
                            currencyMode: CurrencyMode,
                            calcMode: true
                            );

                // Scale is reset to 1 when the text fits at full size; with MaxLen of 0 or less,
                // Scale is left as it was.
                if (dimensionold.X > MaxLen)
                {
                    float newScale = 1;
                    // Steps Scale down by 0.01 and measures again until the width fits.
                    while (dimensionold.X > MaxLen)
                    {
                        newScale -= 0.01f;
                        dimensionold = TextHelper.DrawScore(
                            spriteBatch: null,
                            textoriginalL: textL, textoriginalS: textS,
                            fontL: fontL, fontS: fontS,
                            fontDimL: fontDimL, fontDimS: fontDimS,
                            charOffsetLarge: charOffsetL, charOffsetSmall: charOffsetS,
                            valuesOffset: valuesOffset,
                            position: Vector2.Zero,
                            color: FadeColor,
                            scale: newScale,
                            vertTexture: vertTexture,
                            currencyMode: CurrencyMode,
                            calcMode: true
                            );
                    }
                    Scale = newScale;
                }
                else
                    Scale = 1;
            }
            dimension = TextHelper.DrawScore(
                        spriteBatch: null,
                        textoriginalL: textL, textoriginalS: textS,
                        fontL: fontL, fontS: fontS,
                        fontDimL: fontDimL, fontDimS: fontDimS,
                        charOffsetLarge: charOffsetL, charOffsetSmall: charOffsetS,
                        valuesOffset: valuesOffset,
                        position: Vector2.Zero,
                        color: FadeColor,
                        scale: Scale,
                        vertTexture: vertTexture,
                        currencyMode: CurrencyMode,
                        calcMode: true
                        );

            position = Position;
            if (this.Scale != 1)
            {
                // Pushes scaled text down so its bottom lines up with full-size large glyphs, e.g.
                // height 40 at scale 0.8 gives dy = 8.
                float dy = fontDimL.Y - fontDimL.Y * this.Scale;

                position.Y += dy;
            }

            // With a measured width of 90 and X = 200, taRight starts at 110 and taCenter at 155;
            // taLeft keeps X.
            switch (Alignment)
            {
                case TextAlignment.taLeft:
                    position = new Vector2(position.X, position.Y);
                    break;
                case TextAlignment.taRight:
                    position = new Vector2(position.X - dimension.X, position.Y);
                    break;
                case TextAlignment.taCenter:
                    int posx = (int)(position.X - dimension.X / 2);
                    position = new Vector2(posx, position.Y);
                    break;
                // Other alignments keep Position plus the scale shift already assigned above.
                default: return;
            }
        }

        /// <summary>
        /// Анимиировать
        /// </summary>
        /// <param name="Value">Сумма</param>
        /// <param name="time">Период анимации</param>
        public void AnimateValue(int Value, TimeSpan time)
        {
            // Ignored while an animation is running; Value is added to the current number, not a
            // target.
            if (!animation)
            {
                animation = true;
                animationValue = Value;
                animationTime = time;
                // TryParse yields 0 when Text is empty or padded with '¤', so the count then
                // starts from 0.
                int.TryParse(Text, out tempValue);
                animationPosition = 0;
            }
        }

        /// <summary>
        /// Закончить анимацию
        /// </summary>
        public void AbortAnimation()
        {
            if (animation)
            {
                animation = false;                
                // Jumps straight to the final sum.
                Text = (tempValue + animationValue).ToString();
                if (AllowNull && Text.Equals("0"))
                    Text = "";
            }
        }



        /// <summary>
        /// Обновить анимацию количества очков
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="time"></param>
        protected void UpdateAnimation(GameTime gameTime, TimeSpan time)
        {
            // Fraction of the duration used by this call, e.g. 16 ms of 500 ms adds 0.032; a zero
            // duration with nonzero elapsed time gives infinity and ends the animation at once.
            float percent = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            animationPosition += percent;
            // Past the end, Text gets the exact final sum instead of a rounded step.
            if (animationPosition > 1)
            {
                animation = false;
                this.Text = (tempValue + animationValue).ToString();
                if (AllowNull && Text.Equals("0"))
                    Text = "";
                return;
            }

            animationPosition = MathHelper.Clamp(animationPosition, 0, 1);

            // Linear step from the start, e.g. start 100 and delta 50 at 0.5 gives 125.
            int Value = (int)Math.Round(tempValue + animationValue * animationPosition);
            string resultVal = Value.ToString();
            string oldVal = tempValue.ToString();

            // Currency mode pads to at least three digits, e.g. 5 becomes "005".
            if (currencyMode && resultVal.Length < 3)
                resultVal = resultVal.PadLeft(3, Convert.ToChar("0"));

            // When counting down to fewer digits, '¤' padding keeps the start width, e.g. 1000
            // toward 145 shows "¤145"; otherwise the unpadded value is shown.
            if (oldVal.Length > resultVal.Length)
            {                
                string newString = resultVal.PadLeft(oldVal.Length, '¤');

                Text = newString;

            }
            else
                Text = Value.ToString();

            if (AllowNull && Text.Equals("0"))
                Text = "";
        }        

        #region Задание и обновление текста

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                if (!text.Equals(value))
                {
                    oldText = text;
                    text = value;


                    oldTextL = textL;
                    oldTextS = textS;
                    TextHelper.ExtractValues(text, out textL, out textS, CurrencyMode);

                    // Per-character diff, e.g. "120" to "125" leaves "¤¤0" to fade out; if lengths
                    // differ, the whole previous part fades.
                    if (oldTextL.Length == textL.Length)
                    {
                        string newOldL = "";
                        for (int i = 0; i < textL.Length; i++)
                        {
                            if (textL[i] == oldTextL[i])
                                newOldL += "¤";
                            else
                                newOldL += oldTextL[i].ToString();
                        }
                        oldTextL = newOldL;
                    }

                    if (oldTextS.Length == textS.Length)
                    {
                        string newOldS = "";
                        for (int i = 0; i < textS.Length; i++)
                        {
                            if (textS[i] == oldTextS[i])
                                newOldS += "¤";
                            else
                                newOldS += oldTextS[i].ToString();
                        }
                        oldTextS = newOldS;
                    }
                    // A fade starts only between two non-empty texts, and its alpha restarts at 1
                    // only while visible.
                    if (UseFade)
                        textFade = (oldText != "" && text != "");
                    if (textFade && Visible)
                        textFadePosition = 1;
                    UpdateTextPosition();
                }


            }
        }

        protected void UpdateTextPosition()
        {
            // Before loading, the strips and cell sizes are unset; AfterLoadContent catches up.
            if (isLoaded)
            {
                oldTextPosition = textPosition;
                CalculateTextPosition(textL, textS, ref textPosition);
            }
        }
        #endregion
    }    
}
