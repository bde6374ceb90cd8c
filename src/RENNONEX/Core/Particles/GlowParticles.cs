/*
 * Runs waves of 100 rising ParticleGlow sprites. Start emits a wave. Update advances the enabled
 * particles, releases and removes finished ones, and emits a new wave as soon as the list is
 * empty, so waves repeat until Stop. Until every listed particle reports a phase above 0, Draw
 * first stamps stencil value 1 over a fixed rectangle and then draws only where the stencil equals
 * 1; after that it draws without a mask. LoadContent must come before Start, because each particle
 * takes the texture when it is emitted.
 */
using System;
using System.Timers;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Input;

using RENNONEX.Core;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Particles;

namespace RENNONEX.Core.Particles
{
	/// <summary>
	/// Effect.
	/// </summary>
	public class GlowParticles : Widget
	{
		private Texture2D animation;



		//layers
		private DepthStencilState stencilMask;
		/// <summary>
		/// Both are built in InitRenderStateObjects. The mask writes stencil 1 wherever it draws,
		/// and the texture state lets pixels through only where the stencil is 1.
		/// </summary>
		private DepthStencilState stencilTexture;

		private Texture2D textureBlank;

		private bool enabled;

		private List<ParticleGlow> items = new List<ParticleGlow>();

		public GlowParticles(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
			ManualLoading = true;
		}
		
		public void Start()
		{
			// Calling Start again without Stop adds another 100 particles to those already
			// running.
			Emitt();
			Visible = true;
		}
		
		public void Stop()
		{
			Visible = false;
			enabled = false;

			for (int i = items.Count-1; i >= 0; --i)
			{
				items[i].Release();
			}
			
			items.Clear();
		}
		
		protected void Emitt()
		{
			// Resetting the flag sends each new wave back through the stencil mask.
			renderFlag = false;
			for (int i = 0; i < 100; ++i)
			{
				ParticleGlow a = new ParticleGlow();
				a.Animation = animation;
				a.Start();
				items.Add (a);
				enabled = true;
			}
		}

		public override void LoadContent (ContentManager content)
		{
			// Nothing is loaded, stencil states included, unless CanLoadContent is true.
			if (CanLoadContent)
			{
				textureBlank = content.Load<Texture2D>("Core/Textures/blank");

				animation = content.Load<Texture2D>("Core/Textures/particleshpere");


				InitRenderStateObjects();
			}
		}

		public override void UnLoadContent ()
		{
			for (int i = 0; i < items.Count; ++i) 
			{
				items [i].Release ();
			}

			animation = null;

			ReleaseRenderStateObjects();

			textureBlank = null;

			GC.Collect();
			GC.WaitForPendingFinalizers();

			base.UnLoadContent ();
		}

		private bool renderFlag;

		public override void Update(GameTime gameTime)
		{
			if (enabled) 
			{
				int risenCount = 0;

				for(int i=0; i< items.Count; ++i)
				{
					if(items[i].Enabled)
					{
						items[i].Update(gameTime);
					}

					if(items[i].ParticleState > 0)
						++risenCount;
				}

				// With 100 particles, 99 in phase 1 and one still at phase 0 keep the flag off.
				// Once all 100 report a phase above 0, the flag turns on and stays on until the
				// next Emitt.
				if (risenCount > 0) {
					if (risenCount == items.Count)
						renderFlag = true;
				}

				// Iterating in reverse keeps RemoveAt from skipping the element that slides into
				// the removed slot.
				for (int i = items.Count-1; i>=0 ;--i)
				{
					if(!items[i].Enabled)
					{
						items[i].Release();
						items.RemoveAt(i);
					}
				}

				if (items.Count == 0) {
					Emitt ();
				}

			}

			base.Update(gameTime);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			// erase previous data
			if (!renderFlag) {
				// The transparent colour leaves the screen unchanged, while the Replace operation
				// sets stencil 1 across the 1280×668 rectangle.
				spriteBatch.Begin (SpriteSortMode.Deferred, BlendState.AlphaBlend, null, stencilMask, null);
				try {
					spriteBatch.Draw (textureBlank, new Rectangle (0, 0, 1280, 668), Color.Transparent);
				} finally {
					spriteBatch.End ();
				}
			}

			if(!renderFlag)
				spriteBatch.Begin (SpriteSortMode.Deferred, BlendState.Additive, null, stencilTexture, null);
			else 
				spriteBatch.Begin ( SpriteSortMode.Deferred, BlendState.Additive);
			try {
				for(int i=0; i< items.Count; ++i)
				{
					items[i].Draw(spriteBatch);
				}
			} finally {
				spriteBatch.End();
			}
		}

		protected void InitRenderStateObjects()
		{
			stencilMask = new DepthStencilState ();
			stencilMask.StencilEnable = true;
			stencilMask.StencilFunction = CompareFunction.Always;
			stencilMask.StencilPass = StencilOperation.Replace;
			stencilMask.ReferenceStencil = 1;

			stencilTexture = new DepthStencilState ();
			stencilTexture.StencilEnable = true;
			stencilTexture.StencilPass = StencilOperation.Keep;
			stencilTexture.StencilFunction = CompareFunction.Equal;
			stencilTexture.ReferenceStencil = 1;
		}

		protected void ReleaseRenderStateObjects()
		{
			
			// The IsDisposed check avoids disposing twice, and nulling lets the next
			// InitRenderStateObjects build fresh states.
			if(stencilMask != null && !stencilMask.IsDisposed) { 
				stencilMask.Dispose(); 
			} 
			stencilMask = null; 

			if(stencilTexture != null && !stencilTexture.IsDisposed) { 
				stencilTexture.Dispose(); 
			} 
			stencilTexture = null; 
		}
	}
}
