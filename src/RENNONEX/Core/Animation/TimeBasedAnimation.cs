/*
 * Moves a position from 0 to 1, or from 1 to 0, over a set duration, advancing it each frame by
 * the elapsed game time. Start fixes the duration and direction. Update advances the position
 * through UpdateAnimation, raises OnFinished when the end is reached, and then calls the
 * DoUpdateAnimation hook that subclasses override. The Update call after the finishing one
 * disables the animation. Stop only pauses it, and Reset moves the position without changing
 * enabled, finished or direction.
 */
using System;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core.Animation
{
    public class TimeBasedAnimation
    {
        private float animationPosition = 0.0f;
        private bool enabled = false;
        private bool finished = false;

        private TimeSpan duration = TimeSpan.Zero;
        private int animationDirection = 1;

        public float Position 
        { 
            get { return animationPosition; }
        }
        public int Direction
        {
            get { return animationDirection; }
        }

        public TimeSpan Duration
        {
            get { return duration; }
        }

        public bool Enabled
        {
            get { return enabled; }
        }

        public bool Finished
        {
            get { return finished; }
        }
        

        public event EventHandler OnFinished;

        /// <summary>
        /// Start is ignored while the animation is enabled, so a running animation must be stopped
        /// before it can be restarted. A dir above 0 starts at 0 and runs up; zero or a negative
        /// dir starts at 1 and runs down.
        /// </summary>
        public void Start(TimeSpan duration, int dir)
        {
            if (!enabled)
            {
                this.duration = duration;
                animationDirection = dir;
                animationPosition = (dir > 0) ? 0.0f : 1.0f;
                finished = false;
                enabled = true;
            }
        }

        public void Stop()
        {
            if (enabled)
            {
                enabled = false;
            }
        }

        /// <summary>
        /// Finishing takes two calls. The call that reaches the end sets finished, fires OnFinished
        /// and still runs DoUpdateAnimation with the clamped position. The next call only disables
        /// the animation.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (enabled)
            {
                if (finished)
                {
                    enabled = false;
                    return;
                }
                if (!UpdateAnimation(gameTime, duration, animationDirection))
                {
                    finished = true;
                    DoFinished();
                }
                DoUpdateAnimation(gameTime);
            }
        }

        /// <summary>
        /// A dir above 0 resets the position to 0, otherwise to 1. The stored direction is not
        /// changed, so Reset(-1) on a forward animation restarts it from the far end.
        /// </summary>
        public void Reset(int dir)
        {
            if (dir > 0)
            {
                animationPosition = 0.0f;
            }
            else
            {
                animationPosition = 1.0f;
            }
        }

        /// <summary>
        /// Each call adds elapsed time divided by duration, multiplied by dir. With a 500 ms
        /// duration and a 16 ms frame, a dir of 1 adds 0.032 and a dir of 2 adds 0.064. A zero
        /// duration jumps the whole range in one step. When the position reaches or passes the end
        /// it is clamped to exactly 1 or 0 and false is returned. With a dir of 0 the position
        /// never moves and true is always returned.
        /// </summary>
        protected bool UpdateAnimation(GameTime gameTime, TimeSpan time, int dir)
        {
            float delta;
            if (time == TimeSpan.Zero)
            {
                delta = 1.0f;
            }
            else
            {
                delta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            }
            animationPosition += delta * dir;
            if ((dir < 0 && animationPosition <= 0.0f) || (dir > 0 && animationPosition >= 1.0f))
            {
                if (dir > 0)
                {
                    animationPosition = 1.0f;
                }
                else
                {
                    animationPosition = 0.0f;
                }
                return false;
            }

            return true;
        }

        protected virtual void DoUpdateAnimation(GameTime gameTime)
        {
        }

        /// <summary>
        /// The handlers run synchronously inside Update, before DoUpdateAnimation is called for the
        /// same frame.
        /// </summary>
        protected void DoFinished()
        {
            if (OnFinished != null)
            {
                OnFinished(this, EventArgs.Empty);
            }
        }
    }
}
