/*
 * Base class for slot symbol and win animations that advance a frame index at a fixed rate, 12 fps
 * unless changed. Update adds elapsed milliseconds and moves one frame each time a frame interval
 * passes. An optional StartDelay timer and a per-loop LoopWait timer can hold the current frame.
 * Loop types jump back to LoopAt after the last frame. Other types stop one frame before the
 * count, raise OnFinished, and disable themselves on the next Update. Subclasses supply
 * LoadContent and Draw, and Scale keeps a centering offset for them.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core;
using SevensUp.Logic.Winlines;
using RENNONEX.Core.Timer;

namespace SevensUp.Objects
{
	public class SlotAnimation
	{
		internal int animationIndex;
		internal int animationFrameCount;
		internal int animationFramesPerSecond;
		internal float elapsedTime;
		
		private float scale = 1.0f;
		internal Vector2 scaleOffset = Vector2.Zero;
		
		public int DrawOffsetX { get; set; }
		public int DrawOffsetY { get; set; }

		private bool enabled;

		public AnimationType Type { get; set; }

		internal bool isLoaded;
		private bool loop = false;

		public int LoopAt;
		internal SimpleTimer loopwait = new SimpleTimer();
		internal SimpleTimer startWait = new SimpleTimer();

		public TimeSpan LoopWait = TimeSpan.Zero;
		public TimeSpan StartDelay = TimeSpan.Zero;

		internal bool animation = false;
		public bool IsAnimating { get { return animation; } }

		public virtual bool Enabled
		{
			get { return this.enabled; }
			set
			{
				if (this.enabled != value)
				{
					this.enabled = value;
					// Any change of Enabled restarts from StartIndex with no time carried over.
					// The start delay is armed only when StartDelay is non-zero.
					this.animationIndex = this.StartIndex;
					this.elapsedTime = 0;
					
					loop = false;
					animation = value;
						
					if (StartDelay != TimeSpan.Zero)
					{
						startWait.Start(StartDelay);
					}
				}
			}
		}

		public int Width;
		public int Height;

		public float Scale
		{
			get
			{
				return scale;
			}
			set
			{
				if (scale != value)
				{
					scale = value;
					if (scale != 1.0f)
					{
						if (scale < 1.0f)
						{
							// The offset keeps the scaled image centered on the unscaled box. With
							// Width 100 and Scale 0.5, X = 50 - 25 = 25. With Scale 1.2, X = -(60
							// - 50) = -10. Width and Height must be set before Scale, because the
							// offset is only recomputed when the scale changes.
							scaleOffset.X = (Width / 2) - (Width * Scale / 2);
                            scaleOffset.Y = (Height / 2) - (Height * Scale / 2);
						}
						else
						{
							scaleOffset.X = -((Width * Scale / 2) - Width / 2);
							scaleOffset.Y = -((Height * Scale / 2) - Height / 2);
						}
					}
					else
						scaleOffset = Vector2.Zero;
				}
			}
		}

		public int StartIndex;
		public float Rotation;

		public bool IsLoaded { get { return isLoaded; } }

		public SlotAnimationType SlotAniType;

		public SlotAnimation(int frameCount, SlotAnimationType slotanitype)
		{
			this.animationFramesPerSecond = 12;
			this.animationFrameCount = frameCount;			
            this.Type = AnimationType.Loop;
			this.SlotAniType = slotanitype;
		}

		public virtual void Update(GameTime gameTime)
		{
			if (Enabled)
			{
				if (animation)
				{
					if (StartDelay != TimeSpan.Zero)
					{
						startWait.Update(gameTime);

						// No frame advances while the start timer reports Enabled.
						if (startWait.Enabled)
							return;
					}

					loopwait.Update(gameTime);

					if (loopwait.Enabled)
					{
						return;
					}

					this.elapsedTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
					// The frame interval is an integer number of milliseconds: 1000 / 12 = 83 ms
					// at the default rate. elapsedTime is zeroed rather than reduced, so the
					// overshoot is dropped.
					if (this.elapsedTime >= (1000 / this.animationFramesPerSecond))
					{
						animationIndex++;

						// With 15 frames, a Loop type wraps when the index reaches 15. Any other
						// type ends when the index reaches 14, and that index stays as the last
						// frame.
						if (animationIndex >= this.animationFrameCount - (Type == AnimationType.Loop ? 0 : 1)) 
						{
							if(Type == AnimationType.Loop)
							{
								if (loop == false)
								{
									loop = true;
								}

								if (loop)
								{
									// After the first full pass, playback resumes from LoopAt
									// rather than frame 0. A positive LoopWait then pauses on that
									// frame.
									animationIndex = LoopAt;

									if (LoopWait > TimeSpan.Zero)
									{
										loopwait.Start(LoopWait);

									}
								}
								else
								{
									animationIndex = 0;
								}
							}
							else
							{
                                animation = false;

								if (OnFinished != null)
								{
									OnFinished(this, EventArgs.Empty);
								}
							}
						}

						this.elapsedTime = 0;
					}
				}
				else
				{
					// Once a one-shot pass has ended, the field is cleared directly, skipping the
					// setter's reset, so the final index stays.
					this.enabled = false;
				}
			}
		}

		public event EventHandler OnFinished;

		public virtual void LoadContent(ContentManager content)
		{
		}

		public virtual void ReleaseContent()
		{
            this.isLoaded = false;
		}

		public virtual void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, float scale, bool batch)
		{
		}
	}
}
