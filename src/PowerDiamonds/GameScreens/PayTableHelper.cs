/*
 * Holds static layout data for the pay table screen: anchor positions, line spacing and text scale
 * per row, plus the symbol shown in each row.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using RENNONEX.Core.Widgets;
using RENNONEX.Logic;
using PowerDiamonds.Logic;

namespace PowerDiamonds.GameScreens
{
	internal class PayTableHelper
	{
		public static Vector2[] Position = new Vector2[]
		{
			new Vector2(460,284),
			new Vector2(1104,284),
			new Vector2(460,502),
			new Vector2(1104,502),
			new Vector2(784, 536),
		};
		
		public static Vector2 TextPosition(int index)
		{
			return new Vector2(Position[index].X, Position[index].Y);
		}

		public static int[] TextCount = new int[] { 3,3,3,3,3,3,4 };
		public static int[] TextLineOffset = new int[] { 28,28,28,28,28,28,28,33,33,37,37 };
		public static float[] TextScale = new float[]
		{
			1f,1f,1f,1f,1f,0.9f,0.8f
		};
		
		public static string FormatPayout(int payout, SpriteFont font)
		{
			return payout.ToString();
		}
		
		public static Vector2 TextPosition(int index, int line)
		{
			return new Vector2(Position[index].X, Position[index].Y+(line*TextLineOffset[index]));
		}
		
		/// <summary>
		/// Row i of the screen's payout grid uses symbolMap[i].
		/// </summary>
		public static SlotSymbol[] symbolMap = new SlotSymbol[]
		{
			SlotSymbol.Seven, SlotSymbol.Bell, SlotSymbol.Grapes,SlotSymbol.Plum, SlotSymbol.Cherry
		};
	}
}
