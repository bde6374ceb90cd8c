namespace SevensUp.Core.Particles{
	using System.Collections.Generic;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Content;
	using RENNONEX.Core;
	using RENNONEX.Core.RNG;
	using RENNONEX.Core.Widgets;
	using RENNONEX.Core.Interfaces;
	using RENNONEX.Core.SpriteBatchExt;

	/// <summary>
	/// DON'T USE THIS CLASS
	/// </summary>
	public class ParticleEmitter : Widget {

		private Texture2D textureParticle;
		private Texture2D textureParticle2;

		private bool enabled;
		private float ms;
		private Vector2 distance;
		private Vector2 start;
		private Vector2 dest;
		private Vector2 emitter;

		private ParticleFireWorks fireworks;
		private bool explosion;
		private Color color;

		private List<Particle> items = new List<Particle>();

		/// <summary>
		/// Gets or sets the enabled.
		/// </summary>
		/// <value>The enabled.</value>
		public bool Enabled{ 
			get{ return enabled; }
			set{ 
				if (enabled != value) {
					enabled = value;
					Visible = enabled;
					if (enabled) {
						explosion = false;
						// Enabling restarts the path from the stored Emitter at 20 particles per
						// second. ms is not reset.
						emitter = Emitter;
						ParticlePerSecond = 20;
					}
				}
			}
		}
		/// <summary>
		/// The speed.
		/// </summary>
		public float Speed = 0.01f;
		/// <summary>
		/// The emitter.
		/// </summary>
		public Vector2 Emitter = Vector2.Zero;
		/// <summary>
		/// The particle per second.
		/// </summary>
		public int ParticlePerSecond = 50;

		public ParticleEmitter (IWidgetManager manager, IWidget parent, Color color) : base (manager, parent)
		{
			fireworks = new ParticleFireWorks(manager, this);
			this.color = color;
		}
		/// <summary>
		/// Loads the content.
		/// </summary>
		/// <param name="content">Content.</param>
		public override void LoadContent (ContentManager content)	{
			fireworks.LoadContent(content);
			textureParticle = content.Load<Texture2D>("Core/Textures/particlestar");
			textureParticle2 = content.Load<Texture2D>("Core/Textures/particle_shape_burst");
		}

		/// <summary>
		/// Unloads the content.
		/// </summary>
		public override void UnLoadContent() {
			fireworks.UnLoadContent();
			textureParticle = null;
			textureParticle2 = null;
		}
		/// <summary>
		/// Update the specified gameTime.
		/// </summary>
		/// <param name="gameTime">Game time.</param>
		public override void Update (GameTime gameTime)
		{
			if (enabled) {
				fireworks.Update(gameTime);
				// Each update moves Speed (0.01) of the whole path plus random jitter. From
				// (840,760) to (818,52) that is about (-0.22,-7.08) per update, so roughly 100
				// updates to arrive.
				emitter += distance * Speed + new Vector2(CasinoRNG.GetNumberRange(-2, 3), CasinoRNG.GetNumberRange(-2, 3));
				// Arrival is tested on Y alone and needs dest above start (smaller Y), as in every
				// path ParticleEmitters sets up.
				if (emitter.Y <= dest.Y) {
					if(!explosion){
						fireworks.StartSingleShot(emitter);
						explosion = true;
					}
					// After arrival no new particles are made, and the emitter turns itself off
					// once the last one has ended.
					ParticlePerSecond = 0;
				}
				ms += gameTime.ElapsedGameTime.Milliseconds / 1000.0f;
				// At 20 per second, ms must reach 0.1 before two are due; that makes one particle
				// and takes 0.1 off ms. With ParticlePerSecond at 0 this stays 0, so the division
				// below never sees zero.
				var newParticle = (int)(ms * ParticlePerSecond);
				if (newParticle > 0) {
					Emitt(newParticle);
					// take off the time emitted; Emitt makes one particle of two, so an odd one waits
					ms -= newParticle / 2 * 2 / (float)ParticlePerSecond;
				}
				// Caps the backlog after a long frame. At 20 per second, 0.5 means 10 due, which
				// makes 5 particles.
				if (ms >= 1) {
					ms = 0.5f;
				}
				//Update existing particles
				foreach (Particle particle in items) {
					particle.Update(gameTime);
				}

				//Remove old particles
				for (int i = items.Count - 1; i >= 0; i--) {
					if (!items[i].Enabled) {
						items.RemoveAt(i);
					}
				}

				//Disable emitter
				if (ParticlePerSecond == 0 && items.Count == 0) {
					Enabled = false;
				}
			}
			base.Update (gameTime);
		}
		/// <summary>
		/// Draw the specified spriteBatch.
		/// </summary>
		/// <param name="spriteBatch">Sprite batch.</param>
		public override void Draw (SpriteBatch spriteBatch)
		{
			if (enabled) {
				// Additive blending brightens where particles overlap.
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
				try {
					//Render existing particles
					foreach (Particle particle in items) {
						particle.Draw(spriteBatch, 1.0f);
					}
				} finally {
					spriteBatch.End ();
				}
				fireworks.Draw(spriteBatch);
			}
		}
		/// <summary>
		/// Start generating particles from one point to another with Speed in time.
		/// </summary>
		/// <param name="start">Start.</param>
		/// <param name="dest">End.</param>
		public void Start(Vector2 start, Vector2 dest){
			this.start = start;
			this.dest = dest;
			Emitter = start;
			distance = dest - start;
			ParticlePerSecond = 20;
			Enabled = true;
		}
		/// <summary>
		/// Emitt the specified count of particles.
		/// </summary>
		/// <param name="count">Count.</param>
		protected void Emitt(int count) {
			// Makes count / 2 particles, so a count of 1 makes none.
			for (int i = 0; i < count / 2; i++) {
				Particle particle = new Particle();
				particle.Texture = textureParticle2;
				particle.Position = new Vector2(
					emitter.X + CasinoRNG.GetNumberRange(-3, 4) * ((float)System.Math.PI / 2.0f),
					emitter.Y + CasinoRNG.GetNumberRange(-3, 4) * ((float)System.Math.PI / 2.0f)) - new Vector2(16, 0);
				particle.Speed = new Vector2(CasinoRNG.GetNumberRange(-30, 40) / 100.0f, 1);
				particle.Gravity = -0.3f;
				particle.BirthColor = Color.White;
				particle.DeathColor = color * 0.5f;
				// Birth scale is about 0.2 to 0.3 and death scale about 0.3 to 0.4, so particles
				// grow over their one-second life.
				particle.BirthScale = CasinoRNG.GetNumberRange(20, 30) / 100.0f;
				particle.DeathScale = CasinoRNG.GetNumberRange(30, 40) / 100.0f;
				particle.LifeTime = System.TimeSpan.FromSeconds(1);
				particle.StartAt(System.TimeSpan.Zero);
				items.Add(particle);
			}
		}
	}
}
