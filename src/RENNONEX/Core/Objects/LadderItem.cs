/*
 * Plain data for ladder entries: item type, normal and hot source rectangles, height, hot flag and
 * a value starting at -1.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace RENNONEX.Core.Objects
{
	internal class LadderItemList : List<LadderItem>
	{
		public LadderItemList() {}
	}
	
	internal class LadderItem
	{
		public LadderItemType ItemType;
		public Rectangle SourceRect;
		public Rectangle SourceRectHot;
		public int Height;
		public bool Hot;
		
		public int Value=-1;
	}
}
