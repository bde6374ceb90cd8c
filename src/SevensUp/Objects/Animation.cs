/*
 * A widget that turns accumulated game time into a frame index and hands drawing to subclasses.
 * Each Update adds the elapsed seconds and computes the frame from the total time and the frame
 * rate. It calls the virtual UpdateAnimation hook only when the frame changes, and Draw calls
 * DrawAnimation only while the widget is enabled and a frame has been reached. Toggling Enabled
 * resets all timing state. AnimationType.None plays one pass and ends on the last frame, Loop
 * wraps, and StopAt freezes playback when a chosen frame comes up.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;

namespace SevensUp.Objects
{
	public enum AnimationType
	{
		None = 0,
		Loop,
	}

	public class Animation : Widget
	{
		private bool enabled;
		private int animationFrameCount;
		private int animationFramesPerSecond;
		internal int animationIndex;
		private int totalAnimationFrames;
		private int stopAtIndex;
		private bool stoppingAt;

		private float time;

		private AnimationType animationType = AnimationType.Loop;

		public int AnimationFrameCount
		{
			get { return this.animationFrameCount; }
			set
			{
				this.animationFrameCount = value;
			}
		}

		public int AnimationFramesPerSecond
		{
			get { return this.animationFramesPerSecond; }
			set
			{
				this.animationFramesPerSecond = value;
			}
		}

		public AnimationType AnimationType
		{
			get { return this.animationType; }
			set
			{
				this.animationType = value;
			}
		}

		public bool Enabled
		{
			get { return this.enabled; }
			set
			{
				if (this.enabled != value)
				{
					this.enabled = value;
					this.totalAnimationFrames = 0;
					// -1 marks that no frame has been computed yet, so Draw shows nothing until
					// the first enabled Update.
					this.animationIndex = -1;
					this.stopAtIndex = 0;
					this.stoppingAt = false;
					this.time = 0;
				}
			}
		}

		public int X { get; set; }
		
		public int Y { get; set; }

		public Animation(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
		}

		public override void Update(GameTime gameTime)
		{
			if (Enabled)
			{
				time += (float)gameTime.ElapsedGameTime.TotalSeconds;
				var previousIndex = animationIndex;
				// The frame is the whole number of frames elapsed, modulo the count. For example,
				// 1.3 s at 10 fps with 5 frames gives 13 % 5 = 3. AnimationFrameCount must be
				// non-zero before enabling, because it is the divisor here.
				this.animationIndex = ((int)(time * this.animationFramesPerSecond) % this.animationFrameCount);

				// The cycle count is computed from the total time, not from this tick's time. So
				// every update adds all the full cycles completed so far.
				this.totalAnimationFrames += (int)(time * this.animationFramesPerSecond) / AnimationFrameCount;

				if (this.animationType == AnimationType.None)
				{
					// A wrap to a lower index means one pass is over. Setting the property resets
					// the state, and the lines below then pin the last frame and notify the
					// subclass. Copying the index into previousIndex stops the hook from being
					// called twice.
					this.Enabled = (previousIndex <= animationIndex);

					if (!Enabled)
					{
						animationIndex = AnimationFrameCount - 1;
						UpdateAnimation(gameTime, animationIndex);
						previousIndex = animationIndex;
					}
				}

				if (stoppingAt)
				{
					// This writes the field, not the property, so the index and time are kept when
					// playback stops on the requested frame.
					enabled = animationIndex != stopAtIndex;
				}
				
				if (previousIndex != animationIndex)
				{
					UpdateAnimation(gameTime, animationIndex);
				}
			}

			base.Update(gameTime);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (this.enabled && animationIndex >= 0)
			{
				DrawAnimation(spriteBatch);
			}

			base.Draw(spriteBatch);
		}

		protected virtual void UpdateAnimation(GameTime gameTime, int animationFrame)
		{
		}

		protected virtual void DrawAnimation(SpriteBatch spriteBatch)
		{
		}

		public void StopAt(int animationIndex)
		{
			stoppingAt = true;
			stopAtIndex = animationIndex;
		}
		
	}
}
