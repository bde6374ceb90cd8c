/*
 * A four-frame game-bar button drawn from the gamebar3 sprite sheet, with a background strip
 * chosen by button kind and state and a caption strip chosen by the Button value. DoLoadContent
 * picks the background region, sizes the widget to one of its four stacked frames and fills
 * srcRects through InitRects. SrcRect and SrcRectCaption choose what DoDraw copies from the sheet.
 * Touch input sets a pressed look, and a tap inside the bounds clicks once per tap, while Blink
 * drives a blink state shared across the manager, which DoDraw uses to fade the highlight frame
 * over the normal one.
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
using RENNONEX.Core.Widgets;

namespace RENNONEX.UI
{
    public class UISlotGameBarButton3 : Widget2
    {
        /// <summary>
        /// isPressed selects the pressed frame; isKeyDown latches after a click until a frame
        /// passes with no tap gesture.
        /// </summary>
        private bool isPressed;
        private bool isKeyDown;
        private bool blink;
        private SpriteSheet sheet;
        private SpriteEffects spriteEffects;

        private bool enabled = true;
        /// <summary>
        /// Frames from top to bottom: 0 normal, 1 pressed or down, 2 disabled, 3 highlighted.
        /// textureCount must equal the array length, because Height is the region's height divided
        /// by it.
        /// </summary>
        private Rectangle[] srcRects = new Rectangle[4];
        private int textureCount = 4;
        /// <summary>
        /// The background region in the sheet, set in DoLoadContent; it is -1 until content is
        /// loaded.
        /// </summary>
        private int sheetIndex = -1;

        /// <summary>
        /// Chooses the background region and the caption row; its integer value indexes the caption
        /// strip, except for Skip.
        /// </summary>
        public SlotGameBarButton Button;

        public Rectangle Bounds
        {
            // The hit area is the widget rectangle with its top-left corner at Position.
            get { return new Rectangle((int)Position.X, (int)Position.Y, Width, Height); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    if (!enabled)
                    {
                        isPressed = false;
                        // Disabling also stops blinking, which switches off the blink state shared
                        // through the manager.
                        Blink = false;
                    }
                }
            }
        }

        /// <summary>
        /// Unless this is true, a toggled Down has no effect on which frame is drawn.
        /// </summary>
        public bool AllowDown { get; set; }

        public bool Down { get; set; }

        public bool Highlighted { get; set; }

        public bool Blink
        {
            get { return blink; }
            set
            {
                // The manager's blink state is shared, so another button may have disabled it;
                // setting Blink to true switches it back on even when this button's flag is
                // already set.
                if ((blink != value) || (value && (manager.BlinkState.Enabled != value)))
                {
                    blink = value;
                    manager.BlinkState.Enabled = blink;
                }
            }
        }

        public UISlotGameBarButton3(IWidgetManager manager, IWidget parent) : base(manager, parent) { }

        public event EventHandler OnClick;

        public void SimulateClick()
        {
            // Needs the button to be visible and enabled, but skips touch handling and the click
            // latch.
            if (Visible && Enabled)
            {
                DoClick();
            }
        }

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
            // Builds a 2x2 rectangle around the point, so touches on the edge still hit.
            Rectangle r = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return Bounds.Intersects(r);
        }

        protected void InitRects()
        {
            Rectangle r = sheet.SourceRectangle(sheetIndex);
            int top = 0;
            // Each frame starts Height pixels below the one before. For a 100x400 region, Height
            // is 100 and the frames start at Top + 0, 100, 200 and 300.
            for (int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
            {
                srcRects[i] = new Rectangle(r.Left, r.Top + top, Width, Height);
                top += Height;
            }
        }

        protected Rectangle SrcRect
        {
            get
            {
                // The disabled frame takes priority; a press or an allowed Down uses frame 1, and
                // Highlighted has its own frame 3.
                if (enabled)
                {
                    if (isPressed)
                    {
                        return srcRects[1];
                    }
                    else if (AllowDown && Down)
                    {
                        return srcRects[1];
                    }
                    else if (Highlighted)
                    {
                        return srcRects[3];
                    }
                    else
                    {
                        return srcRects[0];
                    }
                }
                else
                {
                    return srcRects[2];
                }
            }
        }

        protected Rectangle SrcRectCaption
        {
            get
            {
                if ((Button == SlotGameBarButton.BetInc) ||
                    (Button == SlotGameBarButton.BetDec))
                {
                    // Region 5 holds two caption halves: BetInc uses the top half and BetDec the
                    // bottom half.
                    Rectangle r = sheet.SourceRectangle(5);
                    return new Rectangle(r.Left, r.Top + (Button == SlotGameBarButton.BetDec ? 1 : 0) * (r.Height / 2), r.Width, r.Height / 2);
                }
                else
                {
                    Rectangle r = sheet.SourceRectangle(4);
                    // Region 4 holds seven caption rows; Skip always uses the last row, so for a
                    // 350-pixel region it starts at Top + 300.
                    if (Button == SlotGameBarButton.Skip)
                    {
                        return new Rectangle(r.Left, r.Top + 6 * (r.Height / 7), r.Width, r.Height / 7);
                    }
                    else
                    {
                        // The other kinds index the rows by their integer value: with 50-pixel
                        // rows, value 3 starts at Top + 150.
                        return new Rectangle(r.Left, r.Top + (int)Button * (r.Height / 7), r.Width, r.Height / 7);
                    }
                }
            }
        }

        protected Color FadeColor(Color color)
        {
            if (Transition != null)
            {
                return color * Transition.TransitionPosition;
            }
            else if (InTransition && (Parent != null))
            {
                return color * (Parent.Color.A / 255.0f);
            }
            return color;
        }

        protected override void DoLoadContent(ContentManager content)
        {
            // The sheet name is fixed here, so the captions don't change with the language.
            sheet = content.Load<SpriteSheet>("Gamebar/gamebar3");
            switch (Button)
            {
                case SlotGameBarButton.Start:
                case SlotGameBarButton.Autostart:
                    sheetIndex = 2;
                    break;
                case SlotGameBarButton.Paytable: 
                    sheetIndex = 3;
                    break;
                default:
                    sheetIndex = 1;
                    break;
            }
            Width = sheet.SourceRectangle(sheetIndex).Width;
            // The widget is one of the four frames high, not as high as the whole region.
            Height = sheet.SourceRectangle(sheetIndex).Height / textureCount;

            // Must run after Width and Height are set, because InitRects cuts the frames by them.
            InitRects();

            // Depends on the enum order: every kind up to MoreInfo, plus Skip, draws its
            // background flipped vertically; the caption draw doesn't use this effect.
            if ((Button <= SlotGameBarButton.MoreInfo) ||
                (Button == SlotGameBarButton.Skip))
            {
                spriteEffects = SpriteEffects.FlipVertically;
            }
        }

        public override void UnLoadContent()
        {
            sheet = null;
            base.UnLoadContent();
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (Enabled)
            {
                bool doClick = false;
                Vector2 position = Vector2.Zero;

                // Only the first pressed or released touch decides the pressed look, and the loop
                // stops there; touches in other states are skipped.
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
                    if (!isKeyDown)
                    {
                        if (IntersectWith(position))
                        {
                            DoClick();
                            isPressed = false;
                            isKeyDown = true;
                            // A click ends any highlight and blinking for this button, so the next
                            // draw uses the frame chosen by SrcRect.
                            Highlighted = false;
                            Blink = false;
                        }
                    }
                }
                else
                {
                    // A frame with no tap releases the click latch, so the next tap can click
                    // again.
                    isKeyDown = false;
                }
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // Blinking draws the normal frame, then lays the highlight frame over it scaled by
                // the shared blink position, so an enabled button pulses between the two.
                if (Blink && manager.BlinkState.Enabled && Enabled)
                {
                    spriteBatch.Draw(sheet.Texture,
                        new Rectangle((int)Position.X, (int)Position.Y, Width, Height),
                        srcRects[0],
                        color,
                        0.0f,
                        Vector2.Zero,
                        spriteEffects,
                        0.0f);
                    spriteBatch.Draw(sheet.Texture,
                        new Rectangle((int)Position.X, (int)Position.Y, Width, Height),
                        srcRects[3],
                        color * manager.BlinkState.StatePosition,
                        0.0f,
                        Vector2.Zero,
                        spriteEffects,
                        0.0f);
                }
                else
                {
                    // Draws the background from the frame chosen by SrcRect; when disabled it is
                    // dimmed to 80% of the incoming color.
                    spriteBatch.Draw(sheet.Texture,
                        new Rectangle((int)Position.X, (int)Position.Y, Width, Height), SrcRect,
                        !Enabled ? color * 0.8f : color,
                        0.0f,
                        Vector2.Zero,
                        spriteEffects,
                        0.0f);
                }
                // The paytable button draws no caption. The others draw theirs unscaled at
                // Position, at half strength when disabled.
                if (Button != SlotGameBarButton.Paytable)
                {
                    spriteBatch.Draw(sheet.Texture, Position, SrcRectCaption, !Enabled ? color * 0.5f : color);
                }
            }
            finally
            {
                spriteBatch.End();
            }

        }
    }
}
