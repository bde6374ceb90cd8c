/*
 * Runs a looping coin-and-diamond shower. Start enables the two template animations and calls
 * Emitt, which creates 50 coin and 20 diamond ParticleCoin objects, each with its own clone of a
 * template, shuffles them, and plays a sound. Update advances the particles, drops finished ones
 * and calls Emitt again once the list is empty, so the shower repeats until Stop. Draw clips
 * particles to a stencil rectangle while any of them is still in its launch phase, then draws them
 * without clipping.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Sound;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using PowerDiamonds.Objects;

namespace PowerDiamonds.Core.Particles
{
	public class CoinParticles : Widget
	{
		#region Members
		SymbolMovieAnimation animation;
		SymbolMovieAnimation animation2;

		DepthStencilState stencilMask;
		DepthStencilState stencilTexture;

		Texture2D textureBlank;

		bool enabled;
		/// <summary>
		/// False while particles must be clipped to the stencil rectangle; Update sets it once
		/// every remaining particle has left launch state 0, and Emitt clears it for each new wave.
		/// </summary>
		bool renderFlag = false;

		List<ParticleCoin> items = new List<ParticleCoin>();
		#endregion

		public CoinParticles (IWidgetManager manager, IWidget parent):base(manager,parent)
		{
			animation = new SymbolMovieAnimation ("Core/Animations/animation_coin", 17, 10,SlotAnimationType.None);
			animation.Type = AnimationType.Loop;
			animation2 = new SymbolMovieAnimation ("Core/Animations/animation_diamond", 24, 10, SlotAnimationType.None);
			animation2.Type = AnimationType.Loop;
			ManualLoading = true;
		}

		public void Start()
		{
			animation.Enabled = true;
			animation2.Enabled = true;
			Emitt ();
			Visible = true;
		}

		public void Stop()
		{
			Visible = false;
			enabled = false;
			for (var i = items.Count - 1; i >= 0; i--) {
				items [i].Release ();
			}
			items.Clear ();
		}

		protected void Emitt()
		{
			renderFlag = false;
			for (var i=0;i<50;i++)
			{
				var p = new ParticleCoin ();
				p.Animation = animation.Clone ();
				p.Start ();
				items.Add (p);
				enabled = true;
			}
			for (var i=0;i<20;i++)
			{
				var p = new ParticleCoin ();
				p.Animation = animation2.Clone ();
				p.Start ();
				items.Add (p);
				enabled = true;
			}
			// Swaps each slot with a random other slot so coins and diamonds are interleaved
			// rather than drawn as two blocks.
			for (var i=0;i<items.Count;i++)
			{
				int other = RENNONEX.Core.RNG.CasinoRNG.GetNumber (0, items.Count);
				// Retrying until the index differs from i needs at least two items; Emitt always
				// has 70 at this point.
				while (other == i)
					other = RENNONEX.Core.RNG.CasinoRNG.GetNumber (0, items.Count);

				var item = items [i];
				var otherItem = items [other];
				items [i] = otherItem;
				items [other] = item;
			}
			manager.SoundManager.PlaySoundNew ("cashrain");
		}

		#region Widget Kullanımı
		public override void LoadContent (ContentManager content)
		{
			if (CanLoadContent) {
				textureBlank = content.Load<Texture2D> ("Core/Textures/blank");


				animation.LoadContent (content);
				animation2.LoadContent (content);

				InitRenderStateObjects ();
			}
		}
		public override void UnLoadContent ()
		{
			for (var i = 0; i < items.Count; i++) {
				items [i].Release ();
			}
			animation.ReleaseContent ();
			animation2.ReleaseContent ();
			ReleaseRenderStateObjects ();
			textureBlank = null;

			System.GC.Collect ();
			System.GC.WaitForPendingFinalizers ();
			base.UnLoadContent ();
		}

		public override void Update (GameTime gameTime)
		{
			if (enabled) {
				animation.Update (gameTime);
				var ct = 0;
				for (var i = 0; i < items.Count; i++) {
					if (items [i].Enabled) {
						items [i].Update (gameTime);

					}
					// ParticleState above zero means state 1 or 2; finished particles report -1
					// and are not counted.
					if (items [i].ParticleState > 0)
						ct++;
				}
				// The ct > 0 test keeps an empty list from switching to unclipped drawing.
				if (ct > 0 && ct == items.Count)
					renderFlag = true;

				for (var i = items.Count-1; i >= 0; i--) {
					if (!items [i].Enabled) {
						items [i].Release ();
						items.RemoveAt (i);
					}
				}
				// An empty list means the whole wave has finished, so a new wave starts straight
				// away.
				if (items.Count == 0)
					Emitt ();
			}
			base.Update (gameTime);
		}

		public override void Draw (SpriteBatch spriteBatch)
		{
			if (!renderFlag) {
				// With stencilMask, every pixel of the 1422x684 rectangle writes stencil value 1,
				// while the Transparent fill leaves the colour unchanged under alpha blending.
				spriteBatch.Begin (SpriteSortMode.Deferred, BlendState.AlphaBlend, null, stencilMask, null);
				try {
					spriteBatch.Draw (textureBlank, new Rectangle (0, 0, 1422, 684), Color.Transparent);
				} finally {
					spriteBatch.End ();
				}
			}

			// stencilTexture passes only where the stencil equals 1, so particles starting at y
			// 800 stay hidden until they rise into the rectangle.
			if(!renderFlag)
				spriteBatch.Begin (SpriteSortMode.Deferred, BlendState.AlphaBlend, null, stencilTexture, null);
			else
				spriteBatch.Begin ();

			try {
				for (var i = 0; i < items.Count; i++) {
					items [i].Draw (spriteBatch);
				}
			} finally {
				spriteBatch.End ();
			}

		}

		/// <summary>
		/// Both states use reference 1: the mask always replaces the stencil with it, and the
		/// texture state keeps the stencil and tests for equality.
		/// </summary>
		protected void InitRenderStateObjects()
		{
			stencilMask = new DepthStencilState();
			stencilMask.StencilEnable = true;
			stencilMask.StencilFunction = CompareFunction.Always;
			stencilMask.StencilPass = StencilOperation.Replace;
			stencilMask.ReferenceStencil = 1;


			stencilTexture = new DepthStencilState();
			stencilTexture.StencilEnable = true;
			stencilTexture.StencilPass = StencilOperation.Keep;
			stencilTexture.StencilFunction = CompareFunction.Equal;
			stencilTexture.ReferenceStencil = 1;
		}
		protected void ReleaseRenderStateObjects()
		{
			// The null and IsDisposed checks mean a second call, or a call before
			// InitRenderStateObjects, only clears the fields.
			if (null != stencilMask && !stencilMask.IsDisposed)
			{
				stencilMask.Dispose();
			}
			stencilMask = null;

			if (null != stencilTexture && !stencilTexture.IsDisposed)
			{
				stencilTexture.Dispose();
			}
			stencilTexture = null;
		}

		#endregion
	}
}
