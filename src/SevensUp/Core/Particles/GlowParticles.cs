namespace SevensUp.Core.Particles{
	using System.Collections.Generic;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Content;
	using RENNONEX.Core;
	using RENNONEX.Core.Interfaces;
	using RENNONEX.Core.Widgets;
	using RENNONEX.Core.SpriteBatchExt;

	/// <summary>
	/// DON'T USE THIS CLASS
	/// </summary>
	public class GlowParticles : Widget {
		/// <summary>
		/// Animations that should be run through this instance.
		/// </summary>
		private Texture2D animation;
		/// <summary>
		/// Items that are being used by this instance.
		/// </summary>
		private List<ParticleGlow> items = new List<ParticleGlow>();
		/// <summary>
		/// Stencil s.
		/// </summary>
		private DepthStencilState stencilMask,stencilTexture;
		/// <summary>
		/// Texture for black.
		/// </summary>
		private Texture2D textureBlank;

		/// <summary>
		/// Enabled.
		/// </summary>
		private bool enabled;
		/// <summary>
		/// False while each batch is clipped by the stencil mask; it becomes true once every
		/// particle has ParticleState above 0, and Draw then stops masking.
		/// </summary>
		private bool renderFlag;
		public GlowParticles (IWidgetManager manager, IWidget parent)
			: base (manager, parent)
		{
			ManualLoading = true;
		}
		/// <summary>
		/// Start generation of particles.
		/// </summary>
		public void Start(){
			// Emitt appends 100 particles, so calling Start twice without Stop leaves 200.
			Emitt();
			Visible = true;
		}
		/// <summary>
		/// Stop generation of particles and release all resources.
		/// </summary>
		public void Stop(){
			Visible = false;
			enabled = false;
			int i;
			// Clearing enabled keeps Update from emitting a fresh batch after the list is emptied.
			for (i = items.Count - 1; i >= 0; i--){
				items[i].Release();
			}
			items.Clear();
		}
		/// <summary>
		/// Emitt particles.
		/// </summary>
		protected void Emitt(){
			// Every new batch starts masked again.
			renderFlag = false;
			for(int i = 0; i < 100; i++){ //100
				ParticleGlow item = new ParticleGlow();
				item.Animation = animation;
				item.Start();
				items.Add(item);
				enabled = true;
			}
		}

		/// <summary>
		/// Loads the content.
		/// </summary>
		/// <param name="content">Content.</param>
		public override void LoadContent (ContentManager content)	{
			if (CanLoadContent) {
				textureBlank = content.Load<Texture2D>("Core/Textures/blank");
				animation = content.Load<Texture2D>("Core/Textures/particleshpere");
				InitRenderStateObjects();
			}
		}
		/// <summary>
		/// Unloads the content.
		/// </summary>
		public override void UnLoadContent() {
			int i;
			for (i = 0; i < items.Count; i++) {
				items[i].Release();
			}
			animation = null;
			ReleaseRenderStateObjects();
			textureBlank = null;
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			base.UnLoadContent();
		}
		/// <summary>
		/// Update the specified gameTime.
		/// </summary>
		/// <param name="gameTime">Game time.</param>
		public override void Update (GameTime gameTime) {
			if (enabled) {
				int count = 0;
				//Update all items
				int i;
				for (i = 0; i < items.Count; i++) {
					if(items[i].Enabled) { 
						items[i].Update(gameTime);
					}
					// Counted whether or not the particle is still enabled.
					if(items[i].ParticleState > 0) {
						count++;
					}
				}
				//Generate masking
				if(count > 0 && count == items.Count) {
					// An empty list never sets the flag, because count must be above 0.
					renderFlag = true;
				}
				//Remove items
				for (i = items.Count - 1; i >= 0; i--){
					// Walking backward keeps RemoveAt from shifting items not yet visited.
					if(!items[i].Enabled) {
						items[i].Release();
						items.RemoveAt(i);
					}
				}
				//Emitt new particles
				if (items.Count == 0){
					// When every particle is gone, 100 more are emitted, so the effect repeats
					// until Stop.
					Emitt();
				}
			}
			base.Update(gameTime);
		}
		/// <summary>
		/// Draw the instance.
		/// </summary>
		/// <param name="spriteBatch">Sprite batch.</param>
		public override void Draw(SpriteBatch spriteBatch) {
			// Transparent colour leaves the screen unchanged, while the Always/Replace state
			// writes 1 into the stencil over 1280x668.
			if(!renderFlag) {
				//First render stencil mask
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, stencilMask, null);
				// The finally block ensures End always runs, so the batch is never left open if
				// drawing throws.
				try {
					spriteBatch.Draw(textureBlank, new Rectangle(0, 0, 1280, 668), Color.Transparent);
				} finally {
					spriteBatch.End();
				}
			}
			//Render the rect
			if (!renderFlag) {
				// Equal against 1 keeps particles inside the masked 1280x668 rectangle.
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, stencilTexture, null);
			} else {
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
			}
			try {
				int i;
				for (i = 0; i < items.Count; i++) {
					items[i].Draw(spriteBatch);
				}
			} finally {
				spriteBatch.End();
			}
		}
		/// <summary>
		/// Inits the render state objects.
		/// </summary>
		protected void InitRenderStateObjects(){
			//Stencil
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
		/// <summary>
		/// Releases the render state objects.
		/// </summary>
		protected void ReleaseRenderStateObjects (){
			// The IsDisposed check lets release run twice, or before init, without disposing
			// again.
			if (stencilMask != null && !stencilMask.IsDisposed) {
				stencilMask.Dispose ();
			}
			stencilMask = null;
			if (stencilTexture != null && !stencilTexture.IsDisposed) {
				stencilTexture.Dispose ();
			}
			stencilTexture = null;
		}
	}
}
