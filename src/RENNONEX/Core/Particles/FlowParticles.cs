/*
 * Wraps a GlitterEffects child whose own batching is off and drives it through Enabled. Turning
 * Enabled on fills the child with 150 white random-flow particles, starts it and shows the widget.
 * Turning it off hides the widget and stops the child, which discards every particle. Update and
 * Draw reach the child only while enabled.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;

namespace RENNONEX.Core.Particles
{
	/// <summary>
	/// Effect.
	/// </summary>
	public class FlowParticles : Widget
	{
		private GlitterEffects particle;
		
		private bool enabled;
		public bool Enabled 
		{ 
			get {return enabled;}
			set 
			{
				// Acting only on a real change keeps a repeated true from adding another 150
				// particles.
				if(enabled != value)
				{
					enabled = value;
					if(enabled)
					{
						// Particles must exist before Start, which stays disabled on an empty
						// list. Textures must already be loaded, since each particle takes the
						// child's texture when it is created.
						Generate();
						particle.Start();
						Visible = true;
					}
					else
					{
						Visible = false;
						particle.Stop();
					}
				}
			}
		}

		public FlowParticles(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			particle = new GlitterEffects(manager, this);
			// With batching off, the child draws into a batch the caller has already begun.
			particle.BatchDraw = false;
		}
		
		public override void Draw(SpriteBatch spriteBatch)
		{
			if (enabled)
			{
				particle.Draw(spriteBatch);
			}
			
			base.Draw(spriteBatch);
		}
		
		public override void Update(GameTime gameTime)
		{
			if (enabled)
			{
				particle.Update(gameTime);
			}
			
			base.Update(gameTime);
		}

		protected void Generate()
		{
			for(int i=0; i< 150; ++i)
			{
				particle.AddRandomFlow(Color.White);
			}
		}
		
		public override void LoadContent(ContentManager content)
		{
			if (CanLoadContent)
			{
				particle.LoadContent(content);
			}

			base.LoadContent(content);
		}
		
		public override void UnLoadContent()
		{
			particle.UnLoadContent();
			
			base.UnLoadContent();
		}
	}
}
