/*
 * Models a single confetti piece that waits Delay updates, then falls at a fixed speed while
 * drifting right and spinning, and after LifeTime fades through a 400 ms animation before
 * disabling itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.RNG;
using System;

namespace PowerDiamonds.Core.Particles
{
	public class ParticleConfetti
	{
		private float fade = 1;
		private TimeSpan delta = TimeSpan.Zero;
		private int state = -1;
		private TimeBasedAnimation animation = new TimeBasedAnimation();
		private SpriteEffects effect;
		
		public bool Enabled
		{
			get { return enabled; }
		}
		private bool enabled;
		
		public Texture2D Texture;
		public float Angle;
		public float Speed = 3;
		public Color Color = Color.White;
		public TimeSpan LifeTime;
		public float Scale = 1;
		public Vector2 Position;
		public bool BlendAdditive;
		public int Layer;
		public int Delay;
		
		public void Start()
		{
			state = 0;
			enabled = true;
			delta = TimeSpan.Zero;
			Angle = CasinoRNG.GetNumberRange(0, 360);
			
			Speed = 2.7f;
			// Shrinks the caller's scale by a random factor; for example, a draw of 75 gives 0.75
			// of it.
			Scale *= CasinoRNG.GetNumberRange(50,101) / 100f;
			
			// These are two separate draws: a first draw above 5 flips vertically, otherwise a
			// second draw below 5 flips horizontally, and a second draw of exactly 5 leaves effect
			// as it was.
			if (CasinoRNG.GetNumberRange(0,10) > 5)
				effect = SpriteEffects.FlipVertically;
			else if (CasinoRNG.GetNumberRange(0,10) < 5)
				effect = SpriteEffects.FlipHorizontally;
		}
		
		public void Draw(SpriteBatch batch)
		{
			batch.Draw(Texture,
				Position,
				null,
				Color * fade,
				MathHelper.ToRadians(Angle),
				Vector2.Zero,
				Scale,
				effect,
				0f);
		}
		
		public void Update(GameTime gameTime)
		{
			if (!enabled) return;
			
			if (Delay > 0)
			{
				Delay--;
				return;
			}
			
			Position.Y += Speed;
			Position.X += 0.02f;
			Angle += 0.5f;
			
			switch (state)
			{
			case 0 : delta += gameTime.ElapsedGameTime;
				if (delta > LifeTime)
				{
					state = 1;
					animation.Start(TimeSpan.FromMilliseconds(400), -1);
				}
				break;
				
			case 1 :
				if (animation.Enabled)
				{
					animation.Update(gameTime);
					if (!animation.Enabled)
					{
						state = -1;
						enabled = false;
					}
					
					// Draw multiplies Color by fade, so this value sets how transparent the piece
					// is.
					fade = animation.Position;
				} break;
			}
		}
	}
}
