using System;

namespace RENNONEX.Core.Sound
{
    /// <summary>
    /// A sound that calls back when it has finished playing.
    /// </summary>
    public class SoundCallbackItem
    {
        private string name;
        private Action<string> callback;

        public SoundCallbackItem(string name, Action<string> callback)
        {
            this.name = name;
            this.callback = callback;
        }

        /// <summary>
        /// Passes back the name given at construction. A null callback is ignored.
        /// </summary>
        public void Notify()
        {
            if (callback != null)
                callback(name);
        }
    }
}
