/*
 * Tells a ladder button's role, gamble or collect; internal to the assembly.
 */
namespace RENNONEX.Core.Objects
{
    internal enum LadderButtonType
    {
        Gamble,
        Collect
    }
}
