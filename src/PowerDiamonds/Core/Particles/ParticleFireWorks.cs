/*
 * Draws additive fireworks bursts. CreateParticles adds 770 particles at one emitter point in five
 * groups that differ in texture, speed, gravity, colour, scale, life time and start time. Start
 * fires three bursts at fixed points and StartWin none; after either, Update removes dead
 * particles and, each time the timer runs out, adds a burst at a random point in one of five
 * colours and rearms the timer for 200 to 1500 ms. LoadContent must run before any burst is
 * created, because particles copy the texture references when created.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.RNG;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Animation;

namespace PowerDiamonds.Core.Particles
{
	public class ParticleFireWorks : Widget
	{
		#region Members
		bool enabled;
		Texture2D textureParticle;
		Texture2D textureParticle2;
		Texture2D textureParticle3;

		List<Particle> items = new List<Particle> ();
		SimpleTimer timer = new SimpleTimer ();
		/// <summary>
		/// Widens the vertical range of timed bursts from 0–200 to 0–600.
		/// </summary>
		public bool FullScreen;

		public string ParticleTextureName = "Core/Textures/particlestar";
		public string ParticleTextureName2 = "Core/Textures/particleshpere";
		public string ParticleTextureName3 = "Core/Textures/particle_shape_burst";
		#endregion

		public ParticleFireWorks (IWidgetManager manager, IWidget parent):base(manager,parent)
		{

		}

		public void Start()
		{
			// Three opening bursts near the top centre, with the next random burst 40 ms later.
			FullScreen = false;

			CreateParticles (new Vector2 (640, 40), Color.Blue);
			CreateParticles (new Vector2 (500, 50), Color.Violet);
			CreateParticles (new Vector2 (720, 30), Color.White);

			timer.Start (TimeSpan.FromMilliseconds (40));

			enabled = true;
		}

		/// <summary>
		/// Adds no opening burst, but the first random burst follows after 10 ms.
		/// </summary>
		public void StartWin()
		{
			timer.Start (TimeSpan.FromMilliseconds (10));
			FullScreen = true;
			enabled = true;
		}

		public void Stop()
		{
			enabled = false;

			items.Clear ();
		}

		#region MScalableWidget implemnentaion
		/// <summary>
		/// Gives a direction of 0 to 360 degrees with length 10 to 30, e.g. angle 0 and length 20
		/// give (20, 0); callers scale it by 0.1 or 0.2.
		/// </summary>
		protected Vector2 RandomVector(out int angle)
		{
			angle = CasinoRNG.GetNumberRange (0, 360);
			int length = CasinoRNG.GetNumberRange (10, 30);
			return new Vector2 ((float)Math.Cos (MathHelper.ToRadians (angle)) * length, (float)Math.Sin (MathHelper.ToRadians (angle)) * length);
		}

		protected void CreateParticles(Vector2 emitter, Color color)
		{
			for (var i = 0; i < 200; i++) {
				Particle p = new Particle ();
				// Group 1: 200 half-transparent sphere particles with no gravity that fade from
				// the burst colour towards white.
				p.Texture = textureParticle2;
				p.Position = emitter;

				int angle;
				p.Speed = RandomVector (out angle) * .1f;

				p.Gravity = 0;
				p.BirthColor = color * (0.5f);
				p.DeathColor = Color.White * (0.5f);
				p.BirthScale = CasinoRNG.GetNumberRange (20, 40) / 100f;
				p.DeathScale = CasinoRNG.GetNumberRange (80, 150)/ 100f; 
				// Start and death rotation are equal, so each particle keeps the angle it travels
				// along.
				p.StartRotation = MathHelper.ToRadians (angle);
				p.DeathRotation = MathHelper.ToRadians (angle);
				p.LifeTime = TimeSpan.FromSeconds (.4f);
				p.StartAt (TimeSpan.FromMilliseconds(50));
				items.Add (p);


			}
			// Group 2: 200 star particles with gravity -0.5, started later (250 ms) than group 1.
			for (var i = 0; i < 200; i++) {
				Particle p = new Particle ();
				p.Texture = textureParticle;
				p.Position = emitter;

				int angle;
				p.Speed = RandomVector (out angle) * .2f;

				p.Gravity = -.5f;
				p.BirthColor = color;
				p.DeathColor = color;
				p.BirthScale = CasinoRNG.GetNumberRange (20, 40) / 100f;
				p.DeathScale = CasinoRNG.GetNumberRange (80, 150)/ 100f; 
				p.StartRotation = MathHelper.ToRadians (angle);
				p.DeathRotation = MathHelper.ToRadians (angle);
				p.LifeTime = TimeSpan.FromSeconds (.4f);
				p.StartAt (TimeSpan.FromMilliseconds (250));
				items.Add (p);
				
				
			}
			// Group 3: 200 burst-shape particles with gravity 2 whose scale shrinks from 0.15–0.20
			// to 0.05–0.12.
			for (var i = 0; i < 200; i++) {
				Particle p = new Particle ();
				p.Texture = textureParticle3;
				p.Position = emitter;

				int angle;
				p.Speed = RandomVector (out angle) * .2f;

				p.Gravity = 2f;
				p.BirthColor = color;
				p.DeathColor = color;
				p.BirthScale = CasinoRNG.GetNumberRange (15, 20) / 100f;
				p.DeathScale = CasinoRNG.GetNumberRange (5, 12)/ 100f; 
				p.StartRotation = MathHelper.ToRadians (angle);
				p.DeathRotation = MathHelper.ToRadians (angle);
				p.LifeTime = TimeSpan.FromSeconds (.4f);
				p.StartAt (TimeSpan.FromMilliseconds (250));
				items.Add (p);
				
				
			}
			// Group 4: 70 larger stars that live 0.7 s, longer than the 0.4 s of the first three
			// groups.
			for (var i = 0; i < 70; i++) {
				Particle p = new Particle ();
				p.Texture = textureParticle;
				p.Position = emitter;

				int angle;
				p.Speed = RandomVector (out angle) * .2f;

				p.Gravity = 0;
				p.BirthColor = color;
				p.DeathColor = Color.White;
				p.BirthScale = CasinoRNG.GetNumberRange (40, 60) / 100f;
				p.DeathScale = CasinoRNG.GetNumberRange (80, 150)/ 100f; 
				p.StartRotation = MathHelper.ToRadians (angle);
				p.DeathRotation = MathHelper.ToRadians (angle);
				p.LifeTime = TimeSpan.FromSeconds (.7f);
				p.StartAt (TimeSpan.FromMilliseconds (150));
				items.Add (p);
				
				
			}
			// Group 5: 100 stars whose birth scale (0.4 to 2.8) can be larger than their death
			// scale.
			for (var i = 0; i < 100; i++) {
				Particle p = new Particle ();
				p.Texture = textureParticle;
				p.Position = emitter;

				int angle;
				p.Speed = RandomVector (out angle) * .1f;

				p.Gravity = 0;
				p.BirthColor = color;
				p.DeathColor = Color.White;
				p.BirthScale = CasinoRNG.GetNumberRange (40, 280) / 100f;
				p.DeathScale = CasinoRNG.GetNumberRange (80, 100)/ 100f; 
				p.StartRotation = MathHelper.ToRadians (angle);
				p.DeathRotation = MathHelper.ToRadians (angle);
				p.LifeTime = TimeSpan.FromSeconds (.5f);
				p.StartAt (TimeSpan.FromMilliseconds (50));
				items.Add (p);
	
				
			}
		}

		#endregion
		#region Widget Kullanımı
		public override void LoadContent (ContentManager content)
		{
			textureParticle = content.Load<Texture2D> (ParticleTextureName);
			textureParticle2 = content.Load<Texture2D> (ParticleTextureName2);
			textureParticle3 = content.Load<Texture2D> (ParticleTextureName3);
			base.LoadContent (content);
		}
		public override void UnLoadContent ()
		{
			textureParticle = null;
			textureParticle2 = null;
			textureParticle3 = null;
			base.UnLoadContent ();
		}

		public override void Update (GameTime gameTime)
		{
			if (enabled) {
				// Dead particles are gathered first and removed afterwards, so the list does not
				// change while it is being walked.
				var remove = new List<Particle> ();
				for (var i = 0; i < items.Count; i++) {
					items [i].Update (gameTime);
					if (!items [i].Enabled && !items [i].Loop)
						remove.Add (items [i]);
				}
				for (var i = 0; i < remove.Count; i++)
					items.Remove (remove [i]);

				timer.Update (gameTime);

				// The timer running out is the only trigger for a new burst after the opening
				// ones.
				if (!timer.Enabled) {
					Color[] colors = new Color[]{ Color.Orange, Color.Green, Color.Blue, Color.Violet, Color.DarkOrchid };
					int i = CasinoRNG.GetNumberRange (0, 5);
					if (FullScreen)
					{
						CreateParticles (new Vector2 (CasinoRNG.GetNumberRange (50, 1200), CasinoRNG.GetNumberRange (0, 600)), colors [i]);
					}
					else
					{
						CreateParticles (new Vector2 (CasinoRNG.GetNumberRange (50, 1200), CasinoRNG.GetNumberRange (0, 200)), colors [i]);
					}
					timer.Start (TimeSpan.FromMilliseconds (CasinoRNG.GetNumberRange (200, 1500)));
				}
			}
			base.Update (gameTime);
		}

		public override void Draw (SpriteBatch batch)
		{
			if (enabled)
			{
				// Additive blending lets overlapping particles brighten each other;
				// transitionPosition shifts them with the widget's transition.
				batch.Begin (SpriteSortMode.Deferred, BlendState.Additive);
				try {
					for (var i = 0; i < items.Count; i++)
						items [i].Draw (batch, transitionPosition);
				} finally {
					batch.End ();
				}

			}

		}

		/// <summary>
		/// Lets the caller supply a depth-stencil state, for example to clip the fireworks to a
		/// masked area, and uses Immediate sorting.
		/// </summary>
		public void DrawEx (SpriteBatch batch,DepthStencilState state)
		{

			if (enabled)
			{
				
                batch.Begin(
					SpriteSortMode.Immediate,
					BlendState.Additive, null,
					state, null);

				try {
					for (var i = 0; i < items.Count; i++)
						items [i].Draw (batch, transitionPosition);
				} finally {
					batch.End ();
				}

			}
		}

		/// <summary>
		/// Clears all particles once the widget has finished its out transition.
		/// </summary>
		protected override void DoAfterOutTransition ()
		{
			Stop ();
			base.DoAfterOutTransition ();
		}
		#endregion
	}
}
