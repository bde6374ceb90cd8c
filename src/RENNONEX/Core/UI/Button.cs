#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.SpriteBatchExt;
#endregion

namespace RENNONEX.Core.UI
{
    /// <summary>
    /// A button is a clickable object that can have a content widget added to it.
    /// </summary>
    public class Button : Widget
    {

        #region Properties
        /// <summary>
        /// Returns the bounds of the button.
        /// </summary>
        public Rectangle Bounds
        {
            get { return new Rectangle(X, Y, width, height); }
        }

        /// <summary>
        /// Gets or sets the X location of the button.
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// Gets or sets the Y location of the button.
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// get or set current button state
        /// </summary>
        bool enabled = true;

        /// <summary>
        /// Gets the width of the button.
        /// </summary>
        public int Width
        {
            get { return width; }
        }

        /// <summary>
        /// Gets the height of the button.
        /// </summary>
        public int Height
        {
            get { return height; }
        }

        /// <summary>
        /// Determines if the button is enabled.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;

                    // Dropping the press keeps a re-enabled button from showing the pressed frame.
                    if (!enabled)
                        isPressed = false;
                }
            }
        }

        /// <summary>
        /// Enables this to be a checkbox.
        /// </summary>
        public bool AllowDown
        {
            get;
            set;
        }

        /// <summary>
        /// Determines if the button has been pressed.
        /// </summary>
        public bool Down
        {
            get;
            set;
        }

        /// <summary>
        /// Determines if the button should be highlighted.
        /// </summary>
        public bool Highlighted
        {
            get;
            set;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes an instance of a Button.
        /// </summary>
        /// <param name="manager">The widget manager this widget belongs to.</param>
        /// <param name="parent">The parent of this widget.</param>
        public Button(IWidgetManager manager, IWidget parent, string textureName, bool supportsHighlight)
            : base(manager, parent)
        {
            this.textureName = textureName;
            // Frames sit side by side in one texture: normal, disabled, pressed, then highlighted
            // only when supported. The frame count divides the texture width.
            if (supportsHighlight)
                textureCount = 4;
            else
                textureCount = 3;
        }

        #endregion

        #region Events

        /// <summary>
        /// Provides an event for when the button has been clicked.
        /// </summary>
        public event EventHandler OnClick;
        /// <summary>
        /// Down toggles on every click even when AllowDown is false; SrcRect shows it only when
        /// AllowDown is set.
        /// </summary>
        protected void DoClick()
        {
            Down = !Down;

            if (OnClick != null)
                OnClick(this, EventArgs.Empty);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Checks to see if a point intersects the bounds of the button.
        /// </summary>
        /// <param name="position">The position to check with.</param>
        /// <returns>True if the point is within the bounds of the button, otherwise false.</returns>
        protected bool IntersectWith(Vector2 position)
        {
            // The point is widened to a 2x2 square, so a touch on the pixel just past the right or
            // bottom edge still counts as a hit.
            Rectangle r = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return Bounds.Intersects(r);
        }

        protected void InitRects()
        {
            int x = 0;
            // All four slots are filled whatever textureCount is, each one frame to the right of
            // the last. A width of 100 gives x = 0, 100, 200, 300.
            for (int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
            {
                srcRects[i] = new Rectangle(x, 0, width, height);
                x += width;
            }
        }

        Rectangle[] srcRects = new Rectangle[4];
        protected Rectangle SrcRect
        {
            get
            {
                // Disabled wins over everything. Next comes a live press, then a latched Down when
                // AllowDown is set, then the highlight.
                if (enabled)
                {
                    if (isPressed)
                        return srcRects[2]; // draw the button pressed image
                    else if (AllowDown && Down)
                        return srcRects[2]; // the button is in the pressed state
                    else if (Highlighted)
                        return srcRects[3]; // draw the highlighted button image
                    else
                        return srcRects[0]; // draw the button normal image

                }
                else
                    return srcRects[1]; // draw the button disabled image
            }
        }

        #endregion

        #region Widget Implementation

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(textureName);
            // Integer division: a 400 px wide texture with 4 frames gives 100 px frames. Any
            // remainder is dropped.
            width = texture.Width / textureCount;
            height = texture.Height;

            // The rectangles depend on width and height, so they must be built after those are
            // set.
            InitRects();
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            // With no texture, HandleInput ignores touches until content is loaded again.
            texture = null;
            base.UnLoadContent();
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {

            // Input is skipped while disabled or before LoadContent, but base handling still runs
            // below.
            if (Enabled && texture != null)
            {
                bool isReleased = false;
                Vector2 tapLocation = Vector2.Zero;

                // Only the first Pressed or Released touch decides isPressed. Moved touches leave
                // it unchanged.
                foreach (TouchLocation location in touchState)
                {
                    if (location.State == TouchLocationState.Pressed)
                    {
                        if (IntersectWith(location.Position.Transform()))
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
                    else if (location.State == TouchLocationState.Released)
                    {
                        isPressed = false;
                        break;
                    }
                }

                // Only the first gesture of the frame is checked.
                if (gestures.Count > 0)
                {
                    if (gestures[0].GestureType == Microsoft.Xna.Framework.Input.Touch.GestureType.Tap)
                    {
                        isReleased = true;
                        tapLocation = gestures[0].Position.Transform();
                    }
                }

                if (isReleased)
                {
                    // isKeyDown blocks a second click while taps keep arriving on consecutive
                    // frames. It clears on the first frame without a tap.
                    if (!isKeyDown && IntersectWith(tapLocation))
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

            base.HandleInput(touchState, gestures);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Each button runs its own batch. The finally ensures End runs even if Draw throws,
            // and the base draws after this batch has ended.
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                spriteBatch.Draw(texture, new Rectangle(X, Y, Width, Height), SrcRect, FadeColor);
            }
            finally
            {
                spriteBatch.End();
            }

            base.Draw(spriteBatch);
        }

        #endregion

        int width;
        int height;

        bool isPressed;
        bool isKeyDown;

        Texture2D texture;
        int textureCount;
        string textureName;
    }
}
