/*
 * Maps a slot animation type to a newly built animation object. The two glow border types get
 * their own classes, and Seven and Diamond get sprite sheets with their own frame counts. Every
 * other type gets a 13-frame sheet whose asset name comes from AnimationHelper.
 */
using RENNONEX.Core.Interfaces;

namespace PowerDiamonds.Objects
{
    public class AnimationFactory
    {
        public static SlotAnimation CreateAnimation(SlotAnimationType type, IWidgetManager manager)
        {
            switch (type)
            {
                case SlotAnimationType.Seven:
                    // The arguments are the sheet asset, the frame count, the frames per second
                    // and the type.
                    return new SymbolMovieAnimation("Games/Fruits/Symbols/animation_seven", 25, 25, SlotAnimationType.Seven);
                case SlotAnimationType.Diamond:
                    return new SymbolMovieAnimation("Games/Fruits/Symbols/animation_diamond", 28, 25, SlotAnimationType.Diamond);
                case SlotAnimationType.WinalertBorder:
                    return new WinAlertGlowAnimation();
                case SlotAnimationType.WinalertBorderLarge:
                    return new WinAlertGlowAnimationLarge();
                default:
                    return new SymbolMovieAnimation("Games/Fruits/Symbols/" + AnimationHelper.AnimationAssetName(type), 13, 25, type);
            }
        }
    }
}
