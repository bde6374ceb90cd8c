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
			var obj = new Particle();
			obj.Texture = textureParticle2;
			obj.BirthColor = color;
			obj.DeathColor = color;
			obj.BirthScale = (float)RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(20, 100) / 100f;
			obj.DeathScale = obj.BirthScale;
			obj.Loop = true;
			obj.Position = position;
			obj.LifeTime = System.TimeSpan.FromMilliseconds(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(400, 800));
			obj.StartAt(delay);
			items.Add(obj);
		}

		public void AddRandomFlow(Microsoft.Xna.Framework.Color color)
		{
			this.color = color;
			var obj = new Particle();
			obj.Texture = textureParticle;
			obj.BirthColor = color;
			obj.DeathColor = obj.BirthColor;
			obj.BirthScale = (float)RENNONEX.Core.RNG.CasinoRNG.GetNumber(5, 25) / 100f;
			obj.DeathScale = (float)RENNONEX.Core.RNG.CasinoRNG.GetNumber(5, 25) / 100f;
			obj.Gravity = 1.3f;
			obj.LifeTime = System.TimeSpan.FromMilliseconds(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(3000, 6000));
			obj.Loop = false;
			obj.Position = new Microsoft.Xna.Framework.Vector2(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(-100, 1300), RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(0, 800));
			obj.StartAt(System.TimeSpan.Zero);
			items.Add(obj);
		}

		public void AddAreaGlitter(Microsoft.Xna.Framework.Rectangle area, Microsoft.Xna.Framework.Color color)
		{
			var x = new Microsoft.Xna.Framework.Vector2(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(area.X, area.X + area.Width + 5), RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(area.Y - 15, area.Y + area.Height + 5));
			AddStillLoop(x, System.TimeSpan.FromMilliseconds(100), color);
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
			Particle obj = null;
			obj = new Particle();
			obj.Texture = textureParticle;
			obj.BirthColor = color;
			obj.DeathColor = color;
			obj.BirthScale = 0.4f;
			obj.DeathScale = 0.4f;
			obj.Gravity = -0.6f;
			obj.Speed = new Microsoft.Xna.Framework.Vector2(RENNONEX.Core.RNG.CasinoRNG.GetNumberRangeF(-240, 230), 0);
			obj.LifeTime = System.TimeSpan.FromMilliseconds(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(200, 1000));
			obj.Loop = false;
			obj.Position = new Microsoft.Xna.Framework.Vector2(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(Area.X, Area.X + Area.Width + 5), RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(Area.Y - 10, Area.Y + Area.Height));
			obj.StartAt(System.TimeSpan.Zero);
			items.Add(obj);

			obj = new Particle();
			obj.Texture = textureParticle;
			obj.BirthColor = color;
			obj.DeathColor = color;
			obj.BirthScale = 0.4f;
			obj.DeathScale = 0.4f;
			obj.Gravity = -0.6f;
			obj.Speed = new Microsoft.Xna.Framework.Vector2(RENNONEX.Core.RNG.CasinoRNG.GetNumberRangeF(-190, 180), 0);
			obj.LifeTime = System.TimeSpan.FromMilliseconds(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(200, 1000));
			obj.Loop = false;
			obj.Position = new Microsoft.Xna.Framework.Vector2(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(Area.X, Area.X + Area.Width), RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(Area.Y, Area.Y + Area.Height));
			obj.StartAt(System.TimeSpan.Zero);
			items.Add(obj);

			this.color = color;
			obj = new Particle();
			obj.Texture = textureParticle;
			obj.BirthColor = color;
			obj.DeathColor = color;
			obj.BirthScale = 0.55f;
			obj.DeathScale = 0.55f;
			obj.Gravity = -0.6f;
			obj.Speed = new Microsoft.Xna.Framework.Vector2(RENNONEX.Core.RNG.CasinoRNG.GetNumberRangeF(-240, 230), 0);
			obj.LifeTime = System.TimeSpan.FromMilliseconds(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(200, 1000));
			obj.Loop = false;
			obj.Position = new Microsoft.Xna.Framework.Vector2(RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(Area.X, Area.X + Area.Width + 5), RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(Area.Y - 10, Area.Y + Area.Height));
			obj.StartAt(System.TimeSpan.Zero);
			items.Add(obj);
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
