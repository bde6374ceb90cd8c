/*
 * Draws one texture additively over a single slot line, anchored at the line's x and its top row's
 * y. The texture is tinted by FadeColor, so the widget's transitions fade it. Nothing is drawn
 * while the widget is hidden, and the texture loads only when CanLoadContent allows it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using PowerDiamonds.Logic;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.SpriteBatchExt;
using PowerDiamonds.Reels;
using RENNONEX.Core.Timer;

namespace PowerDiamonds.Objects
{
	public class FeatureReelAnimation : Widget
	{
		SlotLine line;

		Texture2D texture;

		public FeatureReelAnimation (IWidgetManager manager, IWidget parent, SlotLine line) : base (manager, parent)
		{
			this.line = line;
		}

		public override void LoadContent (ContentManager content)
		{
			if (CanLoadContent) {
				this.texture = content.Load<Texture2D> ("Games/Fruits/Textures/respin_reel");
			}
		}

		public override void UnLoadContent ()
		{
			this.texture = null;
		}

		protected override void DoAfterInTransition ()
		{
			base.DoAfterInTransition ();
		}

		public override void Draw (SpriteBatch spriteBatch)
		{
			if (Visible) {
				// Additive blending brightens the reel beneath instead of covering it.
				SpriteBatchExtension.Begin (spriteBatch, SpriteSortMode.Deferred, BlendState.Additive);
				try {
					// Row 0's y is used so the texture spans the whole line from its top cell.
					Vector2 position = new Vector2 (this.line.SlotX, this.line.SlotY (0));

					spriteBatch.Draw (this.texture, position, FadeColor);
				} finally {
					spriteBatch.End ();
				}
			}
		}

		public override void Update (GameTime gameTime)
		{
			base.Update (gameTime);
		}


	}
}
