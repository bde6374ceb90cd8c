/*
 * Draws one expanding, fading glow sprite that waits delay updates and then plays an 800 ms
 * animation; Enabled mirrors that animation.
 */
using Microsoft.Xna.Framework;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.RNG;
using System;
using Microsoft.Xna.Framework.Graphics;

namespace PowerDiamonds.Core.Particles
{
	public class ParticleGlowEffect
	{
		private Vector2 drawPosition;
		private Texture2D texture;
		private TimeBasedAnimation animation = new TimeBasedAnimation();
		private int delay;
		
		public bool Enabled
		{
			get { return animation.Enabled; }
		}
		
		public Color Color = Color.White;
		public float Scale = 1;
		public bool BlendAdditive;
		public int Layer;
		
		public void Start(Vector2 position, Texture2D texture, int delay)
		{
			this.texture = texture;
			this.drawPosition = position;
			this.delay = delay;
			animation.Start(TimeSpan.FromMilliseconds(800), 1);
		}

		public void Update(GameTime gameTime)
		{
			if (this.delay > 0)
			{
				this.delay--;
				return;
			}
			
			animation.Update(gameTime);
		}
		
		public void Draw(SpriteBatch batch)
		{
			if (!animation.Enabled) return;
			
			// Nothing is drawn during the countdown, and one more frame is skipped when the count
			// reaches zero by moving delay to -1.
			if (delay > 0)
				return;
			else if (delay == 0)
			{
				delay =	-1;
				return;
			}

			float scale = Scale + animation.Position;
			
			// The offset keeps texture point (64,64) fixed at drawPosition plus (64,64) as the
			// scale grows; at scale 1.5 the offset is -32 on each axis.
			batch.Draw(texture,
			           drawPosition + new Vector2(64-(64*scale),64-(64*scale)),
			           null,
			           Color * (1-animation.Position),
			           0f,
			           Vector2.Zero,
			           scale,
			           SpriteEffects.None,
			           0f);
		}
	}
}
