/*
 * Produces a blinking flag: while enabled, a 300 ms animation runs over and over, and whenever it
 * reports it is no longer enabled, State flips and the animation restarts in the opposite
 * direction. State therefore toggles about every 300 ms while StatePosition follows the animation
 * back and forth.
 */
using System;
using RENNONEX.Core.Animation;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;


namespace RENNONEX.Core.UI
{
    public class BlinkState : IBlinkState 
    {
        TimeBasedAnimation aniState = new TimeBasedAnimation();
        IWidgetManager manager;


        public BlinkState(IWidgetManager manager)
        {
            this.manager = manager;
        }

        bool enabled = false;
        /// <summary>
        /// Determines if the button should be highlighted.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // Only a real change does anything; turning it on resets State to false and starts
                // from direction 1, turning it off stops the animation.
                if (enabled != value)
                {
                    enabled = value;

                    state = false;

                    if (enabled)
                        aniState.Start(TimeSpan.FromMilliseconds(300), 1);
                    else
                        aniState.Stop();
                }
            }
        }

        bool state = false;
        public bool State
        {
            get
            {
                return state;
            }
        }

        public void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                aniState.Update(gameTime);
                if (!aniState.Enabled)
                {
                    aniState.Start(TimeSpan.FromMilliseconds(300), aniState.Direction * -1);
                    state = !state;
                }
            }
        }


        public float StatePosition
        {
            get
            {
                // When disabled the position reads 0 whatever the animation last held.
                if (enabled)                
                    return aniState.Position;
                
                return 0;
            }
        }
    }
}
