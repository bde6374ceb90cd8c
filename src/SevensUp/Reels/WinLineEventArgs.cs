/*
 * Carries a pay line and two flags, loop and finished, which the constructor sets once and which
 * are exposed read-only; Slotmachine passes the object on unchanged through OnLineWin.
 */
using System;
using SevensUp.Logic;

namespace SevensUp.Reels
{
    public class WinLineEventArgs : EventArgs
    {
        private PayLine payLine;

        private bool loop;

        private bool finished;

        public WinLineEventArgs(PayLine payLine, bool loop, bool finished)
        {
            this.payLine = payLine;
            this.loop = loop;
            this.finished = finished;
        }

        public PayLine Line
        {
            get { return payLine; }
        }

        public bool Loop
        {
            get { return loop; }
        }

        public bool Finished
        {
            get { return finished; }
        }
    }
}
