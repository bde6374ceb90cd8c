/*
 * Chooses whether an animation plays a single time or repeats in a loop.
 */
namespace PowerDiamonds.Objects
{
    public enum AnimationType
    {
        RunOnce,
        Loop
    }
}
