/*
 * Event data that carries one SlotGameBarButton in Button.
 */
using System;

namespace RENNONEX.UI
{
    public class SlotGameBarEventArgs : EventArgs
    {
        public SlotGameBarButton Button { get; set; }
    }
}
