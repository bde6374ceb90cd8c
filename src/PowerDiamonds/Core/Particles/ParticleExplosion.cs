/*
 * Runs a one-shot burst of star particles, with optional flashes at fixed screen points. Start
 * builds eighty particles that fly outward from a small cluster and enables the widget;
 * StartFlares adds eight stationary flashes to the same list. Update advances each particle and
 * drops those that have faded out, never spawning new ones, while Draw or DrawEx render the rest
 * in additive batches. Each particle captures the texture reference when it is created, so
 * LoadContent must run before Start or StartFlares.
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
	public class ParticleExplosion : Widget
	{
		#region Fields

		private bool enabled = false;
		private Texture2D textureParticle = null;
		private List<Particle> items = new List<Particle>();
		/// <summary>
		/// Texture path read by LoadContent; changing it afterwards has no effect until content is
		/// loaded again.
		/// </summary>
		public string ParticleTextureName = "Core/Textures/particlestar";

		#endregion

		public ParticleExplosion(IWidgetManager manager, IWidget parent) 
			: base(manager, parent)
		{
		}

		public void Start()
		{
			// Calling Start again appends another eighty particles to any still alive, since the
			// list is not cleared first.
			CreateParticles();
			enabled = items.Count > 0;
		}

		public void Stop()
		{
			enabled = false;
			items.Clear();
		}

		/// <summary>
		/// Returns a velocity of random length 10 to 30 in a random whole-degree direction, and
		/// passes the angle out so the caller can rotate the sprite to match. For angle 0 and
		/// length 20 the result is (20, 0). For angle 90 it is about (0, 20), moving down the
		/// screen 20 pixels per update.
		/// </summary>
		protected Vector2 RandomVector(out int angle)
		{
			angle = CasinoRNG.GetNumberRange(0, 360);
			var length = CasinoRNG.GetNumberRange(10, 30);
			return new Vector2((float)Math.Cos(MathHelper.ToRadians(angle)) * length, (float)Math.Sin(MathHelper.ToRadians(angle)) * length);
		}

		/// <summary>
		/// Each particle starts in a small box and moves along its own straight ray, since Gravity
		/// is zero and Speed is added unchanged each frame.
		/// </summary>
		protected void CreateParticles()
		{
			for (int i = 0; i < 80; i++)
			{
				var particle = new Particle();
				particle.Texture = textureParticle;
				particle.Position = new Vector2(
					CasinoRNG.GetNumberRange(600, 640),
					CasinoRNG.GetNumberRange(200, 220)
					);
				int angle = 0;
				particle.Speed = RandomVector(out angle);
				particle.Gravity = 0;
				particle.BirthColor = Color.White;
				particle.DeathColor = Color.White;
				// Birth scale (0.2 to 4.0) and death scale (0.4 to 6.0) are picked independently,
				// so a particle may grow or shrink. For example, 15 and 30 give 1.5 easing to 3.0
				// over the two-second life.
				particle.BirthScale = (float)CasinoRNG.GetNumberRange(2, 40) / 10;
				particle.DeathScale = (float)CasinoRNG.GetNumberRange(4, 60) / 10;
				// Start and death rotations are equal, so the sprite keeps the heading of its
				// velocity without spinning.
				particle.StartRotation = MathHelper.ToRadians(angle);
				particle.DeathRotation = MathHelper.ToRadians(angle);
				particle.LifeTime = TimeSpan.FromSeconds(2);
				particle.StartAt(TimeSpan.Zero);
				items.Add(particle);
			}
		}

		/// <summary>
		/// Adds eight motionless flashes at fixed coordinates. Each turns from 20 to 40 degrees
		/// over its 400 ms life before Particle's 400 ms fade out; four begin at once and four wait
		/// 200 ms. This method does not set enabled, so the flashes update and draw only while a
		/// Start call has left the widget enabled.
		/// </summary>
		public void StartFlares()
		{
			var particle = new Particle();
			particle.Texture = textureParticle;
			particle.Position = new Vector2(228f, 380f);
			particle.Speed = Vector2.Zero;
			particle.Gravity = 0;
			particle.BirthColor = Color.White;
			particle.DeathColor = Color.White;
			particle.BirthScale = 2.4f;
			particle.DeathScale = 2.4f;
			particle.StartRotation = MathHelper.ToRadians(20);
			particle.DeathRotation = MathHelper.ToRadians(40);
			particle.LifeTime = TimeSpan.FromMilliseconds(400);
			particle.StartAt(TimeSpan.Zero);
			items.Add(particle);

			particle = new Particle();
			particle.Texture = textureParticle;
			particle.Position = new Vector2(1061f, 425f);
			particle.Speed = Vector2.Zero;
			particle.Gravity = 0;
			particle.BirthColor = Color.White;
			particle.DeathColor = Color.White;
			particle.BirthScale = 2.4f;
			particle.DeathScale = 2.4f;
			particle.StartRotation = MathHelper.ToRadians(20);
			particle.DeathRotation = MathHelper.ToRadians(40);
			particle.LifeTime = TimeSpan.FromMilliseconds(400);
			particle.StartAt(TimeSpan.Zero);
			items.Add(particle);

			particle = new Particle();
			particle.Texture = textureParticle;
			particle.Position = new Vector2(420f, 352f);
			particle.Speed = Vector2.Zero;
			particle.Gravity = 0;
			particle.BirthColor = Color.White;
			particle.DeathColor = Color.White;
			particle.BirthScale = 2.4f;
			particle.DeathScale = 2.4f;
			particle.StartRotation = MathHelper.ToRadians(20);
			particle.DeathRotation = MathHelper.ToRadians(40);
			particle.LifeTime = TimeSpan.FromMilliseconds(400);
			particle.StartAt(TimeSpan.FromMilliseconds(200));
			items.Add(particle);

			particle = new Particle();
			particle.Texture = textureParticle;
			particle.Position = new Vector2(703f, 428f);
			particle.Speed = Vector2.Zero;
			particle.Gravity = 0;
			particle.BirthColor = Color.White;
			particle.DeathColor = Color.White;
			particle.BirthScale = 2.4f;
			particle.DeathScale = 2.4f;
			particle.StartRotation = MathHelper.ToRadians(20);
			particle.DeathRotation = MathHelper.ToRadians(40);
			particle.LifeTime = TimeSpan.FromMilliseconds(400);
			particle.StartAt(TimeSpan.FromMilliseconds(200));
			items.Add(particle);

			particle = new Particle();
			particle.Texture = textureParticle;
			particle.Position = new Vector2(320f, 194f);
			particle.Speed = Vector2.Zero;
			particle.Gravity = 0;
			particle.BirthColor = Color.White;
			particle.DeathColor = Color.White;
			particle.BirthScale = 2.4f;
			particle.DeathScale = 2.4f;
			particle.StartRotation = MathHelper.ToRadians(20);
			particle.DeathRotation = MathHelper.ToRadians(40);
			particle.LifeTime = TimeSpan.FromMilliseconds(400);
			particle.StartAt(TimeSpan.Zero);
			items.Add(particle);

			particle = new Particle();
			particle.Texture = textureParticle;
			particle.Position = new Vector2(675f, 230f);
			particle.Speed = Vector2.Zero;
			particle.Gravity = 0;
			particle.BirthColor = Color.White;
			particle.DeathColor = Color.White;
			particle.BirthScale = 2.4f;
			particle.DeathScale = 2.4f;
			particle.StartRotation = MathHelper.ToRadians(20);
			particle.DeathRotation = MathHelper.ToRadians(40);
			particle.LifeTime = TimeSpan.FromMilliseconds(400);
			particle.StartAt(TimeSpan.Zero);
			items.Add(particle);

			particle = new Particle();
			particle.Texture = textureParticle;
			particle.Position = new Vector2(488f, 171f);
			particle.Speed = Vector2.Zero;
			particle.Gravity = 0;
			particle.BirthColor = Color.White;
			particle.DeathColor = Color.White;
			particle.BirthScale = 2.4f;
			particle.DeathScale = 2.4f;
			particle.StartRotation = MathHelper.ToRadians(20);
			particle.DeathRotation = MathHelper.ToRadians(40);
			particle.LifeTime = TimeSpan.FromMilliseconds(400);
			particle.StartAt(TimeSpan.FromMilliseconds(200));
			items.Add(particle);

			particle = new Particle();
			particle.Texture = textureParticle;
			particle.Position = new Vector2(954f, 155f);
			particle.Speed = Vector2.Zero;
			particle.Gravity = 0;
			particle.BirthColor = Color.White;
			particle.DeathColor = Color.White;
			particle.BirthScale = 2.4f;
			particle.DeathScale = 2.4f;
			particle.StartRotation = MathHelper.ToRadians(20);
			particle.DeathRotation = MathHelper.ToRadians(40);
			particle.LifeTime = TimeSpan.FromMilliseconds(400);
			particle.StartAt(TimeSpan.FromMilliseconds(200));
			items.Add(particle);
		}

		public override void LoadContent(ContentManager content)
		{
			textureParticle = content.Load<Texture2D>(this.ParticleTextureName);
			base.LoadContent(content);
		}

		public override void UnLoadContent()
		{
			textureParticle = null;
			base.UnLoadContent();
		}

		public override void Update(GameTime gameTime)
		{
			// Only removes finished particles and never clears enabled, so an emptied widget still
			// shows flashes added later by StartFlares.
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
			}
			base.Update(gameTime);
		}

		public override void Draw(SpriteBatch batch)
		{
			if (enabled)
			{
				// Begins its own deferred additive batch; the finally block ends it even if a
				// particle draw throws.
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
				// Immediate sort applies the caller's depth-stencil state to each sprite as it is
				// drawn.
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

		/// <summary>
		/// Stop clears the list once the out transition completes, so a later Start begins from an
		/// empty effect.
		/// </summary>
		protected override void DoAfterOutTransition()
		{
			Stop();
			base.DoAfterOutTransition();
		}
	}
}
