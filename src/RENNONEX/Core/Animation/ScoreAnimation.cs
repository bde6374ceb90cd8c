/*
 * Counts a displayed integer from one value to another over a given time. Start fixes both ends
 * and runs a TimeBasedAnimation. Each Update places the value between the two ends by the
 * animation's position, and Text shows that value, then the final value once the count is done.
 */
using System;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core.Animation
{
    public class ScoreAnimation
    {
        private bool enabled;
        public bool Enabled
        {
            get { return enabled; }
        }

        private int _baseValue;
        private int _destValue;

        public void Start(int baseValue, int destValue, TimeSpan duration)
        {
            // Calls made while a count is still running are ignored.
            if (!enabled)
            {
                _baseValue = baseValue;
                _destValue = destValue;
                
                // A target below the base is treated as an amount to add: base 500 with dest 20
                // counts from 500 to 520.
                if (_destValue < _baseValue)
                {
                    _destValue = _baseValue + _destValue;
                }

                animation.Start(duration, 1);
                enabled = true;
            }
        }

        public void Abort()
        {
            animation.Stop();
            enabled = false;
        }


        TimeBasedAnimation animation= new TimeBasedAnimation();
        
        private int _value;

        public void Update(GameTime gameTime)
        {
            if (enabled)
            {
                animation.Update(gameTime);
                // The value is interpolated linearly and truncated to an integer; halfway from 500
                // to 520 gives 510.
                _value = (int)(_baseValue + (_destValue - _baseValue) * animation.Position);
                enabled = animation.Enabled;
            }
        }

        public string Text
        {
            get
            {
                // After the count finishes or is aborted, the final value is shown; a final value
                // of 0, including before any Start, shows empty text.
                if (enabled)
                    return _value.ToString();
                else
                    if (_destValue != 0)
                        return _destValue.ToString();
                    else
                        return "";
            }
        }

       

    }
}
