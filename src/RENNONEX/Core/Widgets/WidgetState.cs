/*
 * Lifecycle states of a widget: coming on, active, going off, hidden.
 */
namespace RENNONEX.Core.Widgets
{
    public enum WidgetState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden
    }
}
