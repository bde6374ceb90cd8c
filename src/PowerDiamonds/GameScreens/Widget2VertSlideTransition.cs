/*
 * Slides a Widget2 vertically by its own height during a transition, measured from where it stood
 * when the transition began.
 */
using Microsoft.Xna.Framework;
using RENNONEX.Core.Widgets;

namespace PowerDiamonds.GameScreens
{
	public class Widget2VertSlideTransition : Widget2Transition
	{
		public Widget2 Widget;
		
		protected float distance;
		protected Vector2 widgetOrigin;
		
		protected override void DoInitTransition()
		{
			distance = -Widget.Height;
			widgetOrigin = Widget.TopLeft;
			Widget.Visible = true;
		}
		
		protected override void DoUpdateTransition(GameTime gameTime)
		{
			float animationPosition = TransitionPosition;
			if (TransitionDirection < 0)
				animationPosition = 1.0f - animationPosition;
			
			float pos = distance * animationPosition;
			if (TransitionDirection < 0)
				pos *= -1f;
			
			// With direction 1, height 800, origin Y -800 and TransitionPosition 0.5, the widget
			// is placed at Y -400.
			Widget.TopLeft = new Vector2(widgetOrigin.X, widgetOrigin.Y - pos);
		}
	}
}
