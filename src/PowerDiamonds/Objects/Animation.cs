/*
 * Turns the game time since a widget was switched on into a looping or run-once frame index, and
 * leaves the per-frame work and drawing to subclasses through UpdateAnimation and DrawAnimation.
 * Update works out the index from the accumulated time and calls UpdateAnimation only when the
 * index changes. Draw calls DrawAnimation only while the widget is enabled and after the first
 * Update has produced an index. Changing Enabled resets the time, the index and the StopAt state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.Interfaces;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.SpriteBatchExt;
using SpriteSheetRuntime;

namespace PowerDiamonds.Objects
{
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
            get
            {
                return animationFrameCount;
            }
            set
            {
                animationFrameCount = value;
            }
        }

        public int AnimationFramesPerSecond
        {
            get
            {
                return animationFramesPerSecond;
            }
            set
            {
                animationFramesPerSecond = value;
            }
        }

        public AnimationType AnimationType
        {
            get
            {
                return animationType;
            }
            set
            {
                animationType = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // Acts only on a real change. Either direction clears the accumulated time and
                // sets the index to -1, which Draw treats as nothing to show until the next Update
                // computes a frame.
                if (enabled != value)
                {
                    enabled = value;

                    totalAnimationFrames = 0;
                    animationIndex = -1;
                    stopAtIndex = 0;
                    stoppingAt = false;
                    time = 0f;
                }
            }
        }

        public int X
        {
            get;
            set;
        }

        public int Y
        {
            get;
            set;
        }

        public Animation(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                time += (float)gameTime.ElapsedGameTime.TotalSeconds;

                int oldIndex = animationIndex;

                // The frame is the number of whole frames elapsed modulo the frame count. For
                // example, 10 fps, 5 frames and 0.73 s give 7 % 5 = 2. AnimationFrameCount must
                // not be zero while enabled, because integer modulo by zero throws.
                animationIndex = ((int)(time * animationFramesPerSecond) % animationFrameCount);
                // Adds the number of full cycles since enabling on every update. For example, 0.73
                // s at 10 fps over 5 frames adds 1.
                totalAnimationFrames += (int)((time * animationFramesPerSecond) / AnimationFrameCount);

                if (animationType == AnimationType.RunOnce)
                {
                    // A run-once animation has wrapped when the new index is lower than the old
                    // one, for example 4 to 0. The first update starts from -1, so it never counts
                    // as a wrap. Assigning false goes through the setter and resets the state.
                    Enabled = oldIndex <= animationIndex;

                    if (Enabled == false)
                    {
                        // After the reset, park on the last frame and report it once. Matching
                        // oldIndex stops the call below from firing a second time.
                        animationIndex = AnimationFrameCount - 1;
                        UpdateAnimation(gameTime, animationIndex);
                        oldIndex = animationIndex;
                    }
                }

                if (stoppingAt)
                {
                    // Writes the field directly, so the setter's reset is skipped and the index
                    // and time stay where they stopped. An index stepped over between two updates
                    // is matched only when the cycle comes round to it again.
                    enabled = animationIndex != stopAtIndex;
                }

                if (oldIndex != animationIndex)
                {
                    UpdateAnimation(gameTime, animationIndex);
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // An index of -1 means no Update has run since enabling.
            if (enabled && animationIndex >= 0)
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

        /// <summary>
        /// Stays armed until Enabled next changes, which clears it.
        /// </summary>
        public void StopAt(int animationIndex)
        {
            stoppingAt = true;
            stopAtIndex = animationIndex;
        }
    }
}
