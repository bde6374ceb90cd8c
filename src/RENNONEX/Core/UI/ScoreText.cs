/*
 * Draws a number with two bitmap digit sheets, a large one and a small one, loaded as fontName+"L"
 * and fontName+"S". TextHelper splits Text into a large part and a small part. When Text changes,
 * the old parts are kept with unchanged characters masked as '¤', so that with UseFade only the
 * digits that changed fade out. AnimateValue counts from the current numeric text to that number
 * plus an amount over a time span, stepped by Update. Positions are computed only once content is
 * loaded, so property changes made before LoadContent are picked up by its UpdateTextPosition.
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
    public class ScoreText : Widget
    {
        #region Title

        #region Private attributes

        private Vector2 position;
        private Vector2 textPosition;
        private Vector2 oldTextPosition;

        private bool animation;
        private TimeSpan animationTime;

        private float animationPosition;
        private int animationValue;
        private int tempValue;

        /// <summary>
        /// Gates UpdateTextPosition: font sizes are unknown until LoadContent has run.
        /// </summary>
        internal bool isLoaded;
        private bool needUpdate;

        private bool textFade;
        private float textFadePosition;

        /// <summary>
        /// True if either sheet stores its glyphs stacked top to bottom instead of left to right.
        /// </summary>
        private bool vertTexture;

        #endregion

        #region Font attributes

        private Texture2D fontL;
        private Texture2D fontS;

        private Vector2 fontDimL;
        private Vector2 fontDimS;

        #endregion

        #region Getters, Setters

        protected override Color FadeColor
        {
            get { return TextHelper.FadeColor(TextColor, transitionPosition); }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Position of screen points.
        /// </summary>
        public override Vector2 Position
        {
            get { return position; }
            set
            {
                // Only a real change recomputes the position; the X and Y setters below recompute
                // every time.
                if (position != value)
                {
                    position = value;
                    UpdateTextPosition();
                }
            }
        }

        public float X
        {
            get { return position.X; }
            set { position.X = value; UpdateTextPosition(); }
        }
        public float Y
        {
            get { return position.Y; }
            set { position.Y = value; UpdateTextPosition(); }
        }

        public int Width;
        public int Height;

        public Rectangle Bounds
        {
            get { return new Rectangle((int)X, (int)Y, Width, Height); }
        }

        #endregion

        public TextAlignment Alignment;

        #region Animation Properties and Methods

        public bool InAnimation
        {
            get { return this.animation; }
        }

        #endregion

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

        private string fontName = "FontWhite";

        /// <summary>
        /// Spacing values handed to TextHelper when measuring and drawing the large part, the small
        /// part and the gap between them.
        /// </summary>
        protected int charOffsetS = 1;
        protected int charOffsetL = 1;
        protected int valuesOffset = 2;

        /// <summary>
        /// Number of glyphs on each sheet, used to cut it into equal cells: 11 on the large sheet
        /// and 10 on the small one.
        /// </summary>
        protected int charCountL = 11;
        protected int charCountS = 10;

        private string textL = "";
        private string textS = "";

        private string oldTextL = "";
        private string oldTextS = "";

        /// <summary>
        /// Changing Scale does not move the text until the position is next recomputed by a Text or
        /// position change.
        /// </summary>
        public float Scale = 1.0f;

        #endregion
        #region Constructors, destructors

        public ScoreText(IWidgetManager manager, IWidget parent, string fontName)
            : base(manager, parent)
        {
            this.fontName = fontName;
            Spacing = 0;
        }
        #endregion

        #region load / unload

        public override void LoadContent(ContentManager content)
        {
            fontS = content.Load<Texture2D>(fontName + "S");
            fontL = content.Load<Texture2D>(fontName + "L");

            // The longer side of the sheet holds the glyphs; a 330x40 large sheet gives 30x40
            // cells.
            if (fontL.Width > fontL.Height) fontDimL = new Vector2(fontL.Width / charCountL, fontL.Height);
            else fontDimL = new Vector2(fontL.Width, fontL.Height / charCountL);

            if (fontS.Width > fontS.Height) fontDimS = new Vector2(fontS.Width / charCountS, fontS.Height);
            else fontDimS = new Vector2(fontS.Width, fontS.Height / charCountS);

            vertTexture = fontL.Height > fontL.Width || fontS.Height > fontS.Width;

            base.LoadContent(content);
            // isLoaded is set before UpdateTextPosition, which does nothing while it is false.
            this.isLoaded = true;

            UpdateTextPosition();
        }

        public override void UnLoadContent()
        {
            fontS = null;
            fontL = null;

            this.isLoaded = false;
            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Empty text draws nothing, not even a fading old value.
            if (!text.Equals(""))
            {
                spriteBatch.Begin();
                try
                {
                    // The fading old digits are drawn first, so the current text ends up on top.
                    if ((UseFade) && (textFade))
                    {
                        TextHelper.DrawScore(spriteBatch, oldTextL, oldTextS, fontL, fontS, fontDimL, fontDimS, charOffsetL, charOffsetS, valuesOffset, oldTextPosition, this.TextColor * textFadePosition, Scale, vertTexture);
                    }

                    TextHelper.DrawScore(spriteBatch, textL, textS, fontL, fontS, fontDimL, fontDimS, charOffsetL, charOffsetS, valuesOffset, textPosition, this.TextColor * transitionPosition, Scale, vertTexture);
                }
                finally
                {
                    spriteBatch.End();
                };
            }
            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Same drawing as Draw, but into a batch the caller has already begun and will end.
        /// </summary>
        public void DrawTo(SpriteBatch spriteBatch)
        {
            if (!text.Equals(""))
            {
                if ((UseFade) && (textFade))
                {
                    TextHelper.DrawScore(spriteBatch, oldTextL, oldTextS, fontL, fontS, fontDimL, fontDimS, charOffsetL, charOffsetS, valuesOffset, oldTextPosition, this.TextColor * textFadePosition, Scale, vertTexture);
                }

                TextHelper.DrawScore(spriteBatch, textL, textS, fontL, fontS, fontDimL, fontDimS, charOffsetL, charOffsetS, valuesOffset, textPosition, this.TextColor * transitionPosition, Scale, vertTexture);
            }
        }

        #endregion

        #region Update

        public override void Update(GameTime gameTime)
        {
            // The count does not advance while a fade is running, and time spent fading is not
            // counted toward the animation.
            if (animation && (!textFade))
            {
                UpdateAnimation(gameTime, animationTime);
            }

            if (textFade)
            {
                // The fade goes 1, 0.6667, 0.3334, 0.0001 and then 0, so textFade clears after
                // about four Update calls.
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

        protected void CalculateTextPosition(string textLarge, string textSmall, ref Vector2 position)
        {
            // The measured size covers both parts with their offsets and Scale; only its X is
            // used.
            Vector2 textDimension = TextHelper.MeasureString(textLarge, textSmall, fontDimL, fontDimS, charOffsetL, charOffsetS, valuesOffset, Scale);

            position = new Vector2(X, Y);

            switch (Alignment)
            {
                case TextAlignment.taLeft:
                    // Every alignment moves the text up by one scaled large-glyph height, so Y
                    // marks the bottom of the text.
                    position = new Vector2(position.X, position.Y - fontDimL.Y*Scale);
                    break;
                case TextAlignment.taRight:
                    position = new Vector2(position.X - textDimension.X, position.Y - fontDimL.Y*Scale);
                    break;
                case TextAlignment.taCenter:
                    // Centering truncates to whole pixels: X 100 with a 61 px wide text gives 69.
                    int X = (int)(position.X - (textDimension.X / 2));
                    position = new Vector2(X, position.Y - fontDimL.Y*Scale);
                    break;
            }
        }

        #endregion

        #region Animation Interface

        public void AnimateValue(int Value, TimeSpan time)
        {
            // A second call while counting is ignored, so the first target stands.
            if (!animation)
            {
                animation = true;
                animationValue = Value;
                animationTime = time;
                // Text that does not parse as an int leaves tempValue at 0, so the count starts
                // from zero.
                int.TryParse(this.Text, out tempValue);
                animationPosition = 0;
            }
        }

        public void AbortAnimation()
        {
            if (animation)
            {
                animation = false;
                // Jumps straight to the final value, without the AllowNull rule that normal
                // completion applies.
                Text = (tempValue + animationValue).ToString();
            }
        }

        protected void UpdateAnimation(GameTime gameTime, TimeSpan time)
        {
            // The fraction of the duration used by this frame; 16 ms of a 500 ms span adds 0.032.
            float relation = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            animationPosition += relation;

            // The count ends only after the position passes 1; then the exact final value is set.
            if (animationPosition > 1)
            {
                animation = false;
                Text = (tempValue + animationValue).ToString();
                // With AllowNull, a result of zero is shown as empty text instead of "0".
                if (AllowNull && Text.Equals("0")) Text = "";
                return;
            }

            animationPosition = MathHelper.Clamp(animationPosition, 0, 1);

            int currentValue = (int)Math.Round(tempValue + animationValue * animationPosition);
            // A shorter value is padded with '¤' to the start value's length, so the per-character
            // masking in Text still compares the same positions: from 100 by -95, position 0.4
            // gives 62, shown as "¤62".
            if (tempValue.ToString().Length > currentValue.ToString().Length) Text = currentValue.ToString().PadLeft(tempValue.ToString().Length, '¤');
            else Text = currentValue.ToString();
            if (AllowNull && Text.Equals("0")) Text = "";
        }

        #endregion

        #region Text handling

        public string Text
        {
            get { return text; }
            set
            {
                // Setting the same string does nothing, so a repeated value starts no fade and
                // causes no recalculation.
                if (!text.Equals(value))
                {
                    oldText = text;
                    text = value;

                    oldTextL = textL;
                    oldTextS = textS;

                    TextHelper.ExtractValues(text, out textL, out textS);

                    // With equal lengths, unchanged characters become '¤' and only the changed old
                    // ones are kept: going from "120" to "125" leaves "¤¤0". With different
                    // lengths the whole old part stays.
                    if (oldTextL.Length == textL.Length)
                    {
                        string s = "";
                        for (int i = 0; i < textL.Length; i++)
                            if (textL[i] == oldTextL[i]) s += "¤";
                            else s += oldTextL[i].ToString();

                        oldTextL = s;
                    }

                    if (oldTextS.Length == textS.Length)
                    {
                        string s = "";
                        for (int i = 0; i < textS.Length; i++)
                            if (textS[i] == oldTextS[i]) s += "¤";
                            else s += oldTextS[i].ToString();

                        oldTextS = s;
                    }

                    if (UseFade)
                    {
                        // A fade needs both the old and the new text to be non-empty; without
                        // UseFade the last textFade value is left as it was.
                        textFade = (oldText != "") && (text != "");
                    }

                    if ((textFade) && (Visible))
                    {
                        // The fade strength is reset only while visible; a hidden widget keeps its
                        // old strength, which may already be 0.
                        textFadePosition = 1.0f;
                    }

                    needUpdate = !this.isLoaded;

                    UpdateTextPosition();
                }
            }
        }

        protected void UpdateTextPosition()
        {
            if (isLoaded)
            {
                // The old position is kept so the fading old digits stay where they were drawn.
                oldTextPosition = this.textPosition;
                CalculateTextPosition(textL, textS, ref this.textPosition);
            }
        }

        public float Spacing { get; set; }

        public bool AllowNull;

        public bool UseFade { get; set; }

        #endregion
    }
}
