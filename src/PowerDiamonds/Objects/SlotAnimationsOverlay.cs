/*
 * Draws the overlay, border and light layer of the SlotAnimations it is given as a separate
 * widget, apart from the base animations, and only while that instance's Enabled is true.
 */
using Microsoft.Xna.Framework.Graphics;

using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;

namespace PowerDiamonds.Objects
{
    public class SlotAnimationsOverlay : Widget
    {
        /// <summary>
        /// Shared with its owner; this widget only draws it, and neither loads nor updates it.
        /// </summary>
        SlotAnimations animations;
        
        public SlotAnimationsOverlay(IWidgetManager manager, IWidget parent, SlotAnimations animations)
            : base(manager, parent)
        {
            this.animations = animations;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {

            if (animations.Enabled)
            {
                animations.DrawOverlay(spriteBatch);
            }
        }
    }
}
