/*
 * A toggle button drawn from a six-frame horizontal strip, picking the frame from Checked, Enabled
 * and whether a touch is held on it. An optional caption texture is drawn over it using the same
 * frame. DoLoadContent must run before input or drawing, since it sets Width and Height from the
 * strip and cuts the frames. Touch and tap handling follow the same pattern as CheckBox: a Tap
 * gesture inside Bounds toggles Checked and raises OnClick. With Flat set, only the caption
 * texture is drawn, and it is tinted and nudged down while pressed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using System.Collections.Generic;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;

namespace RENNONEX.Core.UI2
{
    public class CheckButton : Widget2
    {
        #region Базовые праметры
        /// <summary>
        /// Set after a tap toggles the button and cleared on the first input call without a Tap
        /// gesture, so Tap gestures in consecutive calls toggle only once.
        /// </summary>
        private bool isKeyDown;
        private bool isPressed;
        private bool enabled = true;
        private Texture2D texture;
        private string textureName;
        private Texture2D textureCaption;
        /// <summary>
        /// The six frames run side by side: 0 to 2 for checked and 3 to 5 for unchecked, each as
        /// normal, disabled, pressed.
        /// </summary>
        private Rectangle[] srcRects = new Rectangle[6];

        public Rectangle Bounds
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, Width, Height);
            }
        }

        #endregion

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    // Clearing the press keeps a re-enabled button from showing a leftover pressed
                    // frame or Flat highlight.
                    if (!enabled)
                        isPressed = false;
                }
            }
        }

        

        /// <summary>
        /// Assigning it directly changes the frame but does not raise OnClick.
        /// </summary>
        public bool Checked { get; set; }

        /// <summary>
        /// When set, DoDraw skips the background frame; the caption then shows presses by tint and
        /// offset.
        /// </summary>
        public bool Flat;



        public CheckButton(IWidgetManager manager, IWidget parent, string textureName)
            : base(manager, parent)
        {
            this.textureName = textureName;
        }



        #region Работа с событиями
        public event EventHandler OnClick;
        protected void DoClick()
        {
            Checked = !Checked;
            if (OnClick != null)
                OnClick(this, EventArgs.Empty);
        }
        #endregion

        #region Работа с Rect'ами
        protected bool IntersectWith(Vector2 position)
        {
            Rectangle pos = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);

            // The 2x2 box around the point lets a touch on the exact edge of Bounds still
            // intersect.
            return Bounds.Intersects(pos);
        }

        protected void InitRects()
        {
            int startx = 0;
            for (int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
            {
                // Frames advance by one Width, e.g. a 360x60 strip gives 60x60 frames at x = 0,
                // 60, ..., 300.
                srcRects[i] = new Rectangle(startx, 0, Width, Height);
                startx += Width;
            }
        }

        protected Rectangle SrcRect
        {
            get
            {
                // Base 0 for checked and 3 for unchecked; +1 for disabled takes priority over +2
                // for pressed, so unchecked and pressed gives frame 5.
                int idx = Checked ? 0 : 3;

                if (enabled)
                {
                    if (isPressed)
                        return srcRects[idx + 2];
                    else
                        return srcRects[idx];
                }
                else
                    return srcRects[idx + 1];
            }
        }
        #endregion

        #region Переопределнные методы
        protected override void DoLoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(textureName);
            // One sixth of the strip width per frame.
            Width = texture.Width / 6;
            Height = texture.Height;
            // CaptionTextureName must be set before content loads; DoDraw tests the name, not the
            // loaded texture.
            if (CaptionTextureName != "")
                textureCaption = content.Load<Texture2D>(CaptionTextureName);
            InitRects();
            
        }

        public string CaptionTextureName = "";

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (Enabled && texture != null)
            {
                bool ClickGest = false;
                Vector2 ClickPos = Vector2.Zero;

                // Only the first touch that is Pressed or Released decides isPressed, after which
                // the loop stops.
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

                // Only the first gesture of the call is checked for a Tap.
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
                    if (!isKeyDown && IntersectWith(ClickPos))
                    {
                        // The pressed state is cleared once the click is handled, and isKeyDown
                        // blocks another toggle until a call without a tap.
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
            // End in finally keeps Begin and End paired even if a draw throws.
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                if (!Flat)
                    spriteBatch.Draw(texture,
                        new Rectangle(
                        (int)Position.X,
                        (int)Position.Y,
                        Width,
                        Height),
                        SrcRect,
                        color);
                
                    // The caption texture is cut with SrcRect from the main strip, so it needs the
                    // same six-frame layout and frame size.
                    if (CaptionTextureName!="")
                    {
                        Point offset = new Point((int)Position.X, (int)Position.Y);
                        if (Flat)
                            if (isPressed)
                            {
                                // A light yellow tint scaled by the incoming alpha, plus a 2-pixel
                                // downward shift; color is the parameter, so only this draw is
                                // affected.
                                color = new Color(255, 255, 152) * (color.A / 255f);
                                offset.Y +=2;
                            }
                        spriteBatch.Draw(textureCaption,
                            new Rectangle(
                                offset.X, offset.Y,
                                Width,
                                Height),
                            SrcRect,
                            color);
                    }
            }
            finally
            {
                spriteBatch.End();
            }
        }
        #endregion
    }
}
