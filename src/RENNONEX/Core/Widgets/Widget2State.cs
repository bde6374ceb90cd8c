/*
 * Same members and order as WidgetState, but internal to the assembly.
 */
namespace RENNONEX.Core.Widgets
{
    internal enum Widget2State
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden
    }
}
