/*
 * Two widgets that run sparkle particle effects. Callers load content, queue particles through the
 * Add methods, then call Start. Update advances every Particle, removes the non-looping ones that
 * have faded out, and may spawn replacements, while Draw and DrawEx render what remains.
 * GlitterEffects keeps a steady field of drifting sparkles by replacing each finished particle
 * with a new random one, and can also hold looping stars that never leave its list.
 * GlitterEffects2 bursts sparkles over a set Area, refills only up to MaxEmitter times, and raises
 * OnFinished once its list empties.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.RNG;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace PowerDiamonds.Core.Particles
{
	public class GlitterEffects : Widget
	{
		#region Fields

		private bool enabled = false;
		private Texture2D textureParticle = null;
		private Texture2D textureParticle2 = null;
		/// <summary>
		/// Color of the most recent AddRandomFlow call; Update reuses it for every replacement
		/// particle.
		/// </summary>
		private Color color;
		private List<Particle> items = new List<Particle>();
		
		/// <summary>
		/// Path of the texture for flow particles, read by LoadContent. Still-loop particles always
		/// use the fixed star path loaded into textureParticle2.
		/// </summary>
		public string ParticleTextureName = "Core/Textures/particlestar";
		public bool AutoEmit = true;

		#endregion

		public GlitterEffects(IWidgetManager manager, IWidget parent) 
			: base(manager, parent)
		{
		}

		/// <summary>
		/// Adds a star that stays in place at one random size, about 0.2 to 1.0. Because Loop is
		/// set, Particle restarts it after each fade out with the same stored delay, so Update
		/// never removes it. The texture reference is captured here, so LoadContent must already
		/// have run.
		/// </summary>
		public void AddStillLoop(Vector2 position, TimeSpan delay, Color color)
		{
			var particle = new Particle();
			particle.Texture = textureParticle2;
			particle.BirthColor = color;
			particle.DeathColor = color;
			particle.BirthScale = CasinoRNG.GetNumberRange(20, 100) / 100f;
			particle.DeathScale = particle.BirthScale;
			particle.Loop = true;
			particle.Position = position;
			particle.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(400, 800));
			particle.StartAt(delay);
			items.Add(particle);
		}

		public void AddRandomFlow(Color color)
		{
			this.color = color;
			var particle = new Particle();
			particle.Texture = textureParticle;
			particle.BirthColor = color;
			particle.DeathColor = particle.BirthColor;
			// Birth and death scales are drawn separately. For example, 10 and 20 give 0.1 easing
			// to 0.2 through SmoothStep.
			particle.BirthScale = CasinoRNG.GetNumber(5, 25) / 100f;
			particle.DeathScale = CasinoRNG.GetNumber(5, 25) / 100f;
			// Particle.Update subtracts Gravity from Y on every update, so this sparkle rises 1.3
			// pixels per frame, not per second.
			particle.Gravity = 1.3f;
			particle.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(3000, 6000));
			particle.Loop = false;
			particle.Position = new Vector2(CasinoRNG.GetNumberRange(-100, 1300), CasinoRNG.GetNumberRange(0, 800));
			particle.StartAt(TimeSpan.Zero);
			items.Add(particle);
		}

		/// <summary>
		/// Picks a point inside the area, widened 5 pixels past the right and bottom edges and 15
		/// above the top. It then adds a looping star there with a 100 ms start delay.
		/// </summary>
		public void AddAreaGlitter(Rectangle area, Color color)
		{
			var position = new Vector2(CasinoRNG.GetNumberRange(area.X, area.X + area.Width + 5), CasinoRNG.GetNumberRange(area.Y - 15, area.Y + area.Height + 5));
			AddStillLoop(position, TimeSpan.FromMilliseconds(100), color);
		}

		public void Start()
		{
			// Enables only when particles were added beforehand; Start on an empty list leaves
			// Update and Draw idle.
			enabled = items.Count > 0;
		}

		public void Stop()
		{
			enabled = false;
			// Clearing also drops the looping stars, so they must be added again before the next
			// Start.
			items.Clear();
		}

		public override void LoadContent(ContentManager content)
		{
			textureParticle = content.Load<Texture2D>(this.ParticleTextureName);
			textureParticle2 = content.Load<Texture2D>("Core/Textures/particlestar");
			base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			textureParticle = null;
			textureParticle2 = null;
			base.UnLoadContent();
		}

		public override void Update(GameTime gameTime)
		{
			if (enabled)
			{
				// Finished particles are collected first and removed afterwards, so the index loop
				// never skips an entry by shrinking the list under itself.
				var results = new List<Particle>();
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
				// One new flow particle is added per removed particle, which keeps the count
				// steady. For example, three sparkles fading out this frame bring in three new
				// ones in the stored color.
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

		/// <summary>
		/// Draws into a SpriteBatch the caller has already begun, because particles made here leave
		/// BatchDraw false. transitionPosition multiplies each particle's color.
		/// </summary>
		public override void Draw(SpriteBatch batch)
		{
			if (enabled)
			{				
				for (var i = 0; i < items.Count; i++)
				{
					items[i].Draw(batch, this.transitionPosition);
				}
			}
		}

		public void DrawEx(SpriteBatch batch, DepthStencilState state)
		{
			if (enabled)
			{
				// Uses Immediate sort with additive blending and the caller's depth-stencil state.
				// The finally block ends the batch even if a particle draw throws, so Begin and
				// End stay paired.
				SpriteBatchExtension.Begin(batch, SpriteSortMode.Immediate, BlendState.Additive, null, state, null);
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


	public class GlitterEffects2 : Widget
	{
		#region Fields

		private bool enabled = false;
		private Texture2D textureParticle = null;
		private List<Particle> items = new List<Particle>();

		/// <summary>
		/// Region read by each AddAreaGlitter call, including the refills made from Update.
		/// </summary>
		public Rectangle Area = Rectangle.Empty;
		private Color color;
		private int emittercount;
		/// <summary>
		/// Number of refill calls Update may make per Start; with zero, only the particles added
		/// before Start play.
		/// </summary>
		public int MaxEmitter = 0;

		#endregion

		public bool Enabled
		{
			get { return enabled; }
		}

		/// <summary>
		/// Raised from Update in the frame the list becomes empty. enabled turns false in that same
		/// frame, so it fires once per run.
		/// </summary>
		public event EventHandler OnFinished;

		public GlitterEffects2(IWidgetManager manager, IWidget parent) 
			: base(manager, parent)
		{
		}

		/// <summary>
		/// Adds three short-lived sparkles, two at scale 0.4 and one at 0.55, each with a random
		/// horizontal speed. The negative Gravity makes Particle.Update add 0.6 to Y each frame, so
		/// they drift down while sliding sideways.
		/// </summary>
		public void AddAreaGlitter(Color color)
		{
			Particle particle = new Particle();
			particle.Texture = textureParticle;
			particle.BirthColor = color;
			particle.DeathColor = color;
			particle.BirthScale = 0.4f;
			particle.DeathScale = 0.4f;
			particle.Gravity = -0.6f;
			particle.Speed = new Vector2(CasinoRNG.GetNumberRangeF(-240, 230), 0);
			particle.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(200, 1000));
			particle.Loop = false;
			particle.Position = new Vector2(CasinoRNG.GetNumberRange(Area.X, Area.X + Area.Width + 5), CasinoRNG.GetNumberRange(Area.Y - 10, Area.Y + Area.Height));
			particle.StartAt(TimeSpan.Zero);
			items.Add(particle);

			particle = new Particle();
			particle.Texture = textureParticle;
			particle.BirthColor = color;
			particle.DeathColor = color;
			particle.BirthScale = 0.4f;
			particle.DeathScale = 0.4f;
			particle.Gravity = -0.6f;
			particle.Speed = new Vector2(CasinoRNG.GetNumberRangeF(-190, 180), 0);
			particle.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(200, 1000));
			particle.Loop = false;
			particle.Position = new Vector2(CasinoRNG.GetNumberRange(Area.X, Area.X + Area.Width), CasinoRNG.GetNumberRange(Area.Y, Area.Y + Area.Height));
			particle.StartAt(TimeSpan.Zero);
			items.Add(particle);

			this.color = color;
			particle = new Particle();
			particle.Texture = textureParticle;
			particle.BirthColor = color;
			particle.DeathColor = color;
			particle.BirthScale = 0.55f;
			particle.DeathScale = 0.55f;
			particle.Gravity = -0.6f;
			particle.Speed = new Vector2(CasinoRNG.GetNumberRangeF(-240, 230), 0);
			particle.LifeTime = TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(200, 1000));
			particle.Loop = false;
			particle.Position = new Vector2(CasinoRNG.GetNumberRange(Area.X, Area.X + Area.Width + 5), CasinoRNG.GetNumberRange(Area.Y - 10, Area.Y + Area.Height));
			particle.StartAt(TimeSpan.Zero);
			items.Add(particle);
		}

		public void Start()
		{
			// Reset here so each Start gets a fresh MaxEmitter budget.
			emittercount = 0;
			enabled = items.Count > 0;
		}

		public void Stop()
		{
			enabled = false;
			items.Clear();
		}

		public override void LoadContent(ContentManager content)
		{
			textureParticle = content.Load<Texture2D>("Core/Textures/particlestar");
			base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			textureParticle = null;
			base.UnLoadContent();
		}

		public override void Update(GameTime gameTime)
		{
			if (enabled)
			{
				var results = new List<Particle>();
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

				// Each finished particle triggers one AddAreaGlitter call, which adds three
				// particles, until the budget runs out. For example, with MaxEmitter 2 and three
				// particles finishing in one frame, two calls add six particles and the loop
				// breaks.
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
				// Recomputed after removal and refill, so the effect ends by itself once
				// everything has faded.
				enabled = items.Count > 0;
				if (!enabled && OnFinished != null)
				{
					this.OnFinished(this, EventArgs.Empty);
				}
			}
			base.Update(gameTime);
		}

		/// <summary>
		/// When batchdraw is false, the caller must have begun the batch and will end it. When
		/// true, this method wraps the drawing in its own deferred additive batch.
		/// </summary>
		public void DrawEx(SpriteBatch batch, bool batchdraw)
		{
			if (enabled)
			{
				if (batchdraw)
				{
					SpriteBatchExtension.Begin(batch, SpriteSortMode.Deferred, BlendState.Additive);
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

		/// <summary>
		/// Unlike GlitterEffects.Draw, this method begins and ends its own deferred additive batch.
		/// </summary>
		public override void Draw(SpriteBatch batch)
		{
			if (enabled)
			{
				SpriteBatchExtension.Begin(batch, SpriteSortMode.Deferred, BlendState.Additive);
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

		public void DrawEx(SpriteBatch batch, DepthStencilState state)
		{
			if (enabled)
			{
				SpriteBatchExtension.Begin(batch, SpriteSortMode.Immediate, BlendState.Additive, null, state, null);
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
