/*
 * Internal ladder states, with None as the default zero value.
 */
namespace RENNONEX.Core.Objects
{
    internal enum LadderState
    {
        None,
        Switch,
        Playoff,
        GameOver,
        Collect,
        TopWin
    }
}
