namespace PowerDiamonds.Core.Particles
{
	public class ParticleExplosion : RENNONEX.Core.Widgets.Widget
	{
		#region Fields

		private bool enabled = false;
		private Microsoft.Xna.Framework.Graphics.Texture2D textureParticle = null;
		private System.Collections.Generic.List<Particle> items = new System.Collections.Generic.List<Particle>();
		public string ParticleTextureName = "Core/Textures/particlestar";

		#endregion

		public ParticleExplosion(RENNONEX.Core.Interfaces.IWidgetManager manager, RENNONEX.Core.Interfaces.IWidget parent) 
			: base(manager, parent)
		{
		}

		public void Start()
		{
			CreateParticles();
			enabled = items.Count > 0;
		}

		public void Stop()
		{
			enabled = false;
			items.Clear();
		}

		protected Microsoft.Xna.Framework.Vector2 RandomVector(out int angle)
		{
			angle = RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(0, 360);
			var length = RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(10, 30);
			return new Microsoft.Xna.Framework.Vector2((float)System.Math.Cos(Microsoft.Xna.Framework.MathHelper.ToRadians(angle)) * length, (float)System.Math.Sin(Microsoft.Xna.Framework.MathHelper.ToRadians(angle)) * length);
		}

		protected void CreateParticles()
		{
			for (int i = 0; i < 80; i++)
			{
				var particle = new Particle();
				particle.Texture = textureParticle;
				particle.Position = new Microsoft.Xna.Framework.Vector2(
					RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(600, 640),
					RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(200, 220)
					);
				int angle = 0;
				particle.Speed = RandomVector(out angle);
				particle.Gravity = 0;
				particle.BirthColor = Microsoft.Xna.Framework.Color.White;
				particle.DeathColor = Microsoft.Xna.Framework.Color.White;
				particle.BirthScale = (float)RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(2, 40) / 10;
				particle.DeathScale = (float)RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(4, 60) / 10;
				particle.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(angle);
				particle.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(angle);
				particle.LifeTime = System.TimeSpan.FromSeconds(2);
				particle.StartAt(System.TimeSpan.Zero);
				items.Add(particle);
			}
		}

