/*
 * Grows or shrinks a rectangle in proportion to its size while a TimeBasedAnimation runs, easing
 * the change with SmoothStep over Position. Once disabled, rectangles pass through unchanged.
 */
using System;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core.Animation
{
    class StretchAnimation: TimeBasedAnimation
    {
        private Vector2 stretch;


        public void Start(Vector2 stretch, TimeSpan duration, int dir)
        {
            this.stretch = stretch;
            base.Start(duration, dir);
        }

        public Rectangle StretchedRect(Rectangle rect)
        {
            if (Enabled)
            {
                return CalcStretchedRectangle(rect);
            }
            else
                return rect;
        }

        protected Rectangle CalcStretchedRectangle(Rectangle rect)
        {
            var ret = rect;
            var diff = new Vector2(rect.Width * stretch.X, rect.Height * stretch.Y);

            diff.X = MathHelper.SmoothStep(0, diff.X, Position);
            diff.Y = MathHelper.SmoothStep(0, diff.Y, Position);

            // Example: a 200x100 rectangle with stretch (-0.02, 0.03) at Position 0.5 eases to
            // (-2, 1.5). The int cast and Inflate then give 196x102.
            ret.Inflate((int)diff.X, (int)diff.Y);

            return ret;
        }

        /// <summary>
        /// There is no extra per-frame work; the shape follows from Position alone.
        /// </summary>
        protected override void DoUpdateAnimation(GameTime gameTime)
        {
        }
    }
}
