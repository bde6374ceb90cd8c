/*
 * A touch button whose image is one sprite-sheet entry split into three vertical rows: normal,
 * pressed-or-disabled, and the rest. A touch held inside the bounds shows the pressed row, and a
 * tap gesture inside raises OnClick once and sets Disabled. Disabled then stops all further input
 * handling until an out transition resets the state to Normal, and Update adds nothing of its own.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Animation;
using RENNONEX.Core.SpriteBatchExt;

namespace RENNONEX.Core.UI
{
    public class SimpleSheetButton : Widget
    {

        #region Properties

        /// <summary>
        /// determined the button state for the buttone, will override with button normal if button is released
        /// </summary>
        public SimpleButtonState ButtonState;

        /// <summary>
        /// Returns the bounds of the button.
        /// </summary>
        public Rectangle Bounds
        {
            // Hit-test bounds grow with Scale to match the scaled drawing.
            get { return new Rectangle(X, Y, (int)(width * Scale), (int)(height * Scale)); }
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

        #endregion

        public bool BatchDraw = true;

        public bool Enabled = true;
        public Vector2 LastTouch = Vector2.Zero;

        protected Rectangle SrcRect
        {
            get
            {
                // Rows are offset from the sheet entry's own top-left; e.g. an entry at (200,50)
                // sized 80x120 gives 40-pixel rows, so Normal reads (200,50), Pressed and Disabled
                // (200,90), and Down or any other state (200,130), each 80x40.
                Rectangle r = sheet.SourceRectangle(sheetIndex);
                switch (ButtonState)
                {
                    case SimpleButtonState.Normal:
                        return new Rectangle(r.X, r.Y, width, height);

                    case SimpleButtonState.Pressed:
                    case SimpleButtonState.Disabled:
                        return new Rectangle(r.X, r.Y + height, width, height);

                    default:
                        return new Rectangle(r.X, r.Y + height * 2, width, height);
                }
            }
        }

        public float Scale = 1f;

        #region Constructors

        /// <summary>
        /// Initializes an instance of a Button.
        /// </summary>
        /// <param name="manager">The widget manager this widget belongs to.</param>
        /// <param name="parent">The parent of this widget.</param>
        public SimpleSheetButton(IWidgetManager manager, IWidget parent, string sheetName, int sheetIndex)
            : base(manager, parent)
        {
            this.sheetName = sheetName;
            this.sheetIndex = sheetIndex;
        }



        #endregion

        #region Events

        /// <summary>
        /// Provides an event for when the button has been clicked.
        /// </summary>
        public event EventHandler OnClick;
        protected void DoClick()
        {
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
            Rectangle r = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return Bounds.Intersects(r);
        }
        #endregion

        public override void LoadContent(ContentManager content)
        {
            sheet = content.Load<SpriteSheet>(sheetName);
            width = sheet.SourceRectangle(sheetIndex).Width;
            // The entry holds three equal rows, so its height should divide by three; integer
            // division drops any remainder, e.g. 100 gives 33-pixel rows.
            height = sheet.SourceRectangle(sheetIndex).Height / 3;
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            sheet = null;
            base.UnLoadContent();
        }

        bool isKeyDown;
        bool isPressed;

        SpriteSheet sheet;
        string sheetName;
        int sheetIndex;
        int width;
        int height;

        /// <summary>
        /// Raises OnClick without a touch and latches isKeyDown so a tap cannot click until a pass
        /// with no tap clears it; ButtonState is left as it is.
        /// </summary>
        public void SimulateClick()
        {
            isKeyDown = true;
            DoClick();
        }


        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {

            // Nothing happens before the sheet is loaded or while Enabled is false, though
            // base.HandleInput still runs.
            if (Enabled && sheet != null)
            {
                // A Disabled button returns here, before base.HandleInput, so after a click it
                // ignores touches until DoAfterOutTransition or outside code changes ButtonState.
                if (ButtonState == SimpleButtonState.Disabled)
                    return;

                bool isReleased = false;
                Vector2 tapLocation = Vector2.Zero;

                // Only the first touch in Pressed or Released state settles isPressed; Moved
                // touches are skipped and an empty collection keeps the earlier value.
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

                // The state falls back to Normal only from Pressed, so a Down state set from
                // outside is kept while nothing is pressed.
                if (isPressed)
                {
                    ButtonState = SimpleButtonState.Pressed;
                }
                else if (ButtonState == SimpleButtonState.Pressed)
                    ButtonState = SimpleButtonState.Normal;

                // Only the first gesture is checked, and only a Tap counts as a release; LastTouch
                // keeps its position for callers.
                if (gestures.Count > 0)
                {
                    if (gestures[0].GestureType == Microsoft.Xna.Framework.Input.Touch.GestureType.Tap)
                    {
                        isReleased = true;
                        tapLocation = gestures[0].Position.Transform();
                        LastTouch = tapLocation;
                    }
                }

                if (isReleased)
                {
                    // isKeyDown is true right after SimulateClick and is cleared by the next pass
                    // that gets this far with no tap, so a tap in the meantime cannot click.
                    if (!isKeyDown && IntersectWith(tapLocation))
                        if (ButtonState != SimpleButtonState.Disabled)
                        {
                            DoClick();
                            isPressed = false;
                            isKeyDown = true;
                            // Disabled marks the click as taken and switches drawing to the second
                            // row at 60% strength.
                            ButtonState = SimpleButtonState.Disabled;
                        }
                }
                else
                    isKeyDown = false;
            }

            base.HandleInput(touchState, gestures);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // With BatchDraw false the caller must have begun the sprite batch already and ends it
            // afterwards.
            if (BatchDraw)
                SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                Vector2 finalOrigin = new Vector2(Width / 2, Height / 2);
                // Multiplying the colour by 0.6 scales all four channels, alpha included, to dim
                // the Disabled button; the centre origin plus the scaled offset keeps the scaled
                // sprite's top-left at X,Y.
                spriteBatch.Draw(sheet.Texture, new Vector2(X, Y) + finalOrigin * Scale, SrcRect, ButtonState == SimpleButtonState.Disabled ? FadeColor * 0.6f : FadeColor, 0f, finalOrigin, Scale, SpriteEffects.None, 0f);
            }
            finally
            {
                if (BatchDraw)
                    spriteBatch.End();
            }

            base.Draw(spriteBatch);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        protected override void DoAfterOutTransition()
        {
            // Resets the latches and returns to Normal so the button accepts input again after its
            // out transition.
            isKeyDown = false;
            isPressed = false;
            isKeyDown = false;
            ButtonState = SimpleButtonState.Normal;

            base.DoAfterOutTransition();
        }
    }
}
