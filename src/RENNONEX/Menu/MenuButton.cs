/*
 * Draws a textured menu button with an optional centred caption and turns a tap inside its bounds
 * into a click. Content loading slices the texture into stacked frames, SrcRect picks the normal
 * or pressed frame from the press and toggle state, and DoDraw renders it dimmed when disabled.
 * Input handling tracks touch presses for the pressed look and uses the first tap gesture of a
 * frame to raise OnClick. isKeyDown keeps a tap that persists across frames from clicking twice.
 * With AllowDown set, each click also flips Down, which keeps the pressed frame showing.
 */
using System;
using System.Collections.Generic;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.SpriteBatchExt;
using Microsoft.Xna.Framework.Input;
using RENNONEX.Core;
using RENNONEX.Core.UI2;

namespace RENNONEX.Menu
{
    public class MenuButton : Widget2
    {
        private bool enabled = true;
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
                        // Clearing isPressed keeps a button that is disabled mid-press from
                        // showing its pressed frame once it is enabled again.
                        isPressed = false;
                    }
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

        public bool AllowDown
        {
            get;
            set;
        }

        public bool Down
        {
            get;
            set;
        }

        /// <summary>
        /// Frame 0 is the normal look and frame 1 the pressed or down look; only these two are
        /// kept, whatever TextureCount is.
        /// </summary>
        private Rectangle[] srcRects = new Rectangle[2];
        public int TextureVOffset = 0;
        /// <summary>
        /// Number of equal-height frames stacked vertically in the texture; DoLoadContent divides
        /// the texture height by it.
        /// </summary>
        public int TextureCount = 2;
        public string Caption = "";

        private bool isPressed = false;
        private bool isKeyDown = false;
        private Texture2D texture;
        private SpriteFont font;
        private String textureName;

        public MenuButton(IWidgetManager manager, IWidget parent, string textureName)
            : base(manager, parent)
        {
            this.textureName = textureName;
        }

        public event EventHandler OnClick;

        protected void DoClick()
        {
            if (AllowDown)
            {
                // Down is toggled before OnClick is raised, so handlers already see the new value.
                Down = !Down;
            }

            if (OnClick != null)
                OnClick(this, EventArgs.Empty);
        }

        protected bool IntersectWith(Vector2 position)
        {
            // The point is widened into a 2x2 rectangle around it so Rectangle.Intersects can test
            // it against Bounds.
            Rectangle touch = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return Bounds.Intersects(touch);
        }

        protected void InitRects()
        {
            // Frames are stacked vertically, so TextureVOffset skips whole frames. Example: a
            // 120-pixel texture with TextureCount 2 gives Height 60; offset 0 yields tops 0 and
            // 60, and offset 1 yields 60 and 120.
            int top = TextureVOffset * Height;
            for (int i = srcRects.GetLowerBound(0); i <= srcRects.GetUpperBound(0); i++)
            {
                srcRects[i] = new Rectangle(0, top, Width, Height);
                top += Height;
            }
        }

        protected Rectangle SrcRect
        {
            get
            {
                // A disabled button always shows frame 0; DoDraw dims it instead.
                if (enabled)
                {
                    if (isPressed)
                    {
                        return srcRects[1];
                    }

                    if (AllowDown && Down)
                    {
                        return srcRects[1];
                    }

                    return srcRects[0];
                }
                else
                {
                    return srcRects[0];
                }
            }
        }

        protected override void DoLoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(textureName);
            font = content.Load<SpriteFont>("Menu/fontMenu");

            Width = texture.Width;
            // This must run before InitRects, which sizes the source rectangles from Width and
            // Height.
            Height = texture.Height / TextureCount;

            InitRects();
        }

        public override void UnLoadContent()
        {
            if (texture != null)
                if (!texture.IsDisposed)
                    texture.Dispose();

            texture = null;
            font = null;

            base.UnLoadContent();
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (Enabled && texture != null)
            {
                bool hasTap = false;
                Vector2 position = Vector2.Zero;

                // Only the first touch that is Pressed or Released decides isPressed. Moving
                // touches are passed over, so a held touch keeps whatever its press set.
                foreach (TouchLocation loc in touchState)
                {
                    if (loc.State == TouchLocationState.Pressed)
                    {
                        if (IntersectWith(loc.Position.Transform()))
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

                // Only the first gesture of the frame is examined, and its position is mapped
                // through the same transform as the touch points.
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
                    // isKeyDown stays set as long as each frame brings a tap, so one continuous
                    // tap produces a single click; the else branch rearms it on the first frame
                    // without one.
                    if (!isKeyDown && IntersectWith(position))
                    {
                        DoClick();
                        // The pressed look is dropped at once after a click.
                        isPressed = false;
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
            // Spacing is set on the loaded font before the caption is measured and drawn.
            font.Spacing = 2;
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // Disabled buttons are drawn at half of the incoming colour.
                spriteBatch.Draw(texture, Position, SrcRect, !Enabled ? color * 0.5f : color, 0,
                    Vector2.Zero, Scale, SpriteEffects.None, 0);

                if (Caption != "")
                {
                    DrawCaption(spriteBatch, color);
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }

        protected void DrawCaption(SpriteBatch batch, Color color)
        {
            float opacity = 1f;
            if (!Enabled)
            {
                opacity = 0.5f;
            }
            // Alpha is the incoming alpha scaled to 0..1 and halved when disabled; for example, A
            // 255 on a disabled button gives 0.5. The caption is always white at that alpha.
            float alpha = color.A * opacity / 255;

            // The point is the horizontal centre of the scaled button plus one pixel, 11 scaled
            // units below the top; DrawText centres the caption on it.
            Vector2 textPosition = new Vector2(Position.X + Width * Scale / 2f + 1f, Position.Y + 11 * Scale);

            DrawText(batch, Caption, textPosition, Color.White * alpha);
        }

        protected void DrawText(SpriteBatch batch, String text, Vector2 position, Color color)
        {
            TextHelper.DrawTextEx(batch, font, text, position, TextAlignment.taCenter, Scale, color);
        }
    }
}
