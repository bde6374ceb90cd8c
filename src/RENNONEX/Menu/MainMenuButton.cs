/*
 * A text-only menu button whose size comes from its measured caption and which raises OnClick when
 * tapped. Setting Caption stores the localized text and flags a layout update, which DoUpdate or
 * PositionChanged carries out through UpdateTextPosition once the font is loaded. DoHandleInput
 * sets the pressed look from raw touches and fires the click from a tap gesture, latching so that
 * one tap fires only once. DoDraw draws the caption with an alpha taken from the incoming color,
 * and adds an additive white pass while the button is pressed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SpriteSheetRuntime;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI2;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Localization;

namespace RENNONEX.Menu
{
    public class MainMenuButton : Widget2
    {
        /// <summary>
        /// isPressed only changes how the button is drawn; isKeyDown latches after a click until a
        /// frame passes with no tap gesture.
        /// </summary>
        private bool isPressed;
        private bool isKeyDown;

        private bool enabled = true;
        private string caption = "";

        private Vector2 textPosition = Vector2.Zero;

        private SpriteFont font;
        /// <summary>
        /// Set when the caption changes, or when the position moves before the font exists;
        /// DoUpdate then measures the text.
        /// </summary>
        private bool textNeedUpdate;

        public string SpriteFontName = @"Menu/fontMenu";
        public float TextScale = 1.0f;

        public Rectangle Bounds
        {
            // The rectangle is centred horizontally on Position.X and its top is at Position.Y +
            // Height/2, which matches the text anchor set in UpdateTextPosition. For example,
            // Position (640, 300) and size 200x40 give (540, 320, 200, 40).
            get { return new Rectangle((int)Position.X - Width / 2, (int)Position.Y + Height / 2, Width, Height); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    // Disabling clears the pressed look, so a disabled button is not drawn
                    // highlighted.
                    if (!enabled)
                    {
                        isPressed = false;
                    }
                }
            }
        }

        public bool Down { get; set; }

        public string Caption
        {
            get { return caption; }
            set
            {
                // The incoming value is compared with the stored localized text, so the stored
                // caption can differ from the value that was assigned.
                if (caption != value)
                {
                    caption = MultiLanguageSupport.GetLocalizedString(value);
                    textNeedUpdate = true;
                }
            }
        }

        public MainMenuButton(IWidgetManager manager, IWidget parent) : base(manager, parent) { }

        public event EventHandler OnClick;

        protected void DoClick()
        {
            // Down is toggled on every click before the listeners run, so handlers see the new
            // value.
            Down = !Down;
            if (OnClick != null)
            {
                OnClick(this, EventArgs.Empty);
            }
        }

        protected bool IntersectWith(Vector2 position)
        {
            // Builds a 2x2 rectangle around the point, so a touch on the button's edge still
            // counts as a hit.
            Rectangle r = new Rectangle((int) position.X - 1, (int) position.Y - 1, 2, 2); 
            return Bounds.Intersects(r);
        }

        protected override void DoLoadContent(ContentManager content)
        {
            font = content.Load<SpriteFont>(SpriteFontName);
        }

        public override void UnLoadContent()
        {
            font = null;
            base.UnLoadContent();
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (Enabled)
            {
                bool doClick = false;
                Vector2 position = Vector2.Zero;

                // Only the first touch that is pressed or released decides the pressed look;
                // touches in other states are skipped, and the loop stops at the first one that
                // decides.
                foreach (TouchLocation touch in touchState)
                {
                    if (touch.State == TouchLocationState.Pressed)
                    {
                        if (IntersectWith(SpriteBatchExtension.Transform(touch.Position)))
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
                    else if (touch.State == TouchLocationState.Released)
                    {
                        isPressed = false;
                        break;
                    }
                }

                // Only the first gesture of the frame is examined, and only a tap counts as a
                // click.
                if (gestures.Count > 0)
                {
                    if (gestures[0].GestureType == GestureType.Tap)
                    {
                        doClick = true;
                        position = SpriteBatchExtension.Transform(gestures[0].Position);
                    }
                }

                if (doClick)
                {
                    // A click fires only if no click is latched; a tap outside the bounds leaves
                    // the latch as it was.
                    if (!isKeyDown)
                    {
                        if (IntersectWith(position))
                        {
                            DoClick();
                            isPressed = false;
                            isKeyDown = true;
                        }
                    }
                }
                else
                {
                    // A frame with no tap releases the latch, which lets the next tap click again.
                    isKeyDown = false;
                }
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // Negative spacing draws the caption letters closer together; it is set on the
                // loaded font object before each draw.
                font.Spacing = -5f;
                // draw menu button caption
                if (Caption != "")
                {
                    // The alpha follows the incoming color's alpha: A = 255 gives 1.0, which is
                    // halved to 0.5 when the button is disabled.
                    float alpha = color.A / 255.0f;
                    if (!Enabled)
                    {
                        alpha *= 0.5f;
                    }
                    TextHelper.DrawTextEx(spriteBatch, font, Caption, textPosition, TextAlignment.taCenter, TextScale, Color.White * alpha);
                }
            }
            finally
            {
                spriteBatch.End(); 
            }
            if (isPressed) 
            {
                // A white pass at 0.7 with additive blending, drawn over the normal caption to
                // brighten it while pressed.
                SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.Additive);
                try
                {
                    // White-Mode
                    TextHelper.DrawTextEx(spriteBatch, font, Caption, textPosition, TextAlignment.taCenter, TextScale, Color.White * 0.7f);
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            // The deferred layout runs here, so the font must already be loaded by the first
            // update after a caption change.
            if (textNeedUpdate)
            {
                textNeedUpdate = false;
                UpdateTextPosition();
            }
            base.DoUpdate(gameTime);
        }

        protected override void PositionChanged()
        {
            if (Caption != "")
            {
                // Without a font the text can't be measured, so the work is left for DoUpdate.
                if (font != null)
                {
                    UpdateTextPosition();
                }
                else
                {
                    textNeedUpdate = true;
                }
            }
            base.PositionChanged();
        }

        protected void UpdateTextPosition()
        {
            Vector2 offset = font.MeasureString(caption);

            textPosition.X = Position.X;
            // The text anchor sits half the text height below Position.Y, which is the same top
            // edge Bounds uses.
            textPosition.Y = Position.Y + offset.Y / 2.0f;

            // The widget takes the measured text size, so Bounds and hit testing follow the length
            // of the caption.
            Height = (int) offset.Y; 
            Width = (int) offset.X; 
        }
    }
}
