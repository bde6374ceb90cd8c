using System;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core.Widgets
{
    /// <summary>
    /// A transition a Widget2 runs with ExecuteInTransition / ExecuteOutTransition.
    /// TransitionPosition runs from 0 to 1 on the way in and from 1 to 0 on the way out.
    /// </summary>
    public abstract class Widget2Transition
    {
        private float transitionPosition = 1.0f;
        private int transitionDirection = 1;
        private TimeSpan transitionTime = TimeSpan.Zero;

        public float TransitionPosition
        {
            get { return transitionPosition; }
        }

        /// <summary>
        /// +1 for the in transition, -1 for the out transition
        /// </summary>
        public int TransitionDirection
        {
            get { return transitionDirection; }
            set { transitionDirection = value; }
        }

        public TimeSpan TransitionTime
        {
            get { return transitionTime; }
            set { transitionTime = value; }
        }

        internal void InitTransition()
        {
            // The start point depends on TransitionDirection, so set the direction before calling
            // this: 0 for the in transition, 1 for the out transition.
            transitionPosition = (transitionDirection > 0) ? 0.0f : 1.0f;
            DoInitTransition();
        }

        /// <summary>
        /// Moves the transition on, returns false when it has ended.
        /// </summary>
        internal bool UpdateTransition(GameTime gameTime)
        {
            float delta;
            // A zero TransitionTime gives a step of 1, so the transition ends on its first update.
            if (transitionTime == TimeSpan.Zero)
                delta = 1.0f;
            else
                delta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / transitionTime.TotalMilliseconds);

            // For example, a 16.7 ms frame with a 500 ms TransitionTime gives a step of about
            // 0.033, so about 30 updates. The clamp keeps the position between 0 and 1.
            transitionPosition = MathHelper.Clamp(transitionPosition + delta * transitionDirection, 0.0f, 1.0f);

            DoUpdateTransition(gameTime);

            // Returns true while running. The end is reached once the clamp pins the position at 1
            // going in or 0 going out.
            if (transitionDirection > 0)
                return transitionPosition < 1.0f;
            return transitionPosition > 0.0f;
        }

        protected virtual void DoInitTransition()
        {
        }

        protected virtual void DoUpdateTransition(GameTime gameTime)
        {
        }
    }
}
