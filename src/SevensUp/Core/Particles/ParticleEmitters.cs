namespace SevensUp.Core.Particles{
	using System.Collections.Generic;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Content;
    using RENNONEX.Core;
	using RENNONEX.Core.Widgets;
	using RENNONEX.Core.Interfaces;

	/// <summary>
	/// DON'T USE THIS CLASS
	/// </summary>
	public class ParticleEmitters : Widget {
		/// <summary>
		/// Emitters of particles
		/// </summary>
		private List<ParticleEmitter> items = new List<ParticleEmitter>();

		/// <summary>
		/// Enabled property
		/// </summary>
		private bool enabled;
		/// <summary>
		/// Gets or sets the enabled.
		/// </summary>
		/// <value>The enabled.</value>
		public bool Enabled{ 
			get{ return enabled; }
			set{ 
				if (enabled != value) {
					enabled = value;
					// Children change only when the state flips. Each child already enabled itself
					// in Start, so switching this on just lets Update and Draw reach them.
					foreach(var emitter in items) {
						emitter.Enabled = enabled;
					}
					Visible = enabled;
				}
			}
		}

		/// <summary>
		/// The emitt count.
		/// </summary>
		public int EmittCount = 3;

		private Color color = Color.Orange;
		/// <summary>
		/// Start emitt count
		/// </summary>
		private int emittCounter;

		/// <summary>
		/// Initializes a new instance of the <see cref="SevensUp.Core.Particles.ParticleEmitters"/> class.
		/// Pass Color of firecracker
		/// </summary>
		/// <param name="manager">Manager.</param>
		/// <param name="parent">Parent.</param>
		public ParticleEmitters (IWidgetManager manager, IWidget parent, Color color) 
			: base(manager, parent){
			this.color = color;
		}
		/// <summary>
		/// Loads the content.
		/// </summary>
		/// <param name="content">Content.</param>
		public override void LoadContent (ContentManager content)	{
			// Emitters are built here, so before LoadContent the list is empty and Update counts
			// every one of none as ended.
			InitEmitter();
			foreach(var emitter in items) {
				emitter.LoadContent(content);
			}
		}
		/// <summary>
		/// Unloads the content.
		/// </summary>
		public override void UnLoadContent() {
			foreach (var emitter in items) {
				emitter.UnLoadContent();
			}
		}
		/// <summary>
		/// Draw the specified spriteBatch.
		/// </summary>
		/// <param name="spriteBatch">Sprite batch.</param>
		public override void Draw (SpriteBatch spriteBatch)
		{
			if (enabled) {
				foreach (var emitter in items) {
					emitter.Draw(spriteBatch);
				}
			}
		}
		/// <summary>
		/// Update the specified gameTime.
		/// </summary>
		/// <param name="gameTime">Game time.</param>
		public override void Update (GameTime gameTime) {
			if (enabled) {
				int disabled = 0;
				foreach (var emitter in items) {
					emitter.Update(gameTime);
					if (!emitter.Enabled) {
						disabled++;
					}
				}
				// When every emitter has ended, toggling Enabled off and on restarts them all.
				// Both steps are needed because the setter ignores an unchanged value. With
				// EmittCount 3 this gives the first run plus three restarts; then everything turns
				// off and the counter resets for the next time.
				if (disabled == items.Count && EmittCount > emittCounter) {
					Enabled = false;
					Enabled = true;
					emittCounter++;
				}
				else if (disabled == items.Count && emittCounter >= EmittCount) {
					Enabled = false;
					emittCounter = 0;
				}
			}
			base.Update(gameTime);
		}
		/// <summary>
		/// Inits the emitter.
		/// </summary>
		protected virtual void InitEmitter(){
			// Six fixed paths in screen coordinates, each rising from Y 760 to Y 52, as
			// ParticleEmitter's arrival test requires.
			ParticleEmitter emitter = new ParticleEmitter(manager, this, color);
			emitter.Start(new Vector2(840, 760), new Vector2(818, 52));
			items.Add(emitter);

			emitter = new ParticleEmitter(manager, this, color);
			emitter.Start(new Vector2(1020, 760), new Vector2(1060, 52));
			items.Add(emitter);

			emitter = new ParticleEmitter(manager, this, color);
			emitter.Start(new Vector2(1168, 760), new Vector2(1120, 52));
			items.Add(emitter);

			emitter = new ParticleEmitter(manager, this, color);
			emitter.Start(new Vector2(1340, 760), new Vector2(1358, 52));
			items.Add(emitter);

			emitter = new ParticleEmitter(manager, this, color);
			emitter.Start(new Vector2(1494, 760), new Vector2(1432, 52));
			items.Add(emitter);

			emitter = new ParticleEmitter(manager, this, color);
			emitter.Start(new Vector2(1644, 760), new Vector2(1710, 52));
			items.Add(emitter);
		}
	}
}
