/*
 * Builds a radial burst of sprites. ParticleStarSystem.Start spreads count ParticleStar objects
 * evenly around a center through AddParticle. Each star moves outward along the X axis from its
 * center, is rotated to its own angle, and fades out after its lifetime. The system waits its
 * delay in updates, drops stars as they finish, and turns itself off when none remain.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.RNG;
using System;
using System.Collections.Generic;
using RENNONEX.Core.SpriteBatchExt;

namespace PowerDiamonds.Core.Particles
{
	public class ParticleStar
	{
		private float fade = 1;
		private Vector2 position = Vector2.Zero;
		private Vector2 drawPosition = Vector2.Zero;
		private TimeSpan delta = TimeSpan.Zero;
		private int state = -1;
		private float rot = 0f;
		
		TimeBasedAnimation animation = new TimeBasedAnimation();
		
		public bool Enabled
		{
			get { return enabled; }
		}
		private bool enabled;
		
		public Texture2D Texture;
		public Vector2 Center = Vector2.Zero;
		public float Angle;
		public float Speed = 2.3f;
		public Color Color = Color.White;
		public TimeSpan LifeTime;
		public float Scale = 1;
		public bool BlendAdditive;
		public int Layer;
		
		public void Start()
		{
			position = Center;
			state = 0;
			enabled = true;
			delta = TimeSpan.Zero;
			
			rot = 0;
		}
		
		public void Draw(SpriteBatch batch)
		{
			batch.Draw(Texture,
				drawPosition,
				null,
				Color * fade,
				0f,
				Vector2.Zero,
				Scale,
				SpriteEffects.None,
				0f);
		}
		
		public void Update(GameTime gameTime)
		{
			if (!enabled) return;
			
			position.X += Speed;
			
			// Rotating the outward position around Center by Angle degrees turns the one-axis
			// motion into a ray; for example, Angle 90 maps Center plus (10,0) to Center plus
			// (0,10).
			drawPosition = RotateVector2(position, MathHelper.ToRadians(Angle), Center);
			drawPosition = RotateVector2(drawPosition, rot, Center);
			
			// A speed above 2.3 slows by 0.1 per update and any speed below 2.3 is raised to it,
			// so a start speed of 4 eases down over about 17 updates.
			if (Speed > 2.3f) { 
				Speed -= 0.1f;
			} else if (Speed < 2.3f) { 
				Speed = 2.3f;
			}

			switch (state)
			{
			// Phase 0 counts elapsed time up to LifeTime; phase 1 then sets fade from a 400 ms
			// animation and disables the star when that animation stops.
			case 0 : delta += gameTime.ElapsedGameTime;
				if (delta > LifeTime)
				{
					state = 1;
					animation.Start(TimeSpan.FromMilliseconds(400), -1);
				}
				break;
				
			case 1 :
				if (animation.Enabled)
				{
					animation.Update(gameTime);
					if (!animation.Enabled)
					{
						state = -1;
						enabled = false;
					}

					fade = animation.Position;
				} break;
			}
		}

	    /// <summary>
	    /// This is standard 2D rotation of a point about a pivot: translate to the pivot, rotate,
	    /// then translate back.
	    /// </summary>
	    private Vector2 RotateVector2(Vector2 point, float radians, Vector2 pivot)  
    	{  
    	    float cos = (float)Math.Cos(radians);  
    	    float sin = (float)Math.Sin(radians);  
    	  
    	    Vector2 tmp = new Vector2();  
    	    tmp.X = point.X - pivot.X;  
    	    tmp.Y = point.Y - pivot.Y;  
    	  
    	    return new Vector2
    	    {
    	    	X = tmp.X * cos - tmp.Y * sin + pivot.X,  
    	    	Y = tmp.X * sin + tmp.Y * cos + pivot.Y  
    	    };
    	}  
	}

	public class ParticleStarSystem
	{
		private List<ParticleStar> particles = new List<ParticleStar>();
		private bool enabled;
		private int delay;
		
		public bool Enabled
		{
			get { return enabled; }
		}
		
		public Color ParticleColor = Color.White;
		
		public bool ParticleBlendAdditive;
		public int ParticleLayer;
		public float Scale = 1;
		
		public void Start(Vector2 center, Texture2D texture, int count, int delay)
		{
			// Stars start one step from zero rather than at zero; count 8 gives 45, 90 and so on
			// up to 360 degrees, while count 0 creates no stars and the system turns off on its
			// first update after the delay.
			float angle = 360.0f / count;
			float start = angle;
			this.delay = delay;
			
			for (int i = 0; i < count; i++)
			{
				// The defaults are a 560 ms lifetime and an initial speed of 4, which the stars
				// ease down to 2.3.
				AddParticle(texture, center, start, TimeSpan.FromMilliseconds(560), 4f);
				start += angle;
			}
			
			enabled = true;
		}
		
		public void Start(Vector2 center, Texture2D texture, int count, int delay, TimeSpan lifeTime, float speed)
		{
			float angle = 360.0f / count;
			float start = angle;
			this.delay = delay;
			
			for (int i = 0; i < count; i++)
			{
				AddParticle(texture, center, start, lifeTime, speed);
				start += angle;
			}
			
			enabled = true;
		}
		
		public void Update(GameTime gameTime)
		{
			if (!enabled) return;
			
			if (delay > 0)
			{
				delay--;
				return;
			}
			
			List<ParticleStar> finished = new List<ParticleStar>();
			
			for (int i = 0; i < particles.Count; i++)
			{
				if (particles[i].Enabled)
				{
					particles[i].Update(gameTime);
					if (!particles[i].Enabled)
						finished.Add(particles[i]);
				}
			}
			
			for (int i = 0; i< finished.Count; i++)
				particles.Remove(finished[i]);
			
			enabled = particles.Count > 0;
		}
		
		public void Draw(SpriteBatch batch)
		{
			if (!enabled) return;

			// Nothing is drawn during the countdown, and one further frame is skipped when the
			// count hits zero by moving delay to -1.
			if (delay > 0)
				return;
			else if (delay == 0)
			{
				delay =	-1;
				return;
			}

			for (int i = 0; i < particles.Count; i++)
			{
				if (particles[i].Enabled)
				{			
					particles[i].Draw(batch);
				}
			}
		}
		
		protected void AddParticle(Texture2D texture, Vector2 center, float angle,
			TimeSpan lifeTime, float speed)
		{
			ParticleStar star = new ParticleStar();
			star.Texture = texture;
			star.Center = center;
			star.Angle = angle;
			star.LifeTime = lifeTime;
			star.Color = ParticleColor;
			star.BlendAdditive = ParticleBlendAdditive;
			star.Layer = ParticleLayer;
			star.Scale = Scale;
			star.Speed = speed;

			star.Start();
			
			particles.Add(star);
		}
	}
}
