/*
 * Base state machine for a frame-based slot animation. Update turns elapsed milliseconds into a
 * frame index. It supports an optional delay before the first frame and an optional pause between
 * loops, and it either wraps to LoopAt or stops at the last frame and raises OnFinished.
 * Subclasses supply the texture loading, release and drawing, reading animationIndex and
 * scaleOffset. Enabled is the reset switch. The animation flag tracks whether frames are still
 * advancing, and once a run-once pass ends, the next Update clears enabled.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Timer;
using RENNONEX.Core;

namespace PowerDiamonds.Objects
{
    public class SlotAnimation
    {
        float scale = 1.0f;
        /// <summary>
        /// A position shift that keeps a scaled frame centred on its unscaled box. It is recomputed
        /// only when Scale changes.
        /// </summary>
        internal Vector2 scaleOffset = Vector2.Zero;

        internal int animationIndex = 0;
        internal int animationFrameCount;
        internal int animationFramesPerSecond;
        internal float elapsedTime = 0.0f;
        private bool enabled = false;
        internal bool isLoaded = false;
        private bool loop = false;
        /// <summary>
        /// True from enabling until a non-looping run ends.
        /// </summary>
        internal bool animation = false;        

        /// <summary>
        /// The frame a looping animation returns to after its last frame.
        /// </summary>
        public int LoopAt = 0;

        public int DrawOffsetX
        {
            get;
            set;
        }

        public int DrawOffsetY
        {
            get;
            set;
        }

        public int Width = 0;
        public int Height = 0;

        /// <summary>
        /// The frame index restored whenever Enabled changes.
        /// </summary>
        public int StartIndex = 0;

        public float Rotation = 0.0f;

        public AnimationType Type
        {
            get;
            set;
        }

        public bool IsAnimating
        {
            get
            {
                return animation;
            }
        }

        public float Scale
        {
            // Width and Height must be set before Scale, because the offset is computed here and
            // not refreshed later. For example, Width 100, Height 80 and Scale 0.5 give (50 - 25,
            // 40 - 20) = (25, 20), and Scale 2 gives (-50, -40). Width / 2 is integer division, so
            // a width of 101 counts as 50.
            set
            {
                if (scale != value)
                {
                    scale = value;

                    if (scale != 1.0f)
                    {
                        if(scale < 1.0f)
                        { 
                            scaleOffset.X = (float)(Width / 2) - ((float)Width * Scale / 2.0f);
                            scaleOffset.Y = (float)(Height / 2) - ((float)Height * Scale / 2.0f);
                        }
                        else
                        {
                            scaleOffset.X = -(((float)Width * Scale / 2.0f) - (float)(Width / 2));
                            scaleOffset.Y = -(((float)Height * Scale / 2.0f) - (float)(Height / 2));
                        }
                    }
                    else
                    {
                        scaleOffset = Vector2.Zero;
                    }
                }
            }
            get
            {
                return scale;
            }
        }

        public virtual bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // Either change resets the frame, the elapsed time and the loop state. When
                // StartDelay is set, the start delay timer is started on disabling as well as on
                // enabling.
                if (enabled != value)
                {
                    enabled = value;
                    
                    animationIndex = StartIndex;
                    elapsedTime = 0.0f;
                    loop = false;
                    animation = value;
                    
                    if (StartDelay != TimeSpan.Zero)
                    {
                        startWait.Start(StartDelay);
                    }
                }
            }
        }

        public bool IsLoaded
        {
            get
            {
                return isLoaded;
            }
        }

        internal SimpleTimer loopwait = new SimpleTimer();
        internal SimpleTimer startWait = new SimpleTimer();
	
        public TimeSpan LoopWait = TimeSpan.Zero;

	    public TimeSpan StartDelay = TimeSpan.Zero;

        public SlotAnimationType SlotAniType;

        public SlotAnimation(int frameCount, SlotAnimationType slotanitype)
        {
            // The default rate, which subclasses overwrite in their constructors.
            animationFramesPerSecond = 12;
            animationFrameCount = frameCount;

            Type = AnimationType.Loop;
            SlotAniType = slotanitype;
        }

        public virtual void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                if (animation)
                {
                    //wait StartDelay
                    if (StartDelay != TimeSpan.Zero)
                    {
                        startWait.Update(gameTime);

                        if (startWait.Enabled)
                        {
                            // Nothing advances until the start delay has run out.
                            return;
                        }
                    }

                    //wait LoopWait
                    loopwait.Update(gameTime);

                    // While the pause between loops runs, the frame stays put and the sprite-sheet
                    // draw methods skip drawing.
                    if (loopwait.Enabled)
                    {
                        return;
                    }

                    // Counted in milliseconds, so the threshold below is 1000 / fps in integer
                    // math: 25 fps gives 40 ms and 12 fps gives 83 ms. animationFramesPerSecond
                    // must be non-zero.
                    elapsedTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                    // At most one frame advances per Update, and leftover time is dropped at the
                    // reset below. So with 60 updates per second and a 40 ms threshold, each frame
                    // lasts three updates (50 ms).
                    if (elapsedTime >= 1000 / animationFramesPerSecond)
                    {
                        animationIndex++;

                        // Looping animations wrap when the index reaches frameCount; others stop
                        // when it reaches frameCount - 1. For example, a 20-frame run-once
                        // animation ends on frame 19, which stays the current frame.
                        if (animationIndex >= animationFrameCount - (Type == AnimationType.Loop ? 0 : 1))
                        {
                            if (Type == AnimationType.Loop)
                            {
                                if (!loop)
                                {
                                    loop = true;
                                }

                                if (loop)
                                {
                                    // Wraps to LoopAt rather than 0 and, if LoopWait is positive,
                                    // starts the pause.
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
                                // Stops the frames from advancing. The next Update then clears
                                // enabled without the setter's reset.
                                animation = false;

                                if (OnFinished != null)
                                {
                                    OnFinished(this, EventArgs.Empty);
                                }
                            }
                        }

                        elapsedTime = 0.0f;
                    }
                }
                else
                {
                    // Assigning the field skips the setter, so the index stays on the final frame.
                    enabled = false;
                }
            }
        }

        public virtual void LoadContent(ContentManager content)
        {
        }

        public virtual void ReleaseContent()
        {
            // Subclasses drop their textures before calling this.
            isLoaded = false;
        }

        public virtual void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, float scale, bool batch)
        {
        }

        public event EventHandler OnFinished;
    }
}
