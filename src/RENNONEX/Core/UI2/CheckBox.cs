/*
 * A toggle widget that draws one of two stacked frames from a texture, plus an optional localized
 * caption to its right, and flips Checked when a tap lands on the box or its caption.
 * DoLoadContent must run before input or drawing: it loads the texture and font, derives Width and
 * Height from the texture and builds the source rectangles that SrcRect picks from. DoHandleInput
 * keeps a pressed highlight from raw touches and toggles from Tap gestures. Update and
 * PositionChanged keep the caption position that DoDraw uses in step with Caption and Position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using System.Collections.Generic;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Localization;
using RENNONEX.Core.SpriteBatchExt;

namespace RENNONEX.Core.UI2
{
    public class CheckBox : Widget2
    {
        #region Базовые праметры
        /// <summary>
        /// Set after a tap toggles the box and cleared on the first input call that has no Tap
        /// gesture, so Tap gestures in back-to-back calls toggle only once.
        /// </summary>
        private bool isKeyDown;
        private bool enabled = true;
        private Texture2D texture;
        private string textureName;
        private SpriteFont font;
        /// <summary>
        /// Set by the Caption setter so the next Update recalculates textPosition; the work is
        /// deferred because it needs the loaded texture and font.
        /// </summary>
        private bool textNeedUpdate;
        /// <summary>
        /// True while the latest pressed touch started inside Bounds; DoDraw turns the caption
        /// yellow while it holds.
        /// </summary>
        private bool isPressed;
        /// <summary>
        /// Index 0 is the frame drawn when unchecked, index 1 the frame drawn when checked.
        /// </summary>
        private Rectangle[] srcRects = new Rectangle[2];
        public Rectangle Bounds
        {
            get
            {
                // The hit area is widened by the caption's unscaled measured width, so tapping the
                // text also toggles; this needs the font loaded whenever Caption is not empty.
                if (Caption != "")
                {
                    Vector2 dimension = font.MeasureString(Caption);
                    return new Rectangle((int)Position.X, (int)Position.Y, Width + (int)dimension.X, Height);
                }
                else
                    return new Rectangle((int)Position.X, (int)Position.Y, Width, Height);
            }
        }

        /// <summary>
        /// A plain field: assigning it changes the drawn frame but does not raise OnClick.
        /// </summary>
        public bool Checked;
        #endregion

        /// <summary>
        /// When false, DoHandleInput ignores all input and DoDraw draws the box at 60% opacity.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                }
            }
        }

        private string caption = "";

        public string Caption
        {
            get { return caption; }
            set 
            {
                if (caption != value)
                {
                    // The stored string is the localized form of value, so Caption can read back
                    // differently from what was assigned.
                    caption = MultiLanguageSupport.GetLocalizedString(value);
                    textNeedUpdate = true;
                }
            }
        }

        public int ControlWidth
        {
            // Box width plus the unscaled caption width; needs the font to be loaded.
            get { return Width + (int)font.MeasureString(caption).X; }
        }



        public CheckBox(IWidgetManager manager, IWidget parent, string textureName)
            : base(manager, parent)
        {
            this.textureName = textureName;
            // Overrides the empty field initializer so a font is loaded by default; set
            // FontTextureName to empty before content loads to skip loading a font.
            FontTextureName = "Fonts/DefaultFont";
        }



        #region Работа с событиями
        public event EventHandler OnClick;
        protected void DoClick()
        {
            // Toggled before OnClick fires so handlers read the new state.
            Checked = !Checked;
            if (OnClick != null)
                OnClick(this, EventArgs.Empty);
        }
        #endregion


        #region Работа с Rect'ами
        protected bool IntersectWith(Vector2 position)
        {
            // A 2x2 box around the point, so a touch right on the edge of Bounds still counts
            // through Rectangle.Intersects.
            Rectangle pos = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);

            return Bounds.Intersects(pos);
        }

        protected void InitRects()
        {
            int starty = 0;
            for (int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
            {
                // Each frame is one Height tall, e.g. a 64x128 texture gives (0,0,64,64) and
                // (0,64,64,64).
                srcRects[i] = new Rectangle(0, starty, Width, Height);
                starty += Height;
            }
        }

        protected Rectangle SrcRect
        {
            get
            {
                if (!Checked)
                    return srcRects[0];
                return srcRects[1];
            }
        }
        #endregion

        #region Переопределнные методы
        protected override void DoLoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(textureName);
            Width = texture.Width;
            // Half the texture height, because the texture holds the two frames one above the
            // other.
            Height = texture.Height / 2;
            if (FontTextureName != "")
                font = content.Load<SpriteFont>(FontTextureName);
            // Must come after the Width and Height assignments, since the rectangles are cut from
            // them.
            InitRects();
             
        }



        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (Enabled && texture != null)
            {
                bool ClickGest = false;
                Vector2 ClickPos = Vector2.Zero;

                // Only the first touch that is Pressed or Released decides isPressed; the loop
                // stops there, and touches in other states leave it unchanged.
                foreach (TouchLocation tl in touchState)
                {
                    if (tl.State == TouchLocationState.Pressed)
                    {
                        if (IntersectWith(tl.Position.Transform()))
                        {
                            isPressed = true;
                            break;
                        }
                        else
                        {
                            isPressed = false;
                            break;
                        }

                    }
                    if (tl.State == TouchLocationState.Released)
                    {
                        isPressed = false;
                        break;
                    }
                }

                // Only the first gesture of the call is examined; a Tap later in the list is
                // ignored.
                if (gestures.Count > 0)
                {
                    if (gestures[0].GestureType == GestureType.Tap)
                    {
                        ClickGest = true;
                        ClickPos = gestures[0].Position.Transform();
                    }
                }

                if (ClickGest)
                {
                    // isKeyDown blocks a second toggle until a call arrives with no tap; the
                    // highlight is cleared because the click is already handled.
                    if (!isKeyDown && IntersectWith(ClickPos))
                    {
                        DoClick();
                        isPressed = false;
                        isKeyDown = true;
                    }
                }
                else
                    isKeyDown = false;

            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            // End sits in finally so the batch is closed even if a draw call throws.
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {

                float opacity = 1.0f;

                if (!enabled)
                {
                    opacity = 0.6f;
                }

                spriteBatch.Draw(
                    texture,
                    new Rectangle(
                    (int)Position.X,
                    (int)Position.Y,
                    Width,
                    Height),
                    SrcRect,
                    color * opacity);


                if (font != null)
                    if (Caption != "")
                    {
                        Color captionColor = TextColor;

                        if (isPressed)
                        {
                            captionColor = Color.Yellow;
                        }

                        // Multiplying by color.A/255 makes the caption fade with the widget's
                        // alpha, e.g. A = 128 scales it to about 0.5.
                        TextHelper.DrawTextEx(
                               spriteBatch,
                               font,
                               Caption,
                               textPosition,
                               TextAlignment.taLeft,
                               FontScale,
                               captionColor * (color.A / 255.0f)
                               );
                    }
            }
            finally
            {
                spriteBatch.End();
            }
        }
        #endregion

        #region Пересчет позиции

        private Vector2 textPosition = Vector2.Zero;



        public Color TextColor = Color.White;

        public override void Update(GameTime gameTime)
        {
            // Runs the recalculation requested by Caption before the base update.
            if (textNeedUpdate)
            {
                CalculateTextPosition();
                textNeedUpdate = false;
            }
            base.Update(gameTime);
        }

        protected override void PositionChanged()
        {
            // Skipped for an empty caption, which is never drawn; a later Caption change
            // recalculates through Update.
            if (Caption != "")
                CalculateTextPosition();
            base.PositionChanged();
        }

        protected void CalculateTextPosition()
        {
            textPosition.X = Position.X + Width;

            // texture.Height / 4 is half of one frame, so the scaled text height is centred on the
            // box: a 128-high texture and 30-high text at 0.9 give 32 - 13.5 = 18.5, truncated to
            // 18, then 26 after the fixed 8-pixel shift.
            int textPosY = (int)(texture.Height / 4 - font.MeasureString(Caption).Y * FontScale / 2);

            textPosition.Y = Position.Y + textPosY + 8;

        }

        #endregion

        /// <summary>
        /// Read only in DoLoadContent, so it must be set before content loads.
        /// </summary>
        public string FontTextureName = "";
        /// <summary>
        /// Applied when drawing the caption and in CalculateTextPosition, but not in Bounds or
        /// ControlWidth.
        /// </summary>
        public float FontScale = 0.9f;
    }
}
