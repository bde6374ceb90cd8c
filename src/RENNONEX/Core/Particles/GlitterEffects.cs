/*
 * Keeps a list of sprite particles built by several emitter methods: looping stills, screen-wide
 * random flows, paired glitter around a rectangle, and flares. Each new particle takes the texture
 * loaded at that moment, so LoadContent must run before any Add call. Start enables the widget
 * only if the list is non-empty. Update then advances every particle, drops finished non-looping
 * ones and, with AutoEmit on, replaces each dropped one with a random flow in the last colour
 * given.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using PowerDiamonds.Core.Particles;

namespace RENNONEX.Core.Particles
{

	/// <summary>
	/// Effect.
	/// </summary>
	public class GlitterEffects : Widget
	{
		private bool enabled;
		
		/// <summary>
		/// Read only in LoadContent, so a change takes effect at the next load.
		/// </summary>
		public string ParticleTextureName = "Core/Textures/particleshpere";
		
		private Texture2D textureParticle;
		private Texture2D textureParticle2;
		
		
		/// <summary>
		/// When false, Draw and DrawEx never call Begin or End, and the caller must have a batch
		/// open.
		/// </summary>
		public bool BatchDraw = true;
		public bool AutoEmit = true;
		
		private List<Particle> items = new List<Particle>();

		/// <summary>
		/// Last colour passed to AddRandomFlow or AddAreaGlitter; the replacements that Update
		/// emits reuse it.
		/// </summary>
		private Color color;
		
		public GlitterEffects(IWidgetManager manager, IWidget parent)
			:base(manager, parent)
		{
		}

		public void AddStillLoop(Vector2 position, TimeSpan delay, Color color)
		{
			Particle a = new Particle();

			a.Texture = textureParticle2;

			a.BirthColor = color;
			a.DeathColor = color;
			// An integer from the 20–100 range divided by 100 gives a scale near 0.2–1.0, held
			// constant for the whole life.
			a.BirthScale = RNG.CasinoRNG.GetNumberRange(20, 100)/100.0f;
			a.DeathScale = a.BirthScale;

			// Update never removes looping particles, even once they are disabled.
			a.Loop = true;
			a.Position = position;

			a.LifeTime = TimeSpan.FromMilliseconds(RNG.CasinoRNG.GetNumberRange(400, 800));

			a.StartAt(delay);
			items.Add(a);
		}

		public void AddRandomFlow(Color color)
		{
			this.color = color;


			Particle a = new Particle();
			a.Texture = textureParticle;
			a.BirthColor = color;
			a.DeathColor =  a.BirthColor;
			a.BirthScale = RNG.CasinoRNG.GetNumber(5,25)/100.0f;
			a.DeathScale = RNG.CasinoRNG.GetNumber(5,25)/100.0f;
			a.Gravity= RNG.CasinoRNG.GetNumberRange(50, 100)/100.0f;
			a.LifeTime = TimeSpan.FromMilliseconds(RNG.CasinoRNG.GetNumberRange(3000, 6000));
			a.Loop = false;
			// The spawn area is fixed at x -100 to 1300 and y 0 to 800, independent of the widget.
			a.Position = new Vector2(RNG.CasinoRNG.GetNumberRange(-100, 1300),RNG.CasinoRNG.GetNumberRange(0, 800));
		
			a.StartAt(TimeSpan.Zero);
			items.Add(a);
		}

		/// <summary>
		/// Adds two particles per call: a large star at scale 0.7 and a small sphere at 0.1. Each
		/// is placed with a few pixels of jitter around the rectangle and given a random horizontal
		/// speed.
		/// </summary>
		public void AddAreaGlitter(Rectangle area, Color color)
		{
			this.color = color;

			Particle a = new Particle();
			a.Texture = textureParticle2;
			
			a.BirthColor = color;
			a.DeathColor =  color;


			a.BirthScale = 0.7f;
			a.DeathScale = 0.7f;
			
			a.Gravity = -0.8f;
			a.Speed = new Vector2 (RNG.CasinoRNG.GetNumberRangeF (-340, 330), 0);
			a.LifeTime = TimeSpan.FromMilliseconds(RNG.CasinoRNG.GetNumberRange(400, 800));
			a.Loop = false;
			a.Position = new Vector2(RNG.CasinoRNG.GetNumberRange(area.X, area.X+area.Width+5),RNG.CasinoRNG.GetNumberRange(area.Y-15, area.Y+area.Height+5));

			a.StartAt(TimeSpan.Zero);
			items.Add(a);

			a = new Particle();
			a.Texture = textureParticle;

			a.BirthColor = color;
			a.DeathColor =  color;

			a.BirthScale = 0.1f;
			a.DeathScale = 0.1f;
		
			a.Gravity = -0.8f;
			a.Speed = new Vector2 (RNG.CasinoRNG.GetNumberRangeF (-190, 180), 0);
			a.LifeTime = TimeSpan.FromMilliseconds(RNG.CasinoRNG.GetNumberRange(400, 800));
			a.Loop = false;
			a.Position = new Vector2(RNG.CasinoRNG.GetNumberRange(area.X-5, area.X+area.Width+5),RNG.CasinoRNG.GetNumberRange(area.Y-10, area.Y+area.Height+5));

			a.StartAt(TimeSpan.Zero);
			items.Add(a);
		}

		public void AddFlare(Vector2 position, TimeSpan delay)
		{
			Particle a = new Particle();
			a.Texture = textureParticle2;
			a.Position = position;
			a.Speed = Vector2.Zero;
			a.Gravity = 0f;
			a.BirthColor = Color.White;
			a.DeathColor = Color.White;

			a.BirthScale = 0.8f; 
			a.DeathScale = 1.0f;

			a.StartRotation = MathHelper.ToRadians(20);
			a.DeathRotation = MathHelper.ToRadians(40);

			a.LifeTime = TimeSpan.FromMilliseconds(400);


			a.StartAt (delay);
			items.Add(a);
		}

		public void Start()
		{
			// Calling this before any Add leaves the widget disabled.
			enabled = items.Count > 0;
		}

		public void Stop()
		{
			enabled = false;
			// Because the list is cleared, a later Start needs fresh Add calls first.
			items.Clear();
		}

		public override void LoadContent(ContentManager content)
		{
			textureParticle = content.Load<Texture2D>(ParticleTextureName);
			textureParticle2 = content.Load<Texture2D>("Core/Textures/particlestar");

			base.LoadContent(content);
		}
		
		public override void UnLoadContent()
		{
			// Particles that were already created keep their own texture references.
			textureParticle = null;
			textureParticle2 = null;

			base.UnLoadContent();
		}

		public override void Update(GameTime gameTime)
		{
			if (enabled)
			{
				// Finished particles are collected first and removed afterwards, so the index loop
				// is not disturbed.
				List<Particle> unused = new List<Particle>();

				for(int i=0; i< items.Count; ++i)
				{
					items[i].Update(gameTime);
					if(!items[i].Enabled && !items[i].Loop)
					{
						 unused.Add(items[i]);
					}
				}

				for(int i=0; i< unused.Count; ++i)
				{
					items.Remove (unused[i]);
				}

				// Keeps the count steady: with 150 particles and 3 finishing this frame, 3 are
				// removed and 3 new flows start at once, bringing the list back to 150.
				if (AutoEmit) {
					for (int i = 0; i < unused.Count; ++i) {
						AddRandomFlow (color);
					}
				}
			}

			base.Update(gameTime);
		}
		
		public override void Draw(SpriteBatch batch)
		{
			if (enabled)
			{
				if(BatchDraw) {
					batch.Begin();
				}
				
				// The finally block ends the batch even if a particle draw throws.
				try {
					for(int i=0; i< items.Count; ++i)
					{
						items[i].Draw(batch, transitionPosition);
					}
				} finally {
					if (BatchDraw) {
						batch.End ();
					}
				}
			}
		}

		public void DrawEx(SpriteBatch batch, DepthStencilState state)
		{
			if (enabled)
			{
				if(BatchDraw) {
					// Draws additively in immediate mode with the caller's depth-stencil state.
					batch.Begin(SpriteSortMode.Immediate, BlendState.Additive, null, state, null);
				}
				
				try {
					for(int i=0; i< items.Count; ++i)
					{
						items[i].Draw(batch, transitionPosition);
					}
				} finally {
					if (BatchDraw) {
						batch.End ();
					}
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
