using System;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;

namespace RENNONEX.UI
{
    /// <summary>
    /// The player's bar: bet (Einsatz), win (Punktegewinn) and credits (Punktespeicher).
    /// Add* books a value and counts the display up to it over the given time.
    /// </summary>
    public abstract class PlayerUserInterface : Widget2
    {
        public PlayerUserInterface(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        /// <summary>
        /// The Add* methods take negative values too; a negative value counts the display down.
        /// </summary>
        public abstract int Einsatz { get; set; }

        public abstract int Punktegewinn { get; set; }

        public abstract int Punktespeicher { get; set; }

        /// <summary>
        /// True while either the win counter or the credits counter is still counting.
        /// </summary>
        public abstract bool InAnimation { get; }

        public abstract void AddPunktegewinn(int addValue, TimeSpan time);

        public abstract void AddPunktespeicher(int addValue, TimeSpan time);

        public abstract void AbortAnimation();
    }
}
