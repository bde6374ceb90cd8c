/*
 * A toggle button drawn from one texture holding six equal frames side by side. The first three
 * are checked up, disabled and pressed, and the last three are the same states unchecked.
 * LoadContent derives the frame size from the texture and builds the source rectangles.
 * HandleInput follows raw touches to set the pressed look, and flips Checked when a Tap gesture
 * lands inside the bounds. Draw picks the frame through SrcRect, and isKeyDown blocks repeated
 * clicks until a frame arrives without a tap.
 */
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using RENNONEX.Core.SpriteBatchExt;
using System;
using System.Collections.Generic;

namespace RENNONEX.Core.UI
{
    public class CheckButton : Widget
    {
        public Rectangle Bounds
        {
            // width and height come from the loaded texture, so before LoadContent the bounds are
            // zero sized and nothing hits them.
            get { return new Rectangle(X, Y, width, height); }
        }

        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get { return width; } }
        public int Height { get { return height; } }
        public bool Enabled { 
            get { return enabled;}
            // Only a real change does anything; turning the button off also drops the pressed
            // look, so it does not come back pressed when enabled again.
            set { if (enabled != value) {
                    enabled = value; 
                    if (!enabled) {
                        isPressed = false;
                    }
                }
            }
        }
        public bool Checked { get; set; }

        private bool isPressed;
        private bool isKeyDown;
        private bool enabled = true;

        private int width;
        private int height;

        private Texture2D texture;
        private string textureName;

        /// <summary>
        /// Frames 0-2 are for the checked state and 3-5 for the unchecked state; InitRects fills
        /// them after LoadContent.
        /// </summary>
        Rectangle[] srcRects = new Rectangle[6];

        public CheckButton(IWidgetManager manager, IWidget parent, string textureName)
            : base(manager, parent)
        {
            this.textureName = textureName;
        }

        public event EventHandler OnClick;

        /// <summary>
        /// Checked is flipped before OnClick is raised, so handlers already see the new state.
        /// </summary>
        protected void DoClick()
        {
            Checked = !Checked;
            if (OnClick != null) OnClick(this, EventArgs.Empty);
        }

        protected bool IntersectWith(Vector2 position)
        {
            // Tests a 2x2 square around the point instead of the bare point; a touch at (10,10)
            // tests the rectangle (9,9,2,2) against Bounds.
            Rectangle sourceRectangle = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return Bounds.Intersects(sourceRectangle);
        }

        protected void InitRects()
        {
            // The local X hides the X property and is only the running left edge; with a 40 px
            // frame the rectangles start at 0, 40, 80, 120, 160 and 200.
            int X = 0;
            for (int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
            {
                srcRects[i] = new Rectangle(X, 0, width, height);
                X += width;
            }
        }

        /// <summary>
        /// Disabled wins over pressed. For example, unchecked and pressed gives delta 3 + 2 = index
        /// 5, and checked and disabled gives index 1.
        /// </summary>
        protected Rectangle SrcRect
        {
            get
            {
                //Please note that we need two different sets of rects. One set (0-2) for
                //are checked state, and one set (3-5) for the unchecked state
                int delta = Checked ? 0 : 3;

                if (enabled) //State: Enabled
                {
                    if (isPressed) //Sub state: Pressed
                    {
                        return srcRects[delta+2];
                    }
                    else //Sub state: Up
                    {
                        return srcRects[delta];
                    }
                }
                else //State: Disabled
                {
                    return srcRects[delta+1];
                }
            }
        }

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(textureName);
            // The texture width must hold exactly six frames: a 240 px wide strip gives 40 px
            // frames.
            width = texture.Width / 6;
            height = texture.Height;
            // InitRects has to run after width and height are set, or every rectangle would be
            // empty.
            InitRects();
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            texture = null; //for collecting garbage
            base.UnLoadContent();
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // Input is ignored while disabled and also before LoadContent or after UnLoadContent,
            // when texture is null.
            if (this.Enabled && texture != null)
            {
                bool tap = false;

                Vector2 tapPosition = Vector2.Zero;

                // Only the first touch that is Pressed or Released decides the pressed state;
                // Moved touches are passed over. A press outside the bounds clears the state.
                foreach (TouchLocation tl in touchState)
                {
                    if (tl.State == TouchLocationState.Pressed)
                    {
                        if (this.IntersectWith(tl.Position.Transform()))
                        {
                            this.isPressed = true;
                            break;
                        }
                        else
                        {
                            this.isPressed = false;
                            break;
                        }
                    }
                    else if (tl.State == TouchLocationState.Released)
                    {
                        //Always release isPressed when touch is released no matter where.
                        this.isPressed = false;
                        break;
                    }
                }

                // Only the first gesture of the frame is looked at, and only if it is a Tap.
                if (gestures.Count > 0)
                {
                    if (gestures[0].GestureType == GestureType.Tap)
                    {
                        tap = true;
                        tapPosition = gestures[0].Position.Transform();
                    }
                }

                if (tap)
                {
                    // isKeyDown stays set while taps keep arriving, so one tap raises exactly one
                    // click; a frame with no tap clears it again.
                    if (!this.isKeyDown && this.IntersectWith(tapPosition))
                    {
                        this.DoClick();
                        // The pressed look is dropped right after the click so the new frame shows
                        // at once.
                        this.isPressed = false;
                        this.isKeyDown = true;
                    }
                }
                else if (this.isKeyDown)
                {
                    this.isKeyDown = false;
                }

            }
            base.HandleInput(touchState, gestures);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            try
            {
                Vector2 pos = new Vector2(X, Y);
                Color color = Color.White;
                if (isPressed)
                {
                    // While pressed, the frame is tinted, faded by transitionPosition, and drawn 2
                    // px lower to look pushed in.
                    color = new Color(255, 255, 152) * transitionPosition;
                    pos.Y += 2;
                }
                // Drawn at the frame's own pixel size; the destination is never scaled.
                spriteBatch.Draw(texture, new Rectangle((int)pos.X, (int)pos.Y, Width, Height), SrcRect, color);
            }
            finally
            {
                spriteBatch.End();
            }
            base.Draw(spriteBatch);
        }
    }
}
