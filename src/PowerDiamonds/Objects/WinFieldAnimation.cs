/*
 * Shows a win panel that drops in from above the screen, counts its number up from a base value,
 * and sweeps a ray sprite across it, clipped to the panel's shape with the stencil buffer. Start
 * arms the count, the ray loop and the drop-in. DoUpdate runs two independent state machines: one
 * moves the panel through three tweens, and the other sweeps the rays back and forth for as long
 * as the panel is enabled. Stop hides it all. Sheet rectangle 0 stacks the visible panel over its
 * mask, and rectangle 1 holds the rays.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Base2D;
using RENNONEX.Core.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI2;
using RENNONEX.Core.Widgets;
using SpriteSheetRuntime;

namespace PowerDiamonds.Objects
{
	public class WinFieldAnimation: Widget2
	{
		SpriteSheet sheet;
		SpriteFontText text;

		/// <summary>
		/// _state drives the ray sweep and _moveState the drop-in; -1 halts each.
		/// </summary>
		int _state = -1;
		int _moveState = -1;
		TimeBasedAnimation animation = new TimeBasedAnimation();
		TimeBasedAnimation animation_move = new TimeBasedAnimation();

		bool enabled;

		/// <summary>
		/// Built in DoLoadContent and disposed in UnLoadContent.
		/// </summary>
		DepthStencilState stencilMask;
		DepthStencilState stencilTexture;
		AlphaTestEffect alphaEffect;

		GraphicsDevice device;

		public WinFieldAnimation (IWidgetManager manager, IWidget parent, GraphicsDevice device) : base (manager, parent) 
		{
			this.device = device;

			this.text = new SpriteFontText (manager, this, "Games/Egypt/Textures/winfieldfont");
			this.text.ContentName = "winanimation";
			this.text.TextColor = Color.White;
			this.text.Spacing = -5;
			this.text.Alignment = TextAlignment.taCenter;
			this.text.Text = "";
		}

		protected override void DoLoadContent (ContentManager defaultContent)
		{
			this.sheet = defaultContent.Load<SpriteSheet> ("Games/Egypt/Textures/winfield");

			Width = this.sheet.SourceRectangle (0).Width;
			// Rectangle 0 stacks the panel over its mask, so the widget is half that height.
			Height = this.sheet.SourceRectangle (0).Height / 2;

			InitRenderStateObjects ();
		}

		protected override void AfterLoadContent ()
		{
			// TopLeft is zeroed while the text offset of (546, 56) is taken from Position. The
			// panel is then parked 192 px above the top edge.
			TopLeft = Vector2.Zero;
			this.text.TopLeft = Position + new Vector2 (546, 56);

			TopLeft = new Vector2 (manager.ScreenRect.Width / 2 - Width / 2, -192);

			base.AfterLoadContent ();
		}

		public override void UnLoadContent ()
		{
			this.sheet = null;

			ReleaseRenderStateObjects ();
			base.UnLoadContent ();
		}

		public void Start(int basevalue, int value, TimeSpan time)
		{
			this.enabled = true;
			this.text.Text = "";
			this.text.Text = basevalue.ToString ();
			// The number counts from basevalue up to value over the given time.
			this.text.AnimateValue (value, time);
			this.animation.Start (TimeSpan.FromMilliseconds (1800), 1);
			this._state = 0;
			this._moveState = 0;

			this.Visible = true;
			this.text.Visible = true;

			// Direction -1 runs the first drop from full progress down. With y = 28 - 220p, the
			// panel goes from -192, its parked height, to 28.
			this.animation_move.Start (TimeSpan.FromMilliseconds (200), -1);
		}

		public void Stop()
		{
			this.text.AbortAnimation ();
			this.animation.Stop ();
			this.enabled = false;
			this.Visible = false;
			this.text.Visible = false;
			this._state = -1;
		}

		/// <summary>
		/// Only ends the number count; the panel and rays keep running.
		/// </summary>
		public void Abort()
		{
			if (this.enabled) {
				this.text.AbortAnimation ();
			}
		}


		protected override void DoDraw (SpriteBatch spriteBatch, Color color)
		{
			if (this.enabled) {
				// The stencil is cleared to 0 each frame so the mask starts empty.
				device.Clear (ClearOptions.Stencil, Color.Transparent, 0, 0);

				// This pass writes 1 into the stencil wherever the mask half passes the alpha
				// test. The mask half is selected by moving rectangle 0 down by Height.
				SpriteBatchExtension.Begin (spriteBatch, SpriteSortMode.Immediate, BlendState.AlphaBlend, null, this.stencilMask, null, this.alphaEffect);
				try {
					var rect = this.sheet.SourceRectangle (0);
					rect.Height = Height;
					rect.Offset (0, Height);
					spriteBatch.Draw (this.sheet.Texture, Position + new Vector2(1, 0), rect, Color.White);
				} finally {
					spriteBatch.End ();
				}

				SpriteBatchExtension.Begin (spriteBatch);
				try {
					Rectangle rect = new Rectangle (0, 0, Width, Height);
					spriteBatch.Draw (this.sheet.Texture, Position, rect, color, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
				} finally {
					spriteBatch.End ();
				}

				// Rays are drawn additively only where the stencil holds 1, since LessEqual passes
				// where the reference 1 is at most the stored value. Their x runs from Position.X
				// - 500 at p = 0 to Position.X + 900 at p = 1.
				SpriteBatchExtension.Begin (spriteBatch, SpriteSortMode.Immediate, BlendState.Additive, null, this.stencilTexture, null, this.alphaEffect);
				try {
					spriteBatch.Draw (this.sheet.Texture, Position - new Vector2 (500, 0) + new Vector2 (1400, 0) * this.animation.Position, this.sheet.SourceRectangle (1), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
				} finally {
					spriteBatch.End ();
				}
			}
		}

		protected override void DoUpdate (GameTime gameTime)
		{
			if (this.enabled) {
				#region Move Window to top

				// The bounce drops the panel to y 28 over 200 ms, lifts it to 4 over 50 ms with 28
				// - 24p, then lets it settle back to 8 over 50 ms as 8 - 4p runs down.
				switch (this._moveState) {
				case 0:
					{
						this.animation_move.Update (gameTime);

						if (!this.animation_move.Enabled) {
							this.animation_move.Start (TimeSpan.FromMilliseconds (50), 1);
							this._moveState = 1;
						} else {
							TopLeft = new Vector2 (manager.ScreenRect.Width / 2 - Width / 2, 28 - 220 * this.animation_move.Position);
						}
					}
					break;
				case 1:
					{
						this.animation_move.Update (gameTime);

						if (!this.animation_move.Enabled) {
							this._moveState = 2;
							this.animation_move.Start (TimeSpan.FromMilliseconds (50), -1);
						} else {
							TopLeft = new Vector2 (manager.ScreenRect.Width / 2 - Width / 2, 28 - 24 * this.animation_move.Position);
						}
					}
					break;
				case 2:
					{
						this.animation_move.Update (gameTime);

						if (!this.animation_move.Enabled) {
							this._moveState = -1;
						} else {
							TopLeft = new Vector2 (manager.ScreenRect.Width / 2 - Width / 2, 8 - 4 * this.animation_move.Position);
						}
					}
					break;
				}
				#endregion

				#region Animate rays

				// Rays sweep forward over 1800 ms and back over 900 ms, repeating while the panel
				// is enabled.
				switch (this._state) {
				case 0:
					{
						this.animation.Update(gameTime);
						if (!this.animation.Enabled) {
							this.animation.Start(TimeSpan.FromMilliseconds(900), -1);
							this._state = 1;
						}
					}
					break;
				case 1:
					{
						this.animation.Update(gameTime);
						if(!this.animation.Enabled)
						{
							this.animation.Start(TimeSpan.FromMilliseconds(1800), 1);
							this._state = 0;
						}
					}
					break;
				}
				#endregion
			}

			base.DoUpdate (gameTime);
		}

		#region render state objects
		/// <summary>
		/// stencilMask always passes and replaces the stencil with 1. stencilTexture only tests and
		/// keeps the stored value. Depth is off for both.
		/// </summary>
		protected void InitRenderStateObjects()
		{
			this.stencilMask = new DepthStencilState ();
			this.stencilMask.StencilEnable = true;
			this.stencilMask.StencilFunction = CompareFunction.Always;
			this.stencilMask.StencilPass = StencilOperation.Replace;
			this.stencilMask.ReferenceStencil = 1;
			this.stencilMask.DepthBufferEnable = false;

			this.stencilTexture = new DepthStencilState ();
			this.stencilTexture.StencilEnable = true;
			this.stencilTexture.StencilFunction = CompareFunction.LessEqual;
			this.stencilTexture.StencilPass = StencilOperation.Keep;
			this.stencilTexture.ReferenceStencil = 1;
			this.stencilTexture.DepthBufferEnable = false;

			// Maps the virtual width and height to clip space with a half-pixel shift, so sprites
			// drawn through alphaEffect line up with the virtual coordinates.
			Matrix projection = Matrix.CreateTranslation(-0.5f, -0.5f, 0) * Matrix.CreateOrthographicOffCenter(0, SpriteBatchExtension.VirtualWidth, SpriteBatchExtension.VirtualHeight, 0, 0, 1);
			this.alphaEffect = new AlphaTestEffect(this.device);
			this.alphaEffect.Projection = projection;
			// Pixels with alpha at or below 22 of 255 fail the test, which keeps faint mask edges
			// out of the stencil.
			this.alphaEffect.ReferenceAlpha = 22;
		}

		protected void ReleaseRenderStateObjects()
		{
			// Each object is disposed only if it exists and is not yet disposed, so unloading
			// twice does nothing more.
			if (this.stencilMask != null && !this.stencilMask.IsDisposed) {
				this.stencilMask.Dispose ();
			}
			this.stencilMask = null;

			if (this.stencilTexture != null && !this.stencilTexture.IsDisposed) {
				this.stencilTexture.Dispose ();
			}
			this.stencilTexture = null;

			if (this.alphaEffect != null && !this.alphaEffect.IsDisposed) {
				this.alphaEffect.Dispose ();
			}
			this.alphaEffect = null;
		}
		#endregion
	}
}
