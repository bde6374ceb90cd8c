/*
 * Draws and handles one ladder button, gamble or collect, cut from a sheet of two columns (gamble
 * left, collect right) and four rows (normal, pressed, disabled, shine). A press inside the bounds
 * shows the pressed look. A tap inside starts a stretch animation, and OnClick is raised only when
 * that animation raises its own click event. Each draw layers the shine, an additive shine while
 * pressed, and the face for the current state.
 */
#region Using Directives

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Localization;
using RENNONEX.Core.Particles;
using RENNONEX.Core.SpriteBatchExt;
using System.Collections.Generic;
using RENNONEX.Core.Widgets;

#endregion

namespace RENNONEX.Core.Objects
{
    internal class LadderButton : Widget
    {
        /// <summary>
        /// Drives the stretch effect and the delayed click; input is ignored while it runs.
        /// </summary>
        private ButtonStretchAnimation animation = new ButtonStretchAnimation();
        public  bool                   Enabled = true;

        public LadderButtonType ButtonType;

        private Texture2D    texture;
        private int itemWidth;
        private int itemHeight;

        private bool         down;
        /// <summary>
        /// Set when a tap starts the animation, so the same tap reported again is not taken twice;
        /// cleared on any handled frame without a tap.
        /// </summary>
        private bool isKeyDown;

        private Vector2 position;

        #region Properties

        /// <summary>
        /// Zero-sized until LoadContent has measured the sheet.
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                return new Rectangle((int) Position.X, (int) Position.Y, itemWidth, itemHeight);
            }
        }

        public override Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        #endregion

        #region Events

        public event EventHandler OnClick; 

        #endregion

        public LadderButton(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            animation.OnClick += animation_OnClick;
        }

        private void animation_OnClick(object sender, EventArgs e)
        {
            DoClick();
        }

        public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            if (CanLoadContent)
            {
                texture = content.Load<Texture2D>(MultiLanguageSupport.FormatLocalizedTexture(@"Core/Textures/ladder", "ladderbuttons"));

                // The sheet is two columns by four rows, so each cell is half the width and a
                // quarter of the height.
                itemWidth = texture.Width / 2;
                itemHeight = texture.Height / 4;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            try
            {
                if(Enabled)
                    spriteBatch.Draw(texture, animation.StretchedRect(Bounds), ShineRect, FadeColor);
            }
            finally
            {
                spriteBatch.End();
            }

            // While pressed, the shine is redrawn additively, scaled by the animation's progress
            // while it runs and at full strength otherwise.
            if (down)
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);
                try
                {
                    if (Enabled)
                        spriteBatch.Draw(texture, animation.StretchedRect(Bounds), ShineRect, FadeColor *
                                                                                              (animation.StateEnabled
                                                                                                   ? animation.StatePosition
                                                                                                   : 1.0f));
                }
                finally
                {
                    spriteBatch.End();
                }
            }

            spriteBatch.Begin();

            try
            {
                spriteBatch.Draw(texture, animation.StretchedRect(Bounds), this.ButtonSourceRect(Enabled, down), FadeColor);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // Input is skipped when disabled, before the texture is loaded, or while the click
            // animation plays.
            if (Enabled && texture != null && !animation.Enabled)
            {
                bool upSignalled = false;
                Vector2 position = Vector2.Zero;

                // Only the first pressed or released touch decides the pressed look; a press
                // outside the bounds clears it.
                foreach (TouchLocation touchLocation in touchState)
                {
                    if (touchLocation.State == TouchLocationState.Pressed)
                    {
                        if (this.IntersectWith(touchLocation.Position.Transform()))
                        {
                            down = true;
                        }
                        else
                        {
                            down = false;
                        }
                        break;
                    }
                    else if (touchLocation.State == TouchLocationState.Released)
                    {
                        down = false;
                        break;
                    }
                }

                // Only the first gesture of the frame is checked, and only a tap counts.
                if (gestures.Count > 0)
                {
                    if (gestures[0].GestureType == GestureType.Tap)
                    {
                        upSignalled = true;
                        position = gestures[0].Position.Transform();
                    }
                }

                if (upSignalled)
                {
                    // A tap inside starts the animation rather than raising OnClick at once; the
                    // click comes later through animation_OnClick and DoClick.
                    if (!isKeyDown && IntersectWith(position))
                    {
                        animation.Start();
                        down = false;
                        isKeyDown = true;
                    }
                }
                else
                {
                    isKeyDown = false;
                }
            }

            base.HandleInput(touchState,gestures);
        }

        public override void Update(GameTime gameTime)
        {
            animation.Update(gameTime);

            base.Update(gameTime);
        }

        protected void DoClick()
        {
            if (OnClick != null)
                OnClick(this, EventArgs.Empty);
        }

        protected bool IntersectWith(Vector2 position)
        {
            // Tests a 2×2 rectangle around the touch point against the bounds.
            Rectangle rect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);

            return Bounds.Intersects(rect);
        }

        /// <summary>
        /// Picks the cell: column by button type, row 0 normal, row 1 pressed, row 2 disabled. For
        /// example, with 60-pixel rows a disabled collect button uses (itemWidth, 120, itemWidth,
        /// 60).
        /// </summary>
        protected Rectangle ButtonSourceRect(bool enabled, bool down)
        {
            Rectangle sourceRect = new Rectangle(ButtonType == LadderButtonType.Collect ? this.itemWidth : 0, 0, this.itemWidth,
                itemHeight);

            if (!enabled)
            {
                sourceRect.Offset(0, this.itemHeight * 2);
            }
            else
            {
                if (down)
                    sourceRect.Offset(0, this.itemHeight);
            }

            return sourceRect;
        }

        /// <summary>
        /// Fourth row of the sheet, in the button's own column.
        /// </summary>
        protected Rectangle ShineRect
        {
            get
            {
                return new Rectangle(ButtonType == LadderButtonType.Collect ? this.itemWidth : 0, this.itemHeight * 3, this.itemWidth, this.itemHeight);
            }
        }
    }
}
