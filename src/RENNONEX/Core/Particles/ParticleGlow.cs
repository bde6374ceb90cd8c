/*
 * Animates one glow sprite that shoots up from near the bottom centre, falls back and then drops
 * away. Start randomises size, start point, sideways drift and rise height. Each Update first uses
 * up a random delay, then steps through phases 0, 1 and 2 timed by ani_speed_y, and finally
 * disables itself with ParticleState back at -1. The sprite is drawn at position plus velocity,
 * where velocity holds the accumulated offset rather than a per-frame step.
 */
using System;
using RENNONEX.Core.Animation;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core.Particles
{

	/// <summary>
	/// Effect.
	/// </summary>
	public class ParticleGlow
	{
		public int ParticleState
		{ 
			get { return _state; }
		}

		private bool enabled;
		public bool Enabled { get { return enabled;} }

		private Vector2 position = Vector2.Zero;
		private Vector2 velocity = Vector2.Zero;
		
		private int _state = -1;
		private float scale = 1f;

		private float speed_x = 0;
		private float speed_y = 0;

		/// <summary>
		/// Counted in Update calls rather than time: 0–30 frames.
		/// </summary>
		private int delay;

		public Texture2D Animation;

		private TimeBasedAnimation ani_speed_y = new TimeBasedAnimation();
		private TimeBasedAnimation ani_speed_x = new TimeBasedAnimation();
		public ParticleGlow () 
		{
		}	
		
		public void Start()
		{
			scale = RNG.CasinoRNG.GetNumberRangeF (10, 15);

			position = new Vector2 (580 + RNG.CasinoRNG.GetNumberRange (-20, 20), 780) + new Vector2 (50, 0);
			velocity.Y = -10;
			// speed_x of -5 to 5 is added to the sideways offset every frame; speed_y of 600–680
			// sets the rise height.
			speed_x = RNG.CasinoRNG.GetNumberRange (-50, 50) / 10f;
			speed_y = RNG.CasinoRNG.GetNumberRange (6000, 6800) / 10f;
			_state = 0;
			ani_speed_y.Start (TimeSpan.FromMilliseconds (1000), 1);
			delay = RNG.CasinoRNG.GetNumberRange (0, 30);
			enabled = true;
		}

		public void Update(GameTime gameTime)
		{
			if (enabled)
			{

				if (delay > 0)
				{
					delay--;
					return;
				}

				velocity.X += speed_x;

				if (_state == 1)
				{
					// In phase 1, drift larger than 1 in size grows outward by 0.03 per frame,
					// while drift between -1 and 1 stays unchanged.
					if (speed_x < -1)
					{
						speed_x -= 0.03f;
					} 
					else 
					if (speed_x > 1)
					{
						speed_x += 0.03f;
					}
				}


				switch (_state) {
				case 0:
					ani_speed_y.Update (gameTime);
					// Eases from -1 toward -speed_y - 1. For example, with ani_speed_y.Position at
					// 0.6, t is 0.3 and t/d - 1 is -0.5, giving -0.875·speed_y - 1.
					velocity.Y = (float)CubicEaseOut (0.5f * ani_speed_y.Position, -1, -speed_y, 0.6f);
					if (!ani_speed_y.Enabled) {
						_state = 1;
						ani_speed_y.Start (TimeSpan.FromMilliseconds (700), 1);
					}
					break;
				case 1:
					ani_speed_y.Update (gameTime);
					if (ani_speed_y.Enabled) {
						// Eases from -speed_y back to 0 as Position goes from 0 to 1.
						velocity.Y = (float)CubicEaseIn (0.7f * ani_speed_y.Position, -speed_y, speed_y, 0.7f);
					}
					if (!ani_speed_y.Enabled) {
						_state = 2;
						ani_speed_y.Start (TimeSpan.FromMilliseconds (500), 1);
					}
					break;
				case 2:
					ani_speed_y.Update (gameTime);
					// Adds 60 pixels of downward offset every frame for the final 500 ms.
					velocity.Y += 60;
					if (!ani_speed_y.Enabled) {
						enabled = false;
						_state = -1;
					}
					break;
				}
			}
		}
		
		public void Draw(SpriteBatch batch)
		{
			if (enabled)
			{
				batch.Draw(this.Animation, position + velocity, null, Color.Yellow, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
			}
		}
		
		public void Release()
		{
			enabled = false;
			// Release does not reset ParticleState.
			Animation = null;
		}

		/// <summary>
		/// Returns b at t = 0 and b + c at t = d, changing fastest at the start; CubicEaseIn
		/// changes fastest at the end.
		/// </summary>
		protected static double CubicEaseOut(double t, double b, double c, double d)
		{
			t = t / d - 1.0f;

			return c * (t * t * t + 1.0f) + b;
		}

		protected static double CubicEaseIn(double t, double b, double c, double d)
		{
			t = t / d;

			return c * t * t * t + b;
		}

		protected static double CubicEaseOutIn(double t, double b, double c, double d)
		{
			if (t < d / 2.0f) 
			{
					return CubicEaseOut (t * 2, b, c / 2.0f, d);
			}


			return CubicEaseIn (t * 2.0f - d, b + c / 2.0f, c / 2.0f, d);
		}
	}
}
