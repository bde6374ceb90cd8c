/*
 * Counts a single span of game time down. Start sets it and enables the timer, and Update
 * subtracts each frame's elapsed time until nothing is left.
 */
using System;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core.Timer
{
    /// <summary>
    /// A single countdown: Enabled while it counts down.
    /// </summary>
    public class SimpleTimer
    {
        private TimeSpan timeLeft = TimeSpan.Zero;
        private bool enabled = false;

        public bool Enabled
        {
            get { return enabled; }
        }

        public void Start(TimeSpan time)
        {
            timeLeft = time;
            enabled = true;
        }

        public void Stop()
        {
            enabled = false;
        }

        public void Update(GameTime gameTime)
        {
            if (enabled)
            {
                timeLeft -= gameTime.ElapsedGameTime;
                // A zero or negative start time stays Enabled until the first Update.
                if (timeLeft <= TimeSpan.Zero)
                    enabled = false;
            }
        }
    }
}
