/*
 * Maps an animation type to a concrete SlotAnimation. The two win-alert border types get their
 * glow classes, and every other type, including Seven and Diamond, gets a symbol movie loaded from
 * the Fruits symbols folder under the name AnimationHelper gives it.
 */
using RENNONEX.Core.Interfaces;

namespace SevensUp.Objects
{
	public class AnimationFactory
	{
		public static SlotAnimation CreateAnimation(SlotAnimationType type, IWidgetManager manager)
		{
			switch(type)
			{
				case SlotAnimationType.Seven:
				case SlotAnimationType.Diamond:
				    return new SymbolMovieAnimation("Games/Fruits/Symbols/" +AnimationHelper.AnimationAssetName(type), 13, 25, type);

				case SlotAnimationType.WinalertBorder:
					return new WinAlertGlowAnimation();

				case SlotAnimationType.WinalertBorderLarge:
					return new WinAlertGlowAnimationLarge();

				default: 
				    return new SymbolMovieAnimation("Games/Fruits/Symbols/" +AnimationHelper.AnimationAssetName(type), 13, 25, type);
			}
		}
	}
}
