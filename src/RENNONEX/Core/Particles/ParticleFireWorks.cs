/*
 * Produces fireworks from bursts of 770 particles each, spread over five layers that differ in
 * texture, speed, gravity, scale, delay and lifetime. Start fires three bursts at fixed points
 * near the top and arms a 40 ms timer. StartWin only arms a 10 ms timer and switches to
 * full-screen placement. Each Update advances and prunes the particles and, once the timer has run
 * out, fires a burst of random colour at a random point and re-arms the timer. Textures must be
 * loaded before any burst, since each particle takes them when it is created.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

using RENNONEX.Core;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Timer;
using RENNONEX.Core.RNG;
using PowerDiamonds.Core.Particles;


namespace RENNONEX.Core.Particles
{
	/// <summary>
	/// Effect.
	/// </summary>
	public class ParticleFireWorks : Widget
	{
		
		/// <summary>
		/// The name of the particle texture
		/// </summary>
		public string ParticleTextureName = "Core/Textures/particlestar";
		/// <summary>
		/// Like the first name, these are read only in LoadContent.
		/// </summary>
		public string ParticleTextureName2 = "Core/Textures/particleshpere";
		public string ParticleTextureName3 = "Core/Textures/particle_shape_burst";
		
		
		/// <summary>
		/// Widens the random burst height from 0–200 to 0–600 pixels; Start clears it and StartWin
		/// sets it.
		/// </summary>
		public bool FullScreen = false;

		private bool enabled;
		
		
		private Texture2D textureParticle;
		private Texture2D textureParticle2;
		private Texture2D textureParticle3;
		
		private List<Particle> items = new List<Particle>();

		
		/// <summary>
		/// Update treats a timer that is no longer enabled as due for the next burst.
		/// </summary>
		SimpleTimer timer = new SimpleTimer();
		
		public ParticleFireWorks(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			
		}

		public void Start()
		{
			// Reset so that an earlier StartWin does not leave bursts spread over the full screen.
			FullScreen = false;

			CreateParticles (new Vector2 (640, 40), Color.Blue);
			CreateParticles (new Vector2 (500, 50), Color.Violet);
			CreateParticles (new Vector2 (720, 30), Color.White);
			timer.Start (TimeSpan.FromMilliseconds (40));
			enabled = true;
		}

		public void StartWin()
		{
			// No burst is created here; the first one appears when the 10 ms timer runs out.
			timer.Start (TimeSpan.FromMilliseconds (10));
			FullScreen = true;
			enabled = true;

		}
		
		public void Stop()
		{
			enabled = false;
			// The timer is left as it is, but it is updated only while enabled, and Start or
			// StartWin re-arms it.
			items.Clear();
		}
		
		/// <summary>
		/// Turns a random angle of 0–360 degrees and a length of 10–30 into a vector and returns
		/// the angle for rotation. For example, angle 90 with length 20 gives about (0, 20),
		/// straight down in screen coordinates.
		/// </summary>
		protected Vector2 RandomVector(out int angle)
		{
			angle = RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(0, 360);
			int length = RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(10, 30);
			return new Vector2((float)Math.Cos(MathHelper.ToRadians(angle))*length, (float)Math.Sin(MathHelper.ToRadians(angle))*length);
			
		}

		protected void CreateParticles( Vector2 emitter, Color color)
		{
			// Layer 1: 200 spheres at a tenth of the random speed, in half-intensity colour fading
			// to half-intensity white, starting after 50 ms and living 0.4 s.
			for (int i = 0; i < 200; ++i) {
				Particle firework = new Particle();
				firework.Texture = textureParticle2;
				firework.Position = emitter;
				int angle=0;
				firework.Speed = RandomVector(out angle) *0.1f;
				firework.Gravity= 0f;
				firework.BirthColor = color*0.5f;
				firework.DeathColor = Color.White*0.5f;
				
				firework.BirthScale =  RNG.CasinoRNG.GetNumberRange (20, 40)/100f;
				firework.DeathScale= RNG.CasinoRNG.GetNumberRange (80, 150)/100f;
				
				// Rotation stays at the launch angle for the whole life.
				firework.StartRotation = MathHelper.ToRadians(angle);
				firework.DeathRotation = MathHelper.ToRadians(angle);
				
				firework.LifeTime = TimeSpan.FromSeconds(0.4f);
				firework.StartAt(TimeSpan.FromMilliseconds(50));
				items.Add(firework);
			}
			// Layer 2: 200 stars at double the layer 1 speed factor with gravity -0.5, delayed to
			// 250 ms.
			for (int i = 0; i < 200; ++i) {
				// main shot
				Particle mainFirework = new Particle ();
				mainFirework.Texture = textureParticle;
				mainFirework.Position = emitter;
				int angle=0;
				mainFirework.Speed = RandomVector (out angle) * 0.2f;
				mainFirework.Gravity = -0.5f;
				mainFirework.BirthColor = color;
				mainFirework.DeathColor = color;
				mainFirework.BirthScale = RNG.CasinoRNG.GetNumberRange (20, 40) / 100f;
				mainFirework.DeathScale = RNG.CasinoRNG.GetNumberRange (80, 150) / 100f;
				mainFirework.StartRotation = MathHelper.ToRadians (angle);
				mainFirework.DeathRotation = MathHelper.ToRadians (angle);
				mainFirework.LifeTime = TimeSpan.FromSeconds (0.4f);
				mainFirework.StartAt (TimeSpan.FromMilliseconds (250));
				items.Add (mainFirework);
			}
			// Layer 3: 200 burst shapes with gravity 2, shrinking from 0.15–0.20 to 0.05–0.12
			// scale, also delayed to 250 ms.
			for (int i = 0; i < 200; ++i) {
				Particle mainFirework = new Particle ();
				mainFirework.Texture = textureParticle3;
				mainFirework.Position = emitter;
				int angle=0;
				mainFirework.Speed = RandomVector (out angle) * 0.2f;
				mainFirework.Gravity = 2f;
				mainFirework.BirthColor = color;
				mainFirework.DeathColor = color;
				mainFirework.BirthScale = RNG.CasinoRNG.GetNumberRange (15, 20) / 100f;
				mainFirework.DeathScale = RNG.CasinoRNG.GetNumberRange (5, 12) / 100f;
				mainFirework.StartRotation = MathHelper.ToRadians (angle);
				mainFirework.DeathRotation = MathHelper.ToRadians (angle);
				mainFirework.LifeTime = TimeSpan.FromSeconds (0.4f);
				mainFirework.StartAt (TimeSpan.FromMilliseconds (250));
				items.Add (mainFirework);
			}
			// Layer 4: 70 stars starting at 150 ms that fade from the burst colour to white over
			// 0.7 s.
			for (int i = 0; i < 70; ++i) {

				Particle particle = new Particle ();
				particle.Texture = textureParticle;
				particle.Position = emitter;
				
				int angle = 0;
				particle.Speed = RandomVector (out angle) * 0.2f;
				
				particle.Gravity = 0f;
				particle.BirthColor = color;
				particle.DeathColor = Color.White;
				
				particle.BirthScale = RNG.CasinoRNG.GetNumberRange (40, 60) / 100f;
				particle.DeathScale = RNG.CasinoRNG.GetNumberRange (80, 150) / 100f;
				
				particle.StartRotation = MathHelper.ToRadians (angle);
				particle.DeathRotation = MathHelper.ToRadians (angle);
				
				particle.LifeTime = TimeSpan.FromSeconds (0.7f);
				particle.StartAt (TimeSpan.FromMilliseconds (150));
				items.Add (particle);
			}
			// Layer 5: 100 slow stars with a birth scale anywhere from 0.4 to 2.8, starting at 50
			// ms and living 0.5 s.
			for (int i = 0; i < 100; ++i) {
				Particle mainFirework = new Particle ();
				mainFirework.Texture = textureParticle;
				mainFirework.Position = emitter;
				int angle=0;
				mainFirework.Speed = RandomVector (out angle) * 0.1f;
				mainFirework.Gravity = 0f;
				mainFirework.BirthColor = color;
				mainFirework.DeathColor = Color.White;
				mainFirework.BirthScale = RNG.CasinoRNG.GetNumberRange (40, 280) / 100f;
				mainFirework.DeathScale = RNG.CasinoRNG.GetNumberRange (80, 100) / 100f;
				mainFirework.StartRotation = MathHelper.ToRadians (angle);
				mainFirework.DeathRotation = MathHelper.ToRadians (angle);
				mainFirework.LifeTime = TimeSpan.FromSeconds (0.5f);
				mainFirework.StartAt (TimeSpan.FromMilliseconds (50));
				items.Add (mainFirework);
			}
		}

		public override void LoadContent(ContentManager content)
		{
			textureParticle = content.Load<Texture2D>(ParticleTextureName);
			textureParticle2 = content.Load<Texture2D>(ParticleTextureName2);
			textureParticle3 = content.Load<Texture2D>(ParticleTextureName3);
			

			base.LoadContent(content);
		}
		
		public override void UnLoadContent()
		{
			textureParticle = null;
			textureParticle2 = null;
			textureParticle3 = null;
			

			base.UnLoadContent();
		}

		public override void Update(GameTime gameTime)
		{
			if (enabled)
			{
				// Finished non-looping particles are collected first and removed after the loop,
				// so indexing stays valid.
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
				
				// The timer advances only while enabled, so bursts pause whenever the effect is
				// off.
				timer.Update(gameTime);
				
				if (!timer.Enabled)
				{
					// The burst colour comes from this five-entry table, indexed by rnd.
					Color[] colors = new Color[]{Color.Orange, Color.Green, Color.Blue, Color.Violet, Color.DarkOrchid};
					int rnd = RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(0,5);
					
					if(FullScreen) {
						// x spans 50–1200; y spans 0–600 in full-screen mode and 0–200 otherwise.
						CreateParticles (new Vector2(RNG.CasinoRNG.GetNumberRange (50, 1200), RNG.CasinoRNG.GetNumberRange (0, 600)), colors [rnd]);
					 } else {
						CreateParticles (new Vector2(RNG.CasinoRNG.GetNumberRange (50, 1200), RNG.CasinoRNG.GetNumberRange (0, 200)), colors [rnd]);
					}
					// Re-arming at a random spacing of 200–1500 ms keeps bursts coming while
					// enabled.
					timer.Start(TimeSpan.FromMilliseconds(RNG.CasinoRNG.GetNumberRange (200, 1500)));
				}
			}

			base.Update(gameTime);
		}
		
		public override void Draw(SpriteBatch batch)
		{
			if (enabled)
			{
			
				// Additive blending makes overlapping particles brighter, and the finally block
				// ends the batch even if a draw throws.
				batch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
				try {
					for(int i=0; i< items.Count; ++i)
					{
						items[i].Draw(batch,this.transitionPosition);
					}
				} finally {
					batch.End();
				}
			}
		}

		public void DrawEx(SpriteBatch batch, DepthStencilState state)
		{
			if (enabled)
			{
				// Draws the same particles in immediate mode with the caller's depth-stencil
				// state.
				batch.Begin(SpriteSortMode.Immediate, BlendState.Additive, null, state, null);
				try {
					for(int i=0; i< items.Count; ++i)
					{
						items[i].Draw(batch, this.transitionPosition);
					}
				} finally {
					batch.End();
				}
			}
		}
		/// <summary>
		/// Ending the out-transition stops the effect and drops every particle.
		/// </summary>
		protected override void DoAfterOutTransition()
		{
			Stop();
			base.DoAfterOutTransition();
		}
	}
}
