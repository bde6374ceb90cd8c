using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Animation;
using RENNONEX.Core.SpriteBatchExt;

namespace PowerDiamonds.Core.Particles
{
	/// <summary>
	/// Single sprite that waits a delay, fades in over 50 ms, and runs a lifetime that drives its
	/// colour, scale and rotation. It then fades out over 400 ms.
	/// </summary>
	public class Particle
	{
		#region Fields

		private bool enabled = false;
		private TimeBasedAnimation animationLifeTime = new TimeBasedAnimation();
		private TimeBasedAnimation animationFade = new TimeBasedAnimation();
		private Color color;
		private float scale = 1f;
		internal Vector2 position = Vector2.Zero;
		private int state = 0;
		private float fade = 0f;
		private TimeSpan delta = TimeSpan.Zero;
		private TimeSpan delay = TimeSpan.Zero;

		/// <summary>
		/// Texture to be used when rendering
		/// </summary>
		public Texture2D Texture = null;

		/// <summary>
		/// The lifetime of the emission.
		/// </summary>
		public TimeSpan LifeTime = TimeSpan.FromSeconds(1);

		/// <summary>
		/// The constant velocity of the particle.
		/// </summary>
		public Vector2 Speed = Vector2.Zero;

		/// <summary>
		/// The constant gravity to apply to the vertical velocity.
		/// </summary>
		public float Gravity = 0;

		/// <summary>
		/// Scale of the particle at Birth
		/// </summary>
		public float BirthScale = 1f;

		/// <summary>
		/// Scale of the particule when it dies
		/// </summary>
		public float DeathScale = 1f;

		/// <summary>
		/// Rotation of the particle at birth
		/// </summary>
		public float StartRotation = 0f;

		/// <summary>
		/// Rotation of the particle at death
		/// </summary>
		public float DeathRotation = 0f;

		/// <summary>
		/// Color of the particle at birth
		/// </summary>
		public Color BirthColor = Color.Yellow;

		/// <summary>
		/// Color of the particle when it dies
		/// </summary>
		public Color DeathColor = Color.Red;

		/// <summary>
		/// Particle position
		/// </summary>
		public Vector2 Position = Vector2.Zero;

		/// <summary>
		/// Particle origin
		/// </summary>
		public Vector2 Origin = Vector2.Zero;

		/// <summary>
		/// Keep the particle alive an loop it when it dies
		/// </summary>
		public bool Loop = false;

		/// <summary>
		/// True to begin and end its own batch when Draw is executed
		/// </summary>
		public bool BatchDraw = false;

		#endregion

		public bool Enabled
		{
			get { return enabled; }
		}

		/// <summary>
		/// Copies Position into the working position, so later changes to Position take effect only
		/// on the next start. Nothing moves until the given time has passed.
		/// </summary>
		public virtual void StartAt(TimeSpan time)
		{
			position = this.Position;
			delay = time;
			delta = TimeSpan.Zero;
			color = BirthColor;
			scale = BirthScale;
			fade = 0;
			state = 0;
			animationLifeTime.Start(LifeTime, 1);
			animationFade.Start(TimeSpan.FromMilliseconds(50), 1);
			enabled = true;
		}

		public void Update(GameTime gameTime)
		{
			if (enabled)
			{
				// The delay counts elapsed game time. The frame that crosses it does no other
				// work.
				if (delta < delay)
				{
					delta += gameTime.ElapsedGameTime;
					return;
				}
				animationFade.Update(gameTime);
				fade = animationFade.Position;

				// State 1 means fading out. When that fade ends the particle stops, or, if
				// looping, restarts and waits out the delay again.
				if (!animationFade.Enabled && state == 1)
				{
					if (!Loop)
					{
						enabled = false;
						return;
					}
					else
					{
						StartAt(this.delay);
						return;
					}					
				}

				// Update life time
				animationLifeTime.Update(gameTime);

				// Update position
				position += Speed;
				// Speed and Gravity are applied once per Update and are not scaled by elapsed
				// time. Gravity is subtracted, so a positive value moves the sprite up the screen.
				position.Y -= Gravity;
				// Skipped when both ends are equal, which keeps the value set at start.
				if (BirthColor != DeathColor)
				{
					color = Color.Lerp(BirthColor, DeathColor, animationLifeTime.Position);
				}
				if (BirthScale != DeathScale)
				{
					scale = MathHelper.SmoothStep(BirthScale, DeathScale, animationLifeTime.Position);
				}

				// When the animation is off, start death animation
				if (!animationLifeTime.Enabled && state == 0)
				{
					state = 1;
					animationFade.Start(TimeSpan.FromMilliseconds(400), -1);
				}
				DoUpdate(gameTime);
			}
		}

		public void Draw(SpriteBatch batch, float opacity)
		{
			if (enabled)
			{
				if (BatchDraw)
				{
					SpriteBatchExtension.Begin(batch, SpriteSortMode.Deferred, BlendState.Additive);
				}

				// Final alpha is colour times fade times the caller's opacity. For example, fade
				// 0.5 and opacity 0.8 give 40% of the colour.
				this.DoDraw(batch, opacity, color * fade * opacity, scale);
				
				if(BatchDraw)
					batch.End();
			}
		}

		protected virtual void DoDraw(SpriteBatch batch, float opacity,
			Color color, float scale)
		{
			if (enabled)
			{
				// Offsetting by half the texture and using the same origin keeps position at the
				// top-left corner while rotating about the centre. The halves use integer
				// division, so a width of 33 gives 16.
				batch.Draw(Texture, position + new Vector2(Texture.Width / 2, Texture.Height / 2), null, color, MathHelper.SmoothStep(StartRotation, DeathRotation, animationLifeTime.Position), 
					new Vector2(Texture.Width / 2, Texture.Height / 2), scale, SpriteEffects.None, 0);
			}
		}

		/// <summary>
		/// Hook for subclasses, called after each active update step.
		/// </summary>
		protected virtual void DoUpdate(GameTime gameTime)
		{
		}
	}
}
