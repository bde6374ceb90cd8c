/*
 * A text widget drawn with a SpriteFont. It can add a shadow, either from a second font or as a
 * black copy, and can wrap Text in a format pattern such as "Score: {0}". Drawing is shifted by
 * the parent's Position. Alignment is done through the draw origin: the text is always centred on
 * Y, and its left edge, right edge or centre sits on X. When Text changes, the old text can fade
 * out, and with a pattern only the characters that changed fade. AnimateValue counts a number over
 * time and raises OnFinished when it ends on its own.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;

namespace RENNONEX.Core.UI
{
    public class SpriteFontText : Widget
    {
        #region Title

        #region Private attributes

        private int width;
        private int height;

        internal SpriteFont font;
        /// <summary>
        /// Loaded only when the shadow-font option is on; otherwise it stays null.
        /// </summary>
        internal SpriteFont fontShadow;

        private Vector2 position;
        private Vector2 textPosition;
        private Vector2 oldTextPosition;

        /// <summary>
        /// The origin used for the old text, kept next to oldTextPosition because
        /// CalculateTextPosition overwrites fontOrigin.
        /// </summary>
        private Vector2 oldTextOrigin;

        private TextAlignment alignment;
        private bool shadowTexture;

        private bool animation;
        private TimeSpan animationTime;

        private float animationPosition;
        private int animationValue;
        private int tempValue;

        internal bool isLoaded;
        private bool needUpdate;

        private bool textFade;
        private float textFadePosition;
        private string textPattern;
        /// <summary>
        /// The literal part of the pattern before its first '{'; the fading digits are drawn after
        /// its measured width.
        /// </summary>
        private string patternTextPart;
        #endregion

        #region Getters, Setters

        protected override Color FadeColor
        {
            get { return TextHelper.FadeColor(TextColor, transitionPosition); }
        }
        #endregion

        #region Properties

        /// <summary>
        /// X position.
        /// </summary>
        public float X
        {
            get { return position.X; }
            // The X and Y setters do not recompute textPosition; a move shows only after the next
            // Text change, pattern change or load.
            set { position.X = value; }
        }

        /// <summary>
        /// Y position.
        /// </summary>
        public float Y
        {
            get { return position.Y; }
            set { position.Y = value; }
        }

        /// <summary>
        /// Position relative to the parent.
        /// </summary>
        public Vector2 TopLeft
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Width rectangle.
        /// </summary>
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// Height rectangle.
        /// </summary>
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// Rectangle.
        /// </summary>
        public Rectangle Bounds
        {
            get { return new Rectangle((int)X, (int)Y, Width, Height); }
        }

        public TextAlignment Alignment
        {
            get { return alignment; }
            // Like X and Y, a new alignment takes effect only when the position is next
            // recomputed.
            set { alignment = value; }
        }

        #endregion

        #region Animation Properties and Methods

        /// <summary>
        /// Animation state.
        /// </summary>
        public bool InAnimation
        {
            get { return this.animation; }
        }

        #endregion

        /// <summary>
        /// The string value.
        /// </summary>
        private string text = "";
        private string oldText = "";
        private Color textColor = new Color(255, 255, 0);
        public Color TextColor
        {
            get { return textColor; }
            set
            {
                if (!textColor.Equals(value))
                {
                    textColor = value;
                    needUpdate = true;
                }
            }
        }
        public float Spacing { get; set; }


        private string fontName = "Verdana18";

        private Vector2 fontOrigin = Vector2.Zero;

        /// <summary>
        /// Scaling.
        /// </summary>
        private float scale = 1.0f;
        public string TextPattern
        {
            get
            {
                return textPattern;
            }
            set
            {
                if (value != textPattern)
                {
                    // "Score: {0}" gives the prefix "Score: "; a pattern with no '{' becomes the
                    // whole prefix, and a null pattern gives an empty prefix.
                    char separator = Convert.ToChar("{");
                    textPattern = value;
                    patternTextPart = "";
                    if (textPattern != null)
                    {
                        foreach (var textChar in textPattern)
                        {
                            if (textChar == separator)
                            {
                                break;
                            }
                            patternTextPart += textChar;
                        }
                    }
                    UpdateTextPosition();
                }
            }
        }

        public bool UseFade { get; set; }

        #endregion
        #region Constructors, destructors

        public SpriteFontText(IWidgetManager manager, IWidget parent, string fontName, bool shadowTexture)
            : base(manager, parent)
        {
            this.fontName = fontName;
            this.shadowTexture = shadowTexture;
            Spacing = 0f;
        }

        public SpriteFontText(IWidgetManager manager, IWidget parent, string fontName)
            : this(manager, parent, fontName, false)
        {
        }
        #endregion

        #region load / unload

        public override void LoadContent(ContentManager content)
        {
            font = content.Load<SpriteFont>(fontName);
            // Spacing must be set before LoadContent to apply. ContentManager returns one cached
            // SpriteFont per asset name, so the change reaches every user of that font loaded
            // through the same manager.
            if (Spacing != 0)
                font.Spacing = Spacing;

            if (shadowTexture)
            {
                // The shadow font is a separate asset named fontName + "_shadow".
                fontShadow = content.Load<SpriteFont>(fontName + "_shadow");
                if (Spacing != 0) fontShadow.Spacing = Spacing;
            }

            base.LoadContent(content);
            this.isLoaded = true;

            UpdateTextPosition();
        }

        public override void UnLoadContent()
        {
            font = null;
            fontShadow = null;

            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!text.Equals(""))
            {
                // The translation makes X and Y relative to the parent, so a Parent is required to
                // draw.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Matrix.CreateTranslation(Parent.Position.X, Parent.Position.Y, 0));
                try
                {
                    var text = Text;
                    if (TextPattern != null && TextPattern != "") {
                        // Text fills {0} of the pattern at draw time; the stored Text stays the
                        // plain value.
                        text = String.Format(TextPattern, text);
                    }
                    if (shadowTexture)
                    {
                        // The shadow is drawn first at ShadowOffset so the main text covers it.
                        // DropShadow is used only when there is no shadow font, and its black copy
                        // takes the alpha of FadeColor.
                        spriteBatch.DrawString(fontShadow, text, textPosition + ShadowOffset, FadeColor, 0f, fontOrigin, scale, SpriteEffects.None, 0f);
                    }
                    else if (DropShadow)
                    {
                        spriteBatch.DrawString(font, text, textPosition + ShadowOffset, Color.Black * (FadeColor.A / 255f), 0f, fontOrigin, scale, SpriteEffects.None, 0f);
                    }
                    spriteBatch.DrawString(font, text, textPosition, FadeColor, 0f, fontOrigin, scale, SpriteEffects.None, 0f);

                   if ((UseFade) && (textFade))
                    {
                        string s = oldText;

                        if (TextPattern != null && TextPattern != "") {
                            // With a pattern, old characters are placed one by one after the
                            // prefix width, using the old position and origin.
                            var patternChunk = font.MeasureString(patternTextPart);
                            var txtPos = oldTextPosition;
                            var txtOrig = oldTextOrigin;

                            // The per-character comparison needs equal lengths; otherwise the
                            // method returns here, and the finally block still ends the batch.
                            if (s.Length != Text.Length)
                                return;

                            for (int i = 0; i < s.Length; i++)
                            {
                                // Only characters that differ from the current Text and are not
                                // the '¤' padding (char 164) fade. From "120" to "125" only the
                                // old '0' is drawn, at prefix width plus the width of "12".
                                if (s[i] != Text[i] && s[i] != (char)(164))
                                {
                                    spriteBatch.DrawString(font, Convert.ToString(s[i]), 
                                                           new Vector2(txtPos.X + patternChunk.X, txtPos.Y), 
                                                           TextHelper.FadeColor(FadeColor, textFadePosition), 0f, 
                                                           txtOrig, scale, SpriteEffects.None, 0f);
                                }
                                // The running offset advances by every old character, drawn or
                                // not, so the changed digits line up with their places.
                                patternChunk.X += font.MeasureString(Convert.ToString(s[i])).X;
                            }
                        }
                        else
                            spriteBatch.DrawString(font, s, oldTextPosition, TextHelper.FadeColor(FadeColor, textFadePosition), 0f, oldTextOrigin, scale, SpriteEffects.None, 0f);
                    }
                }
                finally
                {
                    spriteBatch.End();
                }    
            }
            base.Draw(spriteBatch);
        }

        #endregion

        #region Update

        public override void Update(GameTime gameTime)
        {
            if (animation && !textFade)
            {
                UpdateAnimation(gameTime, animationTime);
            }

            if (textFade)
            {
                // Same fade as the score text: about four Update calls from full strength to zero.
                textFadePosition = MathHelper.Clamp(textFadePosition - 0.3333f, 0, 1);
                textFade = textFadePosition > 0;
            }

            CheckNeedUpdate();
            base.Update(gameTime);
        }

        public override void FadeInTransition(TimeSpan time)
        {
            CheckNeedUpdate();

            base.FadeInTransition(time);
        }

        protected void CheckNeedUpdate()
        {
            if (this.needUpdate)
            {
                needUpdate = false;
            }
        }

        #endregion

        #region Font routines

        protected void CalculateTextPosition(string s, ref Vector2 position)
        {
            //Calculate text size.
            //Useful to calculate text positions.
            Vector2 textDimension = font.MeasureString(s) * scale;

            // The position is always plain X and Y; alignment lives only in fontOrigin, which is
            // scaled by the draw call together with the text.
            position = new Vector2(X, Y);

            // A 120x30 measured text gets origin Y 15, centred on Y. Right alignment gives origin
            // X 120, so the text ends at X; centre gives 60.
            fontOrigin.Y = (int)textDimension.Y / 2;
            fontOrigin.X = 0;
            switch (alignment)
            {
                case TextAlignment.taLeft:
                    fontOrigin.X = 0;
                    break;
                case TextAlignment.taRight:
                    fontOrigin.X = (int)textDimension.X;
                    break;
                case TextAlignment.taCenter:
                    fontOrigin.X = (int)textDimension.X / 2;
                    break;
            }
        }

        #endregion

        #region Animation Interface

        //Animate the number. The text must be a number.
        public void AnimateValue(int Value, TimeSpan time)
        {
            if (!animation)
            {
                animation = true;
                animationValue = Value;
                animationTime = time;
                // Text that does not parse leaves tempValue at 0.
                int.TryParse(this.Text, out tempValue);
                animationPosition = 0;
            }
        }

        public void AbortAnimation()
        {
            if (animation)
            {
                animation = false;
                // With a pattern, aborting clears the text instead of showing the final value, and
                // clears oldText so nothing fades.
                if (this.TextPattern != null)
                {
                    Text = "";
                    oldText = "";
                }
                else Text = (tempValue + animationValue).ToString();
            }
        }

        protected void UpdateAnimation(GameTime gameTime, TimeSpan time)
        {
            float relation = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            animationPosition += relation;

            if (animationPosition > 1)
            {
                animation = false;
                if (this.TextPattern != null) 
                { 
                    Text = "";
                    oldText = "";
                }
                else Text = (tempValue + animationValue).ToString();
                // OnFinished is raised only when the count runs out on its own, not on
                // AbortAnimation and not in the early stop below.
                if (OnFinished != null)
                    OnFinished(this, EventArgs.Empty);
                return;
            }

            animationPosition = MathHelper.Clamp(animationPosition, 0, 1);

            int currentValue = (int)Math.Round(tempValue + animationValue * animationPosition);
            // Shorter values are padded with '¤' to the start length, so the per-character fade
            // still compares matching positions.
            if (tempValue.ToString().Length > currentValue.ToString().Length) Text = currentValue.ToString().PadLeft(tempValue.ToString().Length, '¤');
            else Text = currentValue.ToString();
            // With a pattern, the count stops and the text clears as soon as the rounded value
            // drops below 1.
            if (this.TextPattern != null && currentValue < 1)
            { animation = false; Text = ""; }
        }

        #endregion

        #region Text handling

        /// <summary>
        /// The string value.
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                if (!text.Equals(value))
                {
                    oldText = this.text;
                    text = value;

                    // Clearing the text also drops the old text, so an emptied widget never fades.
                    if (value == "")
                        oldText = "";

                    needUpdate = !this.isLoaded;
                    // The position is recomputed before the fade flags are set; UpdateTextPosition
                    // keeps the previous position and origin for the fading old text.
                    UpdateTextPosition();

                    if (UseFade)
                    {
                        textFade = (oldText != "") && (text != "");
                    }

                    if ((textFade) && (Visible))
                    {
                        textFadePosition = 1.0f;
                    }
                }
            }
        }

        /// <summary>
        /// Scaling.
        /// </summary>
        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        protected void UpdateTextPosition()
        {
            if (isLoaded)
            {
                oldTextPosition = this.textPosition;
                // Must be taken before CalculateTextPosition overwrites fontOrigin.
                oldTextOrigin = fontOrigin;
                var text = this.text;
                if (this.TextPattern != null && TextPattern != "") { 
                    // Measured with the pattern applied, so alignment uses the full string that
                    // Draw shows.
                    text = String.Format(TextPattern, text);
                }
                CalculateTextPosition(text, ref textPosition);
            }
        }
        public Vector2 ShadowOffset { get; set; }
        public bool DropShadow { get; set; }
        public event EventHandler OnFinished;
        #endregion
    }
}
