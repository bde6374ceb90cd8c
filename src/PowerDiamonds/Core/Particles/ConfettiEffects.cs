/*
 * Spawns and runs a batch of falling confetti pieces as a widget. Start builds one
 * ParticleConfetti with the texture loaded in LoadContent, and the StartRandom overloads call
 * Start 90 times with random positions above the screen. Update advances every live piece and
 * drops the finished ones. Start raises the enabled flag and Update clears it once the list is
 * empty; Update and Draw skip their work while it is false.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.RNG;
using RENNONEX.Core.Widgets;

namespace PowerDiamonds.Core.Particles
{
	public class ConfettiEffects : Widget
	{
		public ConfettiEffects(RENNONEX.Core.Interfaces.IWidgetManager manager, RENNONEX.Core.Interfaces.IWidget parent) : base(manager, parent)
		{
		}

		private bool enabled;
		private Texture2D textureParticle;
		private List<ParticleConfetti> items = new List<ParticleConfetti>();
		public string TextureParticleName = "Core/Textures/particleConfetti";

		/// <summary>
		/// The texture is copied at call time, so LoadContent must run first or the piece keeps a
		/// null texture; Delay counts Update calls, not time.
		/// </summary>
		public void Start(Vector2 position, int delay, float scale, Color color)
		{
			ParticleConfetti confetti = new ParticleConfetti();
			confetti.Color = color;
			confetti.Scale = scale;
			confetti.Position = position;
			confetti.Texture = textureParticle;
			confetti.LifeTime = TimeSpan.FromSeconds(7);
			confetti.Delay = delay;
			confetti.Start();
			
			items.Add(confetti);

			enabled = true;
		}
		
		public void StartRandom()
		{
			Color[] colors = new [] {
				Color.Blue,
				Color.Yellow,
				Color.Red,
				Color.Fuchsia,
				Color.White,
				Color.Lime,
			};
			
			for (int i = 0; i < 90; i++)
			{
				// A negative Y puts each piece roughly 30 to 400 pixels above the top edge so it
				// falls into view, and X spreads them over roughly 0 to 800.
				Vector2 position = new Vector2(0, -((float)CasinoRNG.GetNumberRange(30, 400)));
				
				position.X = CasinoRNG.GetNumberRange(0, 800);

				Start(position, CasinoRNG.GetNumberRange(0, 100), 1, colors[CasinoRNG.GetNumberRange(0, 6)]);
			}
		}
		
		public void StartRandom(Color color)
		{
			for (int i = 0; i < 90; i++)
			{
				Vector2 position = new Vector2(0, -((float)CasinoRNG.GetNumberRange(30, 400)));
				
				position.X = CasinoRNG.GetNumberRange(0, 800);

				Start(position, CasinoRNG.GetNumberRange(0, 100), 1, color);
			}
		}

		public override void LoadContent(ContentManager content)
		{
			textureParticle = content.Load<Texture2D>(TextureParticleName);
		}
		
		public override void Update(GameTime gameTime)
		{
			if (enabled)
			{
				var finished = new List<ParticleConfetti>();
				
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i].Enabled)
					{
						items[i].Update(gameTime);
						
						if (!items[i].Enabled)
							finished.Add(items[i]);
					}
				}
				
				// Finished pieces are removed after the loop so indexes stay valid while
				// iterating.
				for (int i = 0; i < finished.Count; i++)
					items.Remove(finished[i]);
				
				enabled = items.Count > 0;
			}
			
			base.Update(gameTime);
		}
		
		public override void Draw(SpriteBatch spriteBatch)
		{
			Draw(spriteBatch, 0);
		}
		
		public void Stop()
		{
			enabled = false;
			
			items.Clear();

			Visible = false;
		}
		
		protected void Draw(SpriteBatch batch, int layer)
		{
			if (!enabled) return;
			
			// This method opens its own batch, so the caller must not have one begun; the finally
			// block ends it even if a piece throws.
			batch.Begin();
			
			try
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i].Enabled)
						items[i].Draw(batch);
				}
			}
			finally
			{
				batch.End();
			}
		}
	}
}
