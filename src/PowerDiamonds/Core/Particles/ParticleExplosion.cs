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
				var obj = new Particle();
				obj.Texture = textureParticle;
				obj.Position = new Microsoft.Xna.Framework.Vector2(
					RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(600, 640),
					RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(200, 220)
					);
				int angle = 0;
				obj.Speed = RandomVector(out angle);
				obj.Gravity = 0;
				obj.BirthColor = Microsoft.Xna.Framework.Color.White;
				obj.DeathColor = Microsoft.Xna.Framework.Color.White;
				obj.BirthScale = (float)RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(2, 40) / 10;
				obj.DeathScale = (float)RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(4, 60) / 10;
				obj.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians(angle);
				obj.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)angle);
				obj.LifeTime = System.TimeSpan.FromSeconds(2);
				obj.StartAt(System.TimeSpan.Zero);
				items.Add(obj);
			}
		}

		public void StartFlares()
		{
			var obj = new Particle();
			obj.Texture = textureParticle;
			obj.Position = new Microsoft.Xna.Framework.Vector2(228f, 380f);
			obj.Speed = Microsoft.Xna.Framework.Vector2.Zero;
			obj.Gravity = 0;
			obj.BirthColor = Microsoft.Xna.Framework.Color.White;
			obj.DeathColor = Microsoft.Xna.Framework.Color.White;
			obj.BirthScale = 2.4f;
			obj.DeathScale = 2.4f;
			obj.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)20);
			obj.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)40);
			obj.LifeTime = System.TimeSpan.FromMilliseconds(400);
			obj.StartAt(System.TimeSpan.Zero);
			items.Add(obj);

			obj = new Particle();
			obj.Texture = textureParticle;
			obj.Position = new Microsoft.Xna.Framework.Vector2(1061f, 425f);
			obj.Speed = Microsoft.Xna.Framework.Vector2.Zero;
			obj.Gravity = 0;
			obj.BirthColor = Microsoft.Xna.Framework.Color.White;
			obj.DeathColor = Microsoft.Xna.Framework.Color.White;
			obj.BirthScale = 2.4f;
			obj.DeathScale = 2.4f;
			obj.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)20);
			obj.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)40);
			obj.LifeTime = System.TimeSpan.FromMilliseconds(400);
			obj.StartAt(System.TimeSpan.Zero);
			items.Add(obj);

			obj = new Particle();
			obj.Texture = textureParticle;
			obj.Position = new Microsoft.Xna.Framework.Vector2(420f, 352f);
			obj.Speed = Microsoft.Xna.Framework.Vector2.Zero;
			obj.Gravity = 0;
			obj.BirthColor = Microsoft.Xna.Framework.Color.White;
			obj.DeathColor = Microsoft.Xna.Framework.Color.White;
			obj.BirthScale = 2.4f;
			obj.DeathScale = 2.4f;
			obj.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)20);
			obj.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)40);
			obj.LifeTime = System.TimeSpan.FromMilliseconds(400);
			obj.StartAt(System.TimeSpan.FromMilliseconds(200));
			items.Add(obj);

			obj = new Particle();
			obj.Texture = textureParticle;
			obj.Position = new Microsoft.Xna.Framework.Vector2(703f, 428f);
			obj.Speed = Microsoft.Xna.Framework.Vector2.Zero;
			obj.Gravity = 0;
			obj.BirthColor = Microsoft.Xna.Framework.Color.White;
			obj.DeathColor = Microsoft.Xna.Framework.Color.White;
			obj.BirthScale = 2.4f;
			obj.DeathScale = 2.4f;
			obj.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)20);
			obj.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)40);
			obj.LifeTime = System.TimeSpan.FromMilliseconds(400);
			obj.StartAt(System.TimeSpan.FromMilliseconds(200));
			items.Add(obj);

			obj = new Particle();
			obj.Texture = textureParticle;
			obj.Position = new Microsoft.Xna.Framework.Vector2(320f, 194f);
			obj.Speed = Microsoft.Xna.Framework.Vector2.Zero;
			obj.Gravity = 0;
			obj.BirthColor = Microsoft.Xna.Framework.Color.White;
			obj.DeathColor = Microsoft.Xna.Framework.Color.White;
			obj.BirthScale = 2.4f;
			obj.DeathScale = 2.4f;
			obj.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)20);
			obj.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)40);
			obj.LifeTime = System.TimeSpan.FromMilliseconds(400);
			obj.StartAt(System.TimeSpan.Zero);
			items.Add(obj);

			obj = new Particle();
			obj.Texture = textureParticle;
			obj.Position = new Microsoft.Xna.Framework.Vector2(675f, 230f);
			obj.Speed = Microsoft.Xna.Framework.Vector2.Zero;
			obj.Gravity = 0;
			obj.BirthColor = Microsoft.Xna.Framework.Color.White;
			obj.DeathColor = Microsoft.Xna.Framework.Color.White;
			obj.BirthScale = 2.4f;
			obj.DeathScale = 2.4f;
			obj.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)20);
			obj.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)40);
			obj.LifeTime = System.TimeSpan.FromMilliseconds(400);
			obj.StartAt(System.TimeSpan.Zero);
			items.Add(obj);

			obj = new Particle();
			obj.Texture = textureParticle;
			obj.Position = new Microsoft.Xna.Framework.Vector2(488f, 171f);
			obj.Speed = Microsoft.Xna.Framework.Vector2.Zero;
			obj.Gravity = 0;
			obj.BirthColor = Microsoft.Xna.Framework.Color.White;
			obj.DeathColor = Microsoft.Xna.Framework.Color.White;
			obj.BirthScale = 2.4f;
			obj.DeathScale = 2.4f;
			obj.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)20);
			obj.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)40);
			obj.LifeTime = System.TimeSpan.FromMilliseconds(400);
			obj.StartAt(System.TimeSpan.FromMilliseconds(200));
			items.Add(obj);

			obj = new Particle();
			obj.Texture = textureParticle;
			obj.Position = new Microsoft.Xna.Framework.Vector2(954f, 155f);
			obj.Speed = Microsoft.Xna.Framework.Vector2.Zero;
			obj.Gravity = 0;
			obj.BirthColor = Microsoft.Xna.Framework.Color.White;
			obj.DeathColor = Microsoft.Xna.Framework.Color.White;
			obj.BirthScale = 2.4f;
			obj.DeathScale = 2.4f;
			obj.StartRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)20);
			obj.DeathRotation = Microsoft.Xna.Framework.MathHelper.ToRadians((float)40);
			obj.LifeTime = System.TimeSpan.FromMilliseconds(400);
			obj.StartAt(System.TimeSpan.FromMilliseconds(200));
			items.Add(obj);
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
				RENNONEX.Core.SpriteBatchExt.SpriteBatchExtension.Begin(batch, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, Microsoft.Xna.Framework.Graphics.BlendState.Additive, (Microsoft.Xna.Framework.Graphics.SamplerState)null, state, (Microsoft.Xna.Framework.Graphics.RasterizerState)null);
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
