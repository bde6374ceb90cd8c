/*
 * Moves one yellow glow sprite along the same three-state rise, arc and fall path as ParticleCoin,
 * but draws a plain texture at a random scale. The owner assigns the texture to Animation, calls
 * Start, then calls Update and Draw each frame until Enabled turns false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.RNG;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Timer;
using PowerDiamonds.Objects;

namespace PowerDiamonds.Core.Particles
{
	public class ParticleGlow
	{
		#region Members
		bool enabled;
		Vector2 position = Vector2.Zero;
		Vector2 velocity = Vector2.Zero;
		int _state = -1;

		TimeBasedAnimation ani_speed_y = new TimeBasedAnimation ();
		TimeBasedAnimation ani_speed_x = new TimeBasedAnimation ();
		/// <summary>
		/// Multiplier passed to SpriteBatch.Draw, set to between 10 and 15 by Start.
		/// </summary>
		float scale = 1;
		float speed_x,speed_y;
		int delay;

		#endregion

		public int ParticleState
		{
			get{ return _state; }
		}

		#region MScalableWidget implemnentaion
		public bool Enabled {
			get{ return enabled; }
		}

		public void Start()
		{
			scale = CasinoRNG.GetNumberRangeF (10, 15);

			// X lands between 610 and 650 (580 ±20 plus 50), at y 780.
			position = new Vector2(580+CasinoRNG.GetNumberRange (-20, 20),780) + new Vector2(50,0);

			velocity.Y = -10;
			speed_x = CasinoRNG.GetNumberRange (-50, 50) / 10f;
			speed_y = CasinoRNG.GetNumberRange (6000, 6800) / 10f;


			_state = 0;
			ani_speed_y.Start (TimeSpan.FromMilliseconds (1000), EasingFequencies.SingleUp);
			delay = CasinoRNG.GetNumberRange(0,30);

			enabled = true;
		}

		public void Update(GameTime gameTime)
		{
			if (enabled) {
				if (delay > 0) {
					delay--;
					return;
				}


				velocity.X += speed_x;
				// Widens the horizontal drift during the arc; unlike ParticleCoin, the scale stays
				// fixed.
				if (_state == 1) {
					if (speed_x < -1)
						speed_x = speed_x - .03f;
					else if (speed_x > 1)
						speed_x = speed_x + .03f;
				}

				switch (_state) {
				case 0:
					{
						ani_speed_y.Update (gameTime);
						// Same rising curve as ParticleCoin: at Position 1 and speed_y 640 the
						// offset is about -638.
						velocity.Y = (float)CubicEaseOut (.5f*ani_speed_y.Position, -1, -speed_y,.6);
						if (!ani_speed_y.Enabled) {
							_state = 1;
							ani_speed_y.Start (TimeSpan.FromMilliseconds (700), EasingFequencies.SingleUp);
						}
						break;
					}
				case 1:
					{
						ani_speed_y.Update (gameTime);
						if (ani_speed_y.Enabled)
							velocity.Y = (float)CubicEaseIn (.7f*ani_speed_y.Position, -speed_y, speed_y,.7);
						if (!ani_speed_y.Enabled) {
							_state = 2;
							ani_speed_y.Start (TimeSpan.FromMilliseconds (500), EasingFequencies.SingleUp);
						}
						break;
					}
				case 2:
					{
						ani_speed_y.Update (gameTime);
						velocity.Y += 60;
						if (!ani_speed_y.Enabled) {
							enabled = false;
							_state = -1;
						}

						break;
					}
				}
			}
		}

		protected static double CubicEaseOut (double t, double b, double c, double d)
		{
			double tc = c;
			t = t / d - 1;
			return tc * (t * t * t + 1) + b;
		}
		protected static double CubicEaseIn (double t, double b, double c, double d)
		{
			double tc = c;
			t = t / d;
			return tc * t * t * t + b;
		}
		protected static double CubicEaseOutIn (double t, double b, double c, double d)
		{
			if (t < d / 2)
				return CubicEaseOut (t * 2, b, c / 2, d);
			else
				return CubicEaseIn (t * 2 - d, b + c / 2, c / 2, d);

		}

		public Texture2D Animation;
		public void Draw(SpriteBatch batch)
		{
			if (enabled) {
				// Drawn with no rotation around the top-left origin, so scaling grows the sprite
				// down and to the right.
				batch.Draw (Animation, position + velocity, null, Color.Yellow, 0, Vector2.Zero,scale ,SpriteEffects.None, 0);
			}
		}

		/// <summary>
		/// Only drops the texture reference; the texture is not released here.
		/// </summary>
		public void Release()
		{
			enabled = false;
			Animation = null;
		}
		#endregion
	}
}
