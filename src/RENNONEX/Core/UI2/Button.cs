/*
 * Draws an image button for touch input on Widget2: a background sprite sheet, plus an optional
 * caption sprite sheet drawn over it with the same frame. A Flat mode leaves the background out.
 * DoLoadContent loads both sheets and cuts four equal frames, and SrcRect picks one from the
 * enabled, pressed, down and highlighted states on each DoDraw. DoHandleInput sets the pressed
 * state from touches and turns a tap inside Bounds into one DoClick, which toggles Down and raises
 * OnClick.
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

namespace RENNONEX.Core.UI2
{
    public class Button : Widget2
    {
        private bool enabled = true;
        private bool isPressed;
        /// <summary>
        /// Set after a click and cleared by the first DoHandleInput call without a tap, so one tap
        /// spread over several frames clicks once.
        /// </summary>
        private bool isKeyDown;
        private Texture2D texture;
        private Texture2D textureCaption;
        /// <summary>
        /// Frame order, left to right: 0 normal, 1 disabled, 2 pressed or down, 3 highlighted.
        /// </summary>
        private Rectangle[] srcRects = new Rectangle[4];
        private int textureCount;

        public string CaptionTextureName = "";

        // public
        public Rectangle Bounds
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, Width, Height);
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
                    // Clearing isPressed means a button that is enabled again starts with the
                    // unpressed look.
                    if (!enabled)
                        isPressed = false;
                }
            }
        }
        public bool AllowDown { get; set; }
        public bool Down { get; set; }
        public bool Highlighted { get; set; }
        public bool Flat;

        private string textureName;
        // public
        public Button(IWidgetManager manager, IWidget parent, string textureName, bool supportsHighlight)
            : base(manager, parent)
        {
            this.textureName = textureName;
            if (supportsHighlight)
                textureCount = 4;
            else
                textureCount = 3;
        }
        public event EventHandler OnClick;
        protected void DoClick()
        {
            // Flipped before OnClick runs, so handlers see the new Down value.
            Down = !Down;

            if (OnClick != null)
                OnClick(this, EventArgs.Empty);
        }
        protected bool IntersectWith(Vector2 position)
        {
            // Hit-tests a 2x2 square around the point; (10,10) becomes (9,9,2,2).
            Rectangle r = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return Bounds.Intersects(r);
        }
        protected void InitRects()
        {
            int ofs = 0;
            for (int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
            {
                // Both sheets share these cells, because DoDraw also uses SrcRect for the caption
                // texture.
                srcRects[i] = new Rectangle(ofs, 0, Width, Height);
                ofs += Width;
            }
        }
        protected Rectangle SrcRect
        {
            get
            {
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

        // protected
        protected override void DoLoadContent(ContentManager content)
        {
            // With an empty texture name no background is loaded, Width and Height keep their
            // earlier values, and DoDraw draws nothing.
            if (textureName != "")
            {
                texture = content.Load<Texture2D>(textureName);
                // A 400x60 sheet with highlight support gives 100x60 frames.
                Width = texture.Width / textureCount;
                Height = texture.Height;
            }
            if (CaptionTextureName != "")
                textureCaption = content.Load<Texture2D>(CaptionTextureName);
            this.InitRects();
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // Input handling does not depend on a loaded texture; the hit test runs against the
            // current Bounds.
            if (Enabled)
            {
                bool isClick = false;
                Vector2 clickPosition = Vector2.Zero;
                // The first touch in the Pressed or Released state decides isPressed; Moved
                // touches are skipped.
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
                // Only the first gesture is checked, and only a Tap counts as a click.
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

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            if (textureName == "")
                return;
            // End is in finally, so the batch is closed even when a draw throws.
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                if (!Flat)
                    spriteBatch.Draw(texture, new Rectangle((int)Position.X, (int)Position.Y, Width, Height), SrcRect, color);
                if (CaptionTextureName != "")
                {
                    Point captionPosition = new Point((int)Position.X, (int)Position.Y);
                    // A pressed flat button tints the caption pale yellow while keeping the
                    // incoming alpha: color.A 128 multiplies the whole tint by about 0.5. The
                    // caption also moves 2 pixels down.
                    if (Flat && isPressed)
                    {
                        color = new Color(255, 255, 152) * (color.A / 255f);
                        captionPosition.Y += 2;
                    }
                    spriteBatch.Draw(textureCaption, new Rectangle(captionPosition.X, captionPosition.Y, Width, Height), SrcRect, color);
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