		public void StartFlares()
		{
			var particle = new Particle();
			particle.Texture = textureParticle;
			particle.Position = new Microsoft.Xna.Framework.Vector2(228f, 380f);
			particle.Speed = Microsoft.Xna.Framework.Vector2.Zero;
			particle.Gravity = 0;
			particle.BirthColor = Microsoft.Xna.Framework.Color.White;
			particle.DeathColor = Microsoft.Xna.Framework.Color.White;
			particle.BirthScale = 2.4f;
			particle.DeathScale = 2.4f;
			particle.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(20);
			particle.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(40);
			particle.LifeTime = System.TimeSpan.FromMilliseconds(400);
			particle.StartAt(System.TimeSpan.Zero);
			items.Add(particle);

			particle = new Particle();
			particle.Texture = textureParticle;
			particle.Position = new Microsoft.Xna.Framework.Vector2(1061f, 425f);
			particle.Speed = Microsoft.Xna.Framework.Vector2.Zero;
			particle.Gravity = 0;
			particle.BirthColor = Microsoft.Xna.Framework.Color.White;
			particle.DeathColor = Microsoft.Xna.Framework.Color.White;
			particle.BirthScale = 2.4f;
			particle.DeathScale = 2.4f;
			particle.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(20);
			particle.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(40);
			particle.LifeTime = System.TimeSpan.FromMilliseconds(400);
			particle.StartAt(System.TimeSpan.Zero);
			items.Add(particle);

			particle = new Particle();
			particle.Texture = textureParticle;
			particle.Position = new Microsoft.Xna.Framework.Vector2(420f, 352f);
			particle.Speed = Microsoft.Xna.Framework.Vector2.Zero;
			particle.Gravity = 0;
			particle.BirthColor = Microsoft.Xna.Framework.Color.White;
			particle.DeathColor = Microsoft.Xna.Framework.Color.White;
			particle.BirthScale = 2.4f;
			particle.DeathScale = 2.4f;
			particle.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(20);
			particle.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(40);
			particle.LifeTime = System.TimeSpan.FromMilliseconds(400);
			particle.StartAt(System.TimeSpan.FromMilliseconds(200));
			items.Add(particle);

			particle = new Particle();
			particle.Texture = textureParticle;
			particle.Position = new Microsoft.Xna.Framework.Vector2(703f, 428f);
			particle.Speed = Microsoft.Xna.Framework.Vector2.Zero;
			particle.Gravity = 0;
			particle.BirthColor = Microsoft.Xna.Framework.Color.White;
			particle.DeathColor = Microsoft.Xna.Framework.Color.White;
			particle.BirthScale = 2.4f;
			particle.DeathScale = 2.4f;
			particle.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(20);
			particle.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(40);
			particle.LifeTime = System.TimeSpan.FromMilliseconds(400);
			particle.StartAt(System.TimeSpan.FromMilliseconds(200));
			items.Add(particle);

			particle = new Particle();
			particle.Texture = textureParticle;
			particle.Position = new Microsoft.Xna.Framework.Vector2(320f, 194f);
			particle.Speed = Microsoft.Xna.Framework.Vector2.Zero;
			particle.Gravity = 0;
			particle.BirthColor = Microsoft.Xna.Framework.Color.White;
			particle.DeathColor = Microsoft.Xna.Framework.Color.White;
			particle.BirthScale = 2.4f;
			particle.DeathScale = 2.4f;
			particle.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(20);
			particle.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(40);
			particle.LifeTime = System.TimeSpan.FromMilliseconds(400);
			particle.StartAt(System.TimeSpan.Zero);
			items.Add(particle);

			particle = new Particle();
			particle.Texture = textureParticle;
			particle.Position = new Microsoft.Xna.Framework.Vector2(675f, 230f);
			particle.Speed = Microsoft.Xna.Framework.Vector2.Zero;
			particle.Gravity = 0;
			particle.BirthColor = Microsoft.Xna.Framework.Color.White;
			particle.DeathColor = Microsoft.Xna.Framework.Color.White;
			particle.BirthScale = 2.4f;
			particle.DeathScale = 2.4f;
			particle.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(20);
			particle.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(40);
			particle.LifeTime = System.TimeSpan.FromMilliseconds(400);
			particle.StartAt(System.TimeSpan.Zero);
			items.Add(particle);

			particle = new Particle();
			particle.Texture = textureParticle;
			particle.Position = new Microsoft.Xna.Framework.Vector2(488f, 171f);
			particle.Speed = Microsoft.Xna.Framework.Vector2.Zero;
			particle.Gravity = 0;
			particle.BirthColor = Microsoft.Xna.Framework.Color.White;
			particle.DeathColor = Microsoft.Xna.Framework.Color.White;
			particle.BirthScale = 2.4f;
			particle.DeathScale = 2.4f;
			particle.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(20);
			particle.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(40);
			particle.LifeTime = System.TimeSpan.FromMilliseconds(400);
			particle.StartAt(System.TimeSpan.FromMilliseconds(200));
			items.Add(particle);

			particle = new Particle();
			particle.Texture = textureParticle;
			particle.Position = new Microsoft.Xna.Framework.Vector2(954f, 155f);
			particle.Speed = Microsoft.Xna.Framework.Vector2.Zero;
			particle.Gravity = 0;
			particle.BirthColor = Microsoft.Xna.Framework.Color.White;
			particle.DeathColor = Microsoft.Xna.Framework.Color.White;
			particle.BirthScale = 2.4f;
			particle.DeathScale = 2.4f;
			particle.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(20);
			particle.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(40);
			particle.LifeTime = System.TimeSpan.FromMilliseconds(400);
			particle.StartAt(System.TimeSpan.FromMilliseconds(200));
			items.Add(particle);
		}

		public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
		{
			textureParticle = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(this.ParticleTextureName);
			base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			textureParticle = null;
			base.UnLoadContent();
		}

		public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
		{
			if (enabled)
			{
				var results = new System.Collections.Generic.List<Particle>();
				for (var i = 0; i < items.Count; i++)
				{
					items[i].Update(gameTime);
					if (!items[i].Enabled && !items[i].Loop)
						results.Add(items[i]);
				}

				for (var i = 0; i < results.Count; i++)
				{
					items.Remove(results[i]);
				}
			}
			base.Update(gameTime);
		}

		public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch batch)
		{
			if (enabled)
			{
				RENNONEX.Core.SpriteBatchExt.SpriteBatchExtension.Begin(batch, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.Additive);
				try
				{
					for (var i = 0; i < items.Count; i++)
					{
						items[i].Draw(batch, this.transitionPosition);
					}
				}
				finally
				{
					batch.End();
				}
			}
		}

		public void DrawEx(Microsoft.Xna.Framework.Graphics.SpriteBatch batch, Microsoft.Xna.Framework.Graphics.DepthStencilState state)
		{
			if (enabled)
			{
				RENNONEX.Core.SpriteBatchExt.SpriteBatchExtension.Begin(batch, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, Microsoft.Xna.Framework.Graphics.BlendState.Additive, null, state, null);
				try
				{
					for (var i = 0; i < items.Count; i++)
					{
						items[i].Draw(batch, this.transitionPosition);
					}
				}
				finally
				{
					batch.End();
				}
			}
		}

		protected override void DoAfterOutTransition()
		{
			Stop();
			base.DoAfterOutTransition();
		}
	}
}
