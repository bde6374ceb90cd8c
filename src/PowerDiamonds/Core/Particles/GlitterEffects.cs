namespace PowerDiamonds.Core.Particles
{
	public class GlitterEffects : RENNONEX.Core.Widgets.Widget
	{
		#region Fields

		private bool enabled = false;
		private Microsoft.Xna.Framework.Graphics.Texture2D textureParticle = null;
		private Microsoft.Xna.Framework.Graphics.Texture2D textureParticle2 = null;
		private Microsoft.Xna.Framework.Color color;
		private System.Collections.Generic.List<Particle> items = new System.Collections.Generic.List<Particle>();
		
		public string ParticleTextureName = "Core/Textures/particlestar";
		public bool AutoEmit = true;

		#endregion

		public GlitterEffects(RENNONEX.Core.Interfaces.IWidgetManager manager, RENNONEX.Core.Interfaces.IWidget parent) 
			: base(manager, parent)
		{
		}

		public void AddStillLoop(Microsoft.Xna.Framework.Vector2 position, System.TimeSpan delay, Microsoft.Xna.Framework.Color color)
		{
			var particle = new Particle();
			particle.Texture = textureParticle2;
			particle.BirthColor = color;
			particle.DeathColor = color;
			particle.BirthScale = RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(20, 100) / 100f;
			particle.DeathScale = particle.BirthScale;
			particle.Loop = true;
			particle.Position = position;
			particle.LifeTime = System.TimeSpan.FromMilliseconds(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(400, 800));
			particle.StartAt(delay);
			items.Add(particle);
		}

		public void AddRandomFlow(Microsoft.Xna.Framework.Color color)
		{
			this.color = color;
			var particle = new Particle();
			particle.Texture = textureParticle;
			particle.BirthColor = color;
			particle.DeathColor = particle.BirthColor;
			particle.BirthScale = RENNONEX.Core.RNG.CasinoRNG.GetNumber(5, 25) / 100f;
			particle.DeathScale = RENNONEX.Core.RNG.CasinoRNG.GetNumber(5, 25) / 100f;
			particle.Gravity = 1.3f;
			particle.LifeTime = System.TimeSpan.FromMilliseconds(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(3000, 6000));
			particle.Loop = false;
			particle.Position = new Microsoft.Xna.Framework.Vector2(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(-100, 1300), RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(0, 800));
			particle.StartAt(System.TimeSpan.Zero);
			items.Add(particle);
		}

		public void AddAreaGlitter(Microsoft.Xna.Framework.Rectangle area, Microsoft.Xna.Framework.Color color)
		{
			var position = new Microsoft.Xna.Framework.Vector2(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(area.X, area.X + area.Width + 5), RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(area.Y - 15, area.Y + area.Height + 5));
			AddStillLoop(position, System.TimeSpan.FromMilliseconds(100), color);
		}

		public void Start()
		{
			enabled = items.Count > 0;
		}

		public void Stop()
		{
			enabled = false;
			items.Clear();
		}

		public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
		{
			textureParticle = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(this.ParticleTextureName);
			textureParticle2 = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Core/Textures/particlestar");
			base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			textureParticle = null;
			textureParticle2 = null;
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
				if (this.AutoEmit)
				{
					for (var i = 0; i < results.Count; i++)
					{
						this.AddRandomFlow(color);
					}
				}
			}
			base.Update(gameTime);
		}

		public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch batch)
		{
			if (enabled)
			{				
				for (var i = 0; i < items.Count; i++)
				{
					items[i].Draw(batch, this.transitionPosition);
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


	public class GlitterEffects2 : RENNONEX.Core.Widgets.Widget
	{
		#region Fields

		private bool enabled = false;
		private Microsoft.Xna.Framework.Graphics.Texture2D textureParticle = null;
		private System.Collections.Generic.List<Particle> items = new System.Collections.Generic.List<Particle>();

		public Microsoft.Xna.Framework.Rectangle Area = Microsoft.Xna.Framework.Rectangle.Empty;
		private Microsoft.Xna.Framework.Color color;
		private int emittercount;
		public int MaxEmitter = 0;

		#endregion

		public bool Enabled
		{
			get { return enabled; }
		}

		public event System.EventHandler OnFinished;

		public GlitterEffects2(RENNONEX.Core.Interfaces.IWidgetManager manager, RENNONEX.Core.Interfaces.IWidget parent) 
			: base(manager, parent)
		{
		}

		public void AddAreaGlitter(Microsoft.Xna.Framework.Color color)
		{
			Particle particle = new Particle();
			particle.Texture = textureParticle;
			particle.BirthColor = color;
			particle.DeathColor = color;
			particle.BirthScale = 0.4f;
			particle.DeathScale = 0.4f;
			particle.Gravity = -0.6f;
			particle.Speed = new Microsoft.Xna.Framework.Vector2(RENNONEX.Core.RNG.CasinoRNG.GetNumberRangeF(-240, 230), 0);
			particle.LifeTime = System.TimeSpan.FromMilliseconds(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(200, 1000));
			particle.Loop = false;
			particle.Position = new Microsoft.Xna.Framework.Vector2(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(Area.X, Area.X + Area.Width + 5), RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(Area.Y - 10, Area.Y + Area.Height));
			particle.StartAt(System.TimeSpan.Zero);
			items.Add(particle);

			particle = new Particle();
			particle.Texture = textureParticle;
			particle.BirthColor = color;
			particle.DeathColor = color;
			particle.BirthScale = 0.4f;
			particle.DeathScale = 0.4f;
			particle.Gravity = -0.6f;
			particle.Speed = new Microsoft.Xna.Framework.Vector2(RENNONEX.Core.RNG.CasinoRNG.GetNumberRangeF(-190, 180), 0);
			particle.LifeTime = System.TimeSpan.FromMilliseconds(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(200, 1000));
			particle.Loop = false;
			particle.Position = new Microsoft.Xna.Framework.Vector2(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(Area.X, Area.X + Area.Width), RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(Area.Y, Area.Y + Area.Height));
			particle.StartAt(System.TimeSpan.Zero);
			items.Add(particle);

			this.color = color;
			particle = new Particle();
			particle.Texture = textureParticle;
			particle.BirthColor = color;
			particle.DeathColor = color;
			particle.BirthScale = 0.55f;
			particle.DeathScale = 0.55f;
			particle.Gravity = -0.6f;
			particle.Speed = new Microsoft.Xna.Framework.Vector2(RENNONEX.Core.RNG.CasinoRNG.GetNumberRangeF(-240, 230), 0);
			particle.LifeTime = System.TimeSpan.FromMilliseconds(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(200, 1000));
			particle.Loop = false;
			particle.Position = new Microsoft.Xna.Framework.Vector2(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(Area.X, Area.X + Area.Width + 5), RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(Area.Y - 10, Area.Y + Area.Height));
			particle.StartAt(System.TimeSpan.Zero);
			items.Add(particle);
		}

		public void Start()
		{
			emittercount = 0;
			enabled = items.Count > 0;
		}

		public void Stop()
		{
			enabled = false;
			items.Clear();
		}

		public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
		{
			textureParticle = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Core/Textures/particlestar");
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

				if (emittercount < MaxEmitter)
				{
					for (var i = 0; i < results.Count; i++)
					{
						this.AddAreaGlitter(color);
						emittercount++;
						if (emittercount >= MaxEmitter)
							break;
					}
				}
				enabled = items.Count > 0;
				if (!enabled && OnFinished != null)
				{
					this.OnFinished(this, System.EventArgs.Empty);
				}
			}
			base.Update(gameTime);
		}

		public void DrawEx(Microsoft.Xna.Framework.Graphics.SpriteBatch batch, bool batchdraw)
		{
			if (enabled)
			{
				if (batchdraw)
				{
					RENNONEX.Core.SpriteBatchExt.SpriteBatchExtension.Begin(batch, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.Additive);
				}
				
				try
				{
					for (var i = 0; i < items.Count; i++)
					{
						items[i].Draw(batch, this.transitionPosition);
					}
				}
				finally
				{
					if(batchdraw)
						batch.End();
				}
			}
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
