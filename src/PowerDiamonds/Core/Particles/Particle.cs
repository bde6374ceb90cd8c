namespace PowerDiamonds.Core.Particles
{
	public class Particle
	{
		#region Fields

		private bool enabled = false;
		private RENNONEX.Core.Animation.TimeBasedAnimation animationLifeTime = new RENNONEX.Core.Animation.TimeBasedAnimation();
		private RENNONEX.Core.Animation.TimeBasedAnimation animationFade = new RENNONEX.Core.Animation.TimeBasedAnimation();
		private Microsoft.Xna.Framework.Color color;
		private float scale = 1f;
		internal Microsoft.Xna.Framework.Vector2 position = Microsoft.Xna.Framework.Vector2.Zero;
		private int state = 0;
		private float fade = 0f;
		private System.TimeSpan delta = System.TimeSpan.Zero;
		private System.TimeSpan delay = System.TimeSpan.Zero;

		/// <summary>
		/// Texture to be used when rendering
		/// </summary>
		public Microsoft.Xna.Framework.Graphics.Texture2D Texture = null;

		/// <summary>
		/// The lifetime of the emission.
		/// </summary>
		public System.TimeSpan LifeTime = System.TimeSpan.FromSeconds(1);

		/// <summary>
		/// The constant velocity of the particle.
		/// </summary>
		public Microsoft.Xna.Framework.Vector2 Speed = Microsoft.Xna.Framework.Vector2.Zero;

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
		public Microsoft.Xna.Framework.Color BirthColor = Microsoft.Xna.Framework.Color.Yellow;

		/// <summary>
		/// Color of the particle when it dies
		/// </summary>
		public Microsoft.Xna.Framework.Color DeathColor = Microsoft.Xna.Framework.Color.Red;

		/// <summary>
		/// Particle position
		/// </summary>
		public Microsoft.Xna.Framework.Vector2 Position = Microsoft.Xna.Framework.Vector2.Zero;

		/// <summary>
		/// Particle origin
		/// </summary>
		public Microsoft.Xna.Framework.Vector2 Origin = Microsoft.Xna.Framework.Vector2.Zero;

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

		public virtual void StartAt(System.TimeSpan time)
		{
			position = this.Position;
			delay = time;
			delta = System.TimeSpan.Zero;
			color = BirthColor;
			scale = BirthScale;
			fade = 0;
			state = 0;
			animationLifeTime.Start(LifeTime, 1);
			animationFade.Start(System.TimeSpan.FromMilliseconds(50), 1);
			enabled = true;
		}

		public void Update(Microsoft.Xna.Framework.GameTime gameTime)
		{
			if (enabled)
			{
				if (delta < delay)
				{
					delta += gameTime.ElapsedGameTime;
					return;
				}
				animationFade.Update(gameTime);
				fade = animationFade.Position;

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
				position.Y -= Gravity;
				if (BirthColor != DeathColor)
				{
					color = Microsoft.Xna.Framework.Color.Lerp(BirthColor, DeathColor, animationLifeTime.Position);
				}
				if (BirthScale != DeathScale)
				{
					scale = Microsoft.Xna.Framework.MathHelper.SmoothStep(BirthScale, DeathScale, animationLifeTime.Position);
				}

				// When the animation is off, start death animation
				if (!animationLifeTime.Enabled && state == 0)
				{
					state = 1;
					animationFade.Start(System.TimeSpan.FromMilliseconds(400), -1);
				}
				DoUpdate(gameTime);
			}
		}

		public void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch batch, float opacity)
		{
			if (enabled)
			{
				if (BatchDraw)
				{
					RENNONEX.Core.SpriteBatchExt.SpriteBatchExtension.Begin(batch, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.Additive);
				}

				this.DoDraw(batch, opacity, color * fade * opacity, scale);
				
				if(BatchDraw)
					batch.End();
			}
		}

		protected virtual void DoDraw(Microsoft.Xna.Framework.Graphics.SpriteBatch batch, float opacity,
			Microsoft.Xna.Framework.Color color, float scale)
		{
			if (enabled)
			{
				batch.Draw(Texture, position + new Microsoft.Xna.Framework.Vector2(Texture.Width / 2, Texture.Height / 2), null, color, Microsoft.Xna.Framework.MathHelper.SmoothStep(StartRotation, DeathRotation, animationLifeTime.Position), 
					new Microsoft.Xna.Framework.Vector2(Texture.Width / 2, Texture.Height / 2), scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
			}
		}

		protected virtual void DoUpdate(Microsoft.Xna.Framework.GameTime gameTime)
		{
		}
	}
}
