/*
 * Arrow-style navigation button cut from one region of the shared menu sprite sheet, flipped
 * horizontally for the right-hand variant. A tap inside the bounds starts a ButtonStretchAnimation
 * instead of clicking directly. The animation's own OnClick event calls DoClick, which raises
 * OnClick and plays the button sound. DoUpdate advances the animation every frame, and DoDraw
 * stretches the button by it, fading in a highlight frame while the animation's state effect runs.
 */
using System;
using System.Collections.Generic;
using RENNONEX.Core;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Animation;
using SpriteSheetRuntime;

namespace RENNONEX.Menu
{
    public class MenuNavButton : Widget2
    {
        private SpriteSheet sheet;

        private bool enabled = true;
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if(enabled != value)
                {
                    enabled = value;
                }
            }
        }

        public Rectangle Bounds
        {
            get
            {
                return new Rectangle((int)Position.X, (int)Position.Y, Width, Height);
            }
        }

        private bool left = true;
        private ButtonStretchAnimation animation = new ButtonStretchAnimation();
        private bool isKeyDown = false;
        /// <summary>
        /// The sheet region at texIndex holds texCount frames side by side.
        /// </summary>
        private int texCount;
        private int texIndex;

        public MenuNavButton(IWidgetManager manager, IWidget parent, int index, int count, bool left)
            : base(manager, parent)
        {
            this.left = left;
            texCount = count;
            texIndex = index;

            // The click is raised by the animation, so OnClick fires when the animation signals
            // rather than at the tap itself.
            animation.OnClick += new EventHandler(animation_OnClick);
        }

        void animation_OnClick(object sender, EventArgs e)
        {
            DoClick();
        }

        public event EventHandler OnClick;

        protected void DoClick()
        {
            if (OnClick != null)
                OnClick(this, EventArgs.Empty);

            // MenuManager loads menu_button into the default content.
            manager.SoundManager.PlaySoundNew("menu_button");
        }

        protected bool IntersectWith(Vector2 position)
        {
            Rectangle touch = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return Bounds.Intersects(touch);
        }

        protected override void DoLoadContent(ContentManager content)
        {
            sheet = content.Load<SpriteSheet>("Menu/menu_base");
            // Frame width is the region width divided by the frame count; for example, a 300-pixel
            // region with 3 frames gives 100.
            Width = sheet.SourceRectangle(texIndex).Width / texCount;
            Height = sheet.SourceRectangle(texIndex).Height;
        }

        public override void UnLoadContent()
        {
            sheet = null;

            base.UnLoadContent();
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // Taps are ignored while the stretch animation runs, so a running animation cannot be
            // restarted.
            if (Enabled && !animation.Enabled)
            {
                bool hasTap = false;
                Vector2 position = Vector2.Zero;

                if (gestures.Count > 0)
                {
                    if (gestures[0].GestureType == GestureType.Tap)
                    {
                        hasTap = true;
                        position = SpriteBatchExtension.Transform(gestures[0].Position);
                    }
                }

                if (hasTap)
                {
                    // As in MenuButton, isKeyDown allows one start per run of frames that carry a
                    // tap and is cleared on the first frame without one.
                    if (!isKeyDown && IntersectWith(position))
                    {
                        animation.Start();

                        isKeyDown = true;
                    }
                }
                else
                {
                    isKeyDown = false;
                }
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // Narrowing the region to Width selects its first frame, and the animation
                // supplies the stretched destination.
                Rectangle src = sheet.SourceRectangle(texIndex);
                src.Width = Width;

                spriteBatch.Draw(sheet.Texture, animation.StretchedRect(Bounds), src, Enabled ? color : color * 0.4f, 0,
                    Vector2.Zero, !left ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);

                // The second frame, one Width to the right, is drawn over the first with opacity
                // following the animation's state position. A disabled button is dimmed to 0.4 in
                // both draws.
                if (animation.StateEnabled)
                {
                    src.Offset(Width, 0);

                    spriteBatch.Draw(sheet.Texture, animation.StretchedRect(Bounds), src, Enabled ? color * animation.StatePosition :
                        color * 0.4f * animation.StatePosition, 0,
                    Vector2.Zero, !left ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            animation.Update(gameTime);

            base.DoUpdate(gameTime);
        }
    }
}
