/*
 * Draws a sprite-sheet button for touch input, with a centred, optionally shadowed, localized
 * caption. LoadContent loads the sheet, works out the frame size from it and cuts the frame
 * rectangles. SrcRect then picks a frame on each Draw from the enabled, pressed, down and
 * highlighted flags. HandleInput turns touch presses into the pressed look and a tap inside Bounds
 * into one DoClick, which toggles Down and raises OnClick. Setting Position or Caption only marks
 * the text layout dirty, and the next Update recomputes it; that step needs the texture and font
 * from LoadContent.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Localization;
using RENNONEX.Core.SpriteBatchExt;

namespace RENNONEX.Core.UI
{
    public class TextButton : Widget
    {
        private bool enabled = true;
        private bool isPressed;
        /// <summary>
        /// Set after a tap has produced a click and cleared by the first HandleInput call without a
        /// tap, so a tap reported over several frames clicks only once.
        /// </summary>
        private bool isKeyDown;
        private Texture2D texture;
        /// <summary>
        /// Four frames cut left to right by InitRects, used by SrcRect as 0 normal, 1 disabled, 2
        /// pressed or down, 3 highlighted.
        /// </summary>
        private Rectangle[] srcRects = new Rectangle[4];
        /// <summary>
        /// The number of frames the sheet is split into: 3, or 4 when highlight is supported.
        /// LoadContent divides the texture width by it.
        /// </summary>
        private int textureCount;
        private string caption = "";
        private SpriteFont font;
        private Vector2 textPosition = Vector2.Zero;
        private Vector2 shadowPosition = Vector2.Zero;
        private Vector2 position = Vector2.Zero;
        /// <summary>
        /// Dirty flag raised by the Position and Caption setters and consumed by Update.
        /// </summary>
        private bool textNeedUpdate;
        private int width;
        private int height;

        // public
        public Rectangle Bounds
        {
            // Zero-sized until LoadContent has set width and height from the texture.
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, width, height);
            }
        }
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    // Dropping the pressed state here means a button that is enabled again starts
                    // unpressed, including the yellow shadow in Draw.
                    if (!enabled)
                        isPressed = false;
                }
            }
        }
        public bool AllowDown { get; set; }
        /// <summary>
        /// Flipped by every click, but shown as the pressed frame only while AllowDown is set.
        /// </summary>
        public bool Down { get; set; }
        public bool Highlighted { get; set; }
        public bool TextShadow;
        public int TextSpacing;
        public string SpriteFontName = "Fonts/DefaultFont";
        public Color TextColor = Color.Black;
        public Color TextShadowColor = Color.White;
        public float TextShadowAlpha = 1;
        public float TextScale = 1;
        public Vector2 TextMargin = Vector2.Zero;
        public string Caption
        {
            get
            {
                return caption;
            }
            set
            {
                if (caption != value)
                {
                    // The stored caption is the localized text returned for the given value, not
                    // the value itself.
                    caption = MultiLanguageSupport.GetLocalizedString(value);
                    textNeedUpdate = true;
                }
            }
        }
        public event EventHandler OnClick;
        public int Width
        {
            get
            {
                return width;
            }
        }
        public int Height
        {
            get
            {
                return height;
            }
        }
        public override Vector2 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
                // Any move lays out the caption again on the next Update.
                textNeedUpdate = true;
            }
        }
        private string textureName;
        // public
        public TextButton(IWidgetManager manager, IWidget parent, string textureName, bool supportsHighlight)
            : base(manager, parent)
        {
            this.textureName = textureName;
            if (supportsHighlight)
                textureCount = 4;
            else
                textureCount = 3;
        }
        protected void DoClick()
        {
            // Down flips before the handlers run, so OnClick handlers already see the new value.
            Down = !Down;
            if (OnClick != null)
                OnClick(this, EventArgs.Empty);
        }
        protected bool IntersectWith(Vector2 position)
        {
            // Hit-tests a 2x2 square around the point instead of the point itself; for (10,10) the
            // square is (9,9,2,2).
            Rectangle r = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return Bounds.Intersects(r);
        }
        protected void InitRects()
        {
            int ofs = 0;
            for (int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
            {
                // Every frame has the size Width x Height. On a 3-frame sheet 96 pixels wide, the
                // rectangles start at x 0, 32, 64 and 96.
                srcRects[i] = new Rectangle(ofs, 0, Width, Height);
                ofs += Width;
            }
        }
        protected Rectangle SrcRect
        {
            get
            {
                // Order of choice: disabled first, then touch pressed, then a latched Down (only
                // with AllowDown), then highlight, then normal.
                if (enabled)
                {
                    if (isPressed)
                        return srcRects[2];
                    else if (AllowDown && Down)
                        return srcRects[2];
                    else if (Highlighted)
                        return srcRects[3];

                    return srcRects[0];
                }
                return srcRects[1];
            }
        }

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(textureName);
            // The sheet width is split evenly, so a 300x50 sheet with 3 frames gives 100x50
            // frames.
            width = texture.Width / textureCount;
            height = texture.Height;
            if (SpriteFontName != "")
            {
                // The font comes from the manager's "default" content manager, not from the one
                // passed in. The parameter is reused to hold that manager.
                content = manager.ContentByName("default");
                font = content.Load<SpriteFont>(SpriteFontName);
            }
            // Must come after the size step, because InitRects reads Width and Height.
            this.InitRects();
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // Until a texture is loaded the button ignores input.
            if ((Enabled) && (texture != null))
            {
                bool isClick = false;
                Vector2 clickPosition = Vector2.Zero;
                // Only the first touch in the Pressed or Released state decides isPressed, since
                // each branch breaks out. Moved touches are passed over.
                foreach (var loc in touchState)
                {
                    if (loc.State == TouchLocationState.Pressed)
                    {
                        if (IntersectWith(SpriteBatchExtension.Transform(loc.Position)))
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
                    else if (loc.State == TouchLocationState.Released)
                    {
                        isPressed = false;
                        break;
                    }
                }
                // Only the first gesture of the frame is checked, and only a Tap counts as a
                // click.
                if (gestures.Count > 0)
                {
                    if (gestures[0].GestureType == GestureType.Tap)
                    {
                        isClick = true;
                        clickPosition = SpriteBatchExtension.Transform(gestures[0].Position);
                    }
                }
                if (isClick)
                {
                    // isKeyDown blocks a repeat click until a frame passes with no tap.
                    if ((!isKeyDown) && (IntersectWith(clickPosition)))
                    {
                        DoClick();
                        isPressed = false;
                        isKeyDown = true;
                        Highlighted = false;
                    }
                }
                else
                    isKeyDown = false;
            }
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            // End is in finally, so the batch is closed even when drawing throws and can be begun
            // again later.
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.Draw(texture, new Rectangle((int)Position.X, (int)Position.Y, Width, Height), SrcRect, this.FadeColor);
                if (Caption != "")
                {
                    // тень
                    font.Spacing = TextSpacing;
                    // Text fades with the widget's transitionPosition and is drawn at half that
                    // opacity while disabled.
                    float alpha = transitionPosition;
                    if (!Enabled) alpha *= 0.5f;
                    // The shadow sits one pixel below the text, is drawn first so the text covers
                    // it, is skipped while disabled and turns yellow while pressed.
                    if (TextShadow && Enabled)
                    {
                        Color color = TextShadowColor;
                        if (isPressed)
                            color = Color.Yellow;
                        TextHelper.DrawTextEx(spriteBatch, font, Caption, shadowPosition, TextAlignment.taCenter, TextScale, color * alpha * TextShadowAlpha);
                    }
                    // сам текст
                    TextHelper.DrawTextEx(spriteBatch, font, Caption, textPosition, TextAlignment.taCenter, TextScale, TextColor * alpha);
                }
            }
            finally
            {
                spriteBatch.End();
            }
            base.Draw(spriteBatch);
        }

        public override void Update(GameTime gameTime)
        {
            // The layout is recomputed at most once per Update, however many Position or Caption
            // changes came before it.
            if (textNeedUpdate)
            {
                textNeedUpdate = false;
                UpdateTextPosition();
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Produces anchors for DrawTextEx with taCenter: X is the horizontal middle of the button
        /// plus margin, and Y is the top of the text. It reads texture and font, so LoadContent
        /// must have run.
        /// </summary>
        protected void UpdateTextPosition()
        {
            // вычислим позиции текста
            textPosition.X = Position.X + Width / 2 + TextMargin.X;
            // oh centres the scaled caption height within the texture height. For a 60-pixel
            // texture and a 20-pixel caption at scale 1, oh = 30 - 10 = 20, so Y = Position.Y +
            // TextMargin.Y + 17.
            int oh = (int)(texture.Height / 2 - font.MeasureString(this.Caption).Y * TextScale / 2f);
            textPosition.Y = Position.Y + TextMargin.Y + oh - 3;
            shadowPosition.X = textPosition.X;
            shadowPosition.Y = textPosition.Y + 1;
        }
    }
}
