/*
 * Runs bursts of star particles and expanding glows as one widget. Each Start overload creates a
 * ParticleStarSystem, a ParticleGlowEffect or both, using textures from LoadContent, and adds them
 * to the items and glows lists. Update advances both lists and removes finished entries. Draw
 * renders only entries on the requested layer, in two batches: normal blend first, then additive.
 * The enabled flag gates both Update and Draw and stays set while either list holds anything.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using System;
using System.Collections.Generic;
using RENNONEX.Core.SpriteBatchExt;

namespace PowerDiamonds.Core.Particles
{
	public class ParticleEffects : Widget
	{
		private bool enabled;
		private Texture2D textureParticle;
		private Texture2D textureParticleGlow;
		
		private List<ParticleStarSystem> items = new List<ParticleStarSystem>();
		private List<ParticleGlowEffect> glows = new List<ParticleGlowEffect>();
		
		public string ParticleTextureName = "Textures/particle";
		
		public ParticleEffects(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
		}
		
		/// <summary>
		/// Creates both a star burst and a glow in the same color and scale; LoadContent must
		/// already have run, because the textures are passed at this point.
		/// </summary>
		public void Start(Vector2 position, int count, int delay, float scale, Color color)
		{
			ParticleStarSystem star = new ParticleStarSystem();
			star.ParticleColor = color;
			star.Scale = scale;

			ParticleGlowEffect effect = new ParticleGlowEffect();
			effect.Color = color;
			effect.Scale = scale;
			
			star.Start(new Vector2(position.X, position.Y), textureParticle,
				count, delay);
			
			items.Add(star);
			
			effect.Start(position, textureParticleGlow, delay);
			glows.Add(effect);
			
			enabled = true;
		}
		
		/// <summary>
		/// Works like the overload above but passes a custom lifetime and initial speed to every
		/// star.
		/// </summary>
		public void Start(Vector2 position, int count, int delay, float scale, Color color, TimeSpan lifeTime, float speed)
		{
			ParticleStarSystem star = new ParticleStarSystem();
			star.ParticleColor = color;
			star.Scale = scale;

			ParticleGlowEffect effect = new ParticleGlowEffect();
			effect.Color = color;
			effect.Scale = scale;
			
			star.Start(new Vector2(position.X, position.Y), textureParticle,
				count, delay, lifeTime, speed);
			
			items.Add(star);
			
			effect.Start(position, textureParticleGlow, delay);
			glows.Add(effect);
			
			enabled = true;
		}

		/// <summary>
		/// The flags choose which parts to create, and both parts keep their default white color.
		/// </summary>
		public void Start(Vector2 position, int count, int delay, 
			bool useParticle, bool useGlow, float scale)
		{
			if (useParticle)
			{
				ParticleStarSystem star = new ParticleStarSystem();
				star.Scale = scale;
				star.Start(position, textureParticle, count, delay);
				items.Add(star);
			}
			
			if (useGlow)
			{
				ParticleGlowEffect effect = new ParticleGlowEffect();
				effect.Scale = scale;
				effect.Start(position, textureParticleGlow, delay);
				glows.Add(effect);
			}
			
			// This assigns rather than combining with the old value, so a call with both flags
			// false also stops updating and drawing of effects already running until the next
			// Start.
			enabled = useParticle | useGlow;
		}
		
		public void Start(Vector2 position, int count, int delay,
			bool useParticle, Color particleColor, bool particleBlendAdditive,
			bool useGlow, Color glowColor, bool glowBlendAddtive, int layer, float scale)
		{
			if (useParticle)
			{
				ParticleStarSystem star = new ParticleStarSystem();
				// Color, blend and layer must be set before star.Start, because AddParticle copies
				// them into each particle when it creates it.
				star.Scale = scale;
				star.ParticleColor = particleColor;
				star.ParticleBlendAdditive = particleBlendAdditive;
				star.ParticleLayer = layer;
				star.Start(position, textureParticle, count, delay);
				items.Add(star);
			}
			
			if (useGlow)
			{
				ParticleGlowEffect effect = new ParticleGlowEffect();
				effect.Scale = scale;
				effect.Color = glowColor;
				effect.BlendAdditive = glowBlendAddtive;
				effect.Layer = layer;
				// Shifts the glow 40 pixels up and 40 pixels left of the given position.
				effect.Start(new Vector2(position.X-40, position.Y-40), textureParticleGlow, delay);
				glows.Add(effect);
			}
			
			enabled = useParticle | useGlow;
		}
		
		public override void LoadContent(ContentManager content)
		{
			textureParticle = content.Load<Texture2D>("Core/Textures/particle");
			textureParticleGlow = content.Load<Texture2D>("Core/Textures/particleglow");
		}
		
		public override void Update(GameTime gameTime)
		{
			if (enabled)
			{
				// Update
				List<ParticleStarSystem> finishedItems = new List<ParticleStarSystem>();
				
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i].Enabled)
					{
						items[i].Update(gameTime);
						
						if (!items[i].Enabled)
							finishedItems.Add(items[i]);
					}
				}
				
				// Finished entries are removed after each loop so indexes stay valid while
				// iterating.
				for (int i = 0; i < finishedItems.Count; i++)
					items.Remove(finishedItems[i]);

				List<ParticleGlowEffect> finishedGlows = new List<ParticleGlowEffect>();
				
				for (int i = 0; i < glows.Count; i++)
				{
					if (glows[i].Enabled)
					{
						glows[i].Update(gameTime);
						
						if (!glows[i].Enabled)
							finishedGlows.Add(glows[i]);
					}
				}
				
				for (int i = 0; i < finishedGlows.Count; i++)
					glows.Remove(finishedGlows[i]);
				
				enabled = items.Count > 0 | glows.Count > 0;
			}
			
			base.Update(gameTime);
		}
		
		public override void Draw(SpriteBatch spriteBatch)
		{
			// Only layer 0 is drawn through this override.
			Draw(spriteBatch, 0);
		}
		
		public void Stop()
		{
			enabled = false;
			
			items.Clear();
			glows.Clear();			
			Visible = false;
		}

		protected void Draw(SpriteBatch batch, int layer)
		{
			if (!enabled) return;
			
			// The first pass uses the default Begin, which is alpha blending, for entries not
			// marked additive; glows go first so stars draw on top of them.
			batch.Begin();
			
			try
			{
				for (int i = 0; i < glows.Count; i++)
				{
					if (glows[i].Enabled &&
						(!glows[i].BlendAdditive))
						if (glows[i].Layer == layer)
							glows[i].Draw(batch);
				}

				for (int i = 0; i < items.Count; i++)
				{
					if (items[i].Enabled &&
						(!items[i].ParticleBlendAdditive))
						if (items[i].ParticleLayer == layer)
							items[i].Draw(batch);
				}
			}
			finally
			{
				batch.End();
			}
						
			// The second pass draws additive entries; a glow's own Draw returns once its animation
			// has ended.
			batch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

			try
			{
				for (int i = 0; i < glows.Count; i++)
				{
					if (glows[i].BlendAdditive)
						if (glows[i].Layer == layer)
							glows[i].Draw(batch);
				}
				
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i].Enabled &&
						items[i].ParticleBlendAdditive)
						if (items[i].ParticleLayer == layer)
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
