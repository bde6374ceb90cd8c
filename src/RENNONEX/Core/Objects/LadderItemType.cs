/*
 * Kinds of ladder item, number or playoff; internal to the assembly.
 */
namespace RENNONEX.Core.Objects
{
    internal enum LadderItemType
    {
        Number,
        Playoff
    }
}
