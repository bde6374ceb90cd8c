/*
 * Static helpers for drawing and measuring text with SpriteBatch. They place SpriteFont strings by
 * alignment, draw multi-line blocks, and draw numeric scores either with a SpriteFont or by
 * cutting digit glyphs from a bitmap strip. ExtractValues splits a score value into a large part
 * and a small part made of its last two characters. MeasureString or MeasureScore measures the
 * parts, and the matching DrawScore overload draws them, with valuesOffset as the gap between
 * parts. The SpriteFont score methods set Spacing on the fonts they receive, and that change stays
 * on those font objects after the call.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RENNONEX.Core.UI
{
    public class TextHelper
    {
        #region DrawText
        /// <summary>
        /// Sets the origin from the measured size multiplied by scale. Y is half the height; X is
        /// 0, the full width or half the width for left, right and centre. At scale 1, position is
        /// therefore the left, right or centre point of the text's vertical middle.
        /// </summary>
        public static void DrawText(SpriteBatch batch, SpriteFont font, string text, Vector2 position, TextAlignment alignment, float scale, Color color)
        {
            Vector2 size = font.MeasureString(text) * scale;
            Vector2 origin = new Vector2(0, (int)(size.Y / 2));
            switch (alignment)
            {
                case TextAlignment.taLeft:
                    origin.X = 0;
                    break;
                case TextAlignment.taRight:
                    origin.X = (int)size.X;
                    break;
                case TextAlignment.taCenter:
                    origin.X = (int)(size.X / 2);
                    break;
            }
            batch.DrawString(font, text, position, color, 0, origin, scale, SpriteEffects.None, 0);
        }
        public static void DrawText(SpriteBatch batch, SpriteFont font, string text, Vector2 position, TextAlignment alignment, float scale, Color color, int maxWidth)
        {
            float width = font.MeasureString(text).X * scale;
            // This only shrinks text. When the scaled width exceeds maxWidth, scale is multiplied
            // by maxWidth / width: text 300 wide at scale 1 with maxWidth 200 is drawn at scale
            // 0.667 and 200 wide. Narrower text keeps its scale.
            if (width > maxWidth)
                scale *= maxWidth / width;
            DrawText(batch, font, text, position, alignment, scale, color);
        }
        public static void DrawTextMax(SpriteBatch batch, SpriteFont font, string text, Vector2 position, TextAlignment alignment, float scale, Color color)
        {
            Vector2 size = font.MeasureString(text) * scale;
            Vector2 origin = new Vector2(0, (int)(size.Y / 2));
            switch (alignment)
            {
                case TextAlignment.taLeft:
                    origin.X = 0;
                    break;
                case TextAlignment.taRight:
                    origin.X = (int)size.X;
                    break;
                case TextAlignment.taCenter:
                    origin.X = (int)(size.X / 2);
                    break;
            }
            // Reads the first character, so text must be non-empty. Text starting with '1' is
            // moved left by a quarter of the scaled width of "1".
            if (text[0] == '1')
                position.X -= (font.MeasureString("1").X * scale) / 4;
            batch.DrawString(font, text, position, color, 0, origin, scale, SpriteEffects.None, 0);
        }
        /// <summary>
        /// Draws like DrawText, then moves the caller's position down by lineOffset, so repeated
        /// calls with the same ref variable stack the lines.
        /// </summary>
        public static void DrawLine(SpriteBatch batch, SpriteFont font, string text, ref Vector2 position, TextAlignment alignment, float scale, Color color, int lineOffset)
        {
            Vector2 size = font.MeasureString(text) * scale;
            Vector2 origin = new Vector2(0, (int)(size.Y / 2));
            switch (alignment)
            {
                case TextAlignment.taLeft:
                    origin.X = 0;
                    break;
                case TextAlignment.taRight:
                    origin.X = (int) size.X;
                    break;
                case TextAlignment.taCenter:
                    origin.X = (int) (size.X / 2);
                    break;
            }
            batch.DrawString(font, text, position, color, 0, origin, scale, SpriteEffects.None, 0);
            position.Y += lineOffset;
        }
        /// <summary>
        /// Unlike DrawText, the origin is zero, so position.Y is the top of the text. Alignment
        /// only moves X, cut to whole pixels: centring text 40 wide at X 100 draws from X 80.
        /// taLeft leaves the position unchanged.
        /// </summary>
        public static void DrawTextEx(SpriteBatch batch, SpriteFont font, string text, Vector2 position, TextAlignment alignment, float scale, Color color)
        {
            Vector2 size = font.MeasureString(text) * scale;
            Vector2 pos = position;
            switch (alignment)
            {
                case TextAlignment.taCenter:
                    pos.X = (int) (position.X - (size.X / 2));
                    break;
                case TextAlignment.taRight:
                    pos.X = (int) (position.X - size.X);
                    break;
            }
            batch.DrawString(font, text, pos, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }
        public static void DrawTextMultiline(SpriteBatch batch, SpriteFont font, string[] text, int lineSpace, Vector2 position, TextAlignment alignment, float scale, Color color)
        {
            int i = 0;
            foreach (string line in text)
            {
                // Each line goes through DrawTextEx at position.Y plus the spacing added up so
                // far.
                DrawTextEx(batch, font, line, new Vector2(position.X, position.Y + i), alignment, scale, color);
                Vector2 size = font.MeasureString(line) * scale;
                // A lineSpace of zero or less is replaced by the first line's scaled height.
                // Because the parameter itself is overwritten, that value then holds for every
                // later line.
                if (lineSpace <= 0)
                    lineSpace = (int)size.Y;
                i += lineSpace;
            }
        }
        #endregion

        #region MeasureString
        /// <summary>
        /// Width is the widest unscaled line. Height is the sum of the line heights plus lineSpace
        /// between lines but not after the last, so three 20-pixel lines with lineSpace 4 give 68.
        /// An empty array gives Vector2.Zero.
        /// </summary>
        public static Vector2 MeasureString(string[] text, int lineSpace, SpriteFont font)
        {
            Vector2 size = Vector2.Zero;
            for (int i = 0; i <= text.GetUpperBound(0); i++)
            {
                Vector2 s = font.MeasureString(text[i]);
                if (s.X > size.X)
                    size.X = s.X;
                size.Y += s.Y;
                if (i != text.GetUpperBound(0))
                    size.Y += lineSpace;
            }
            return size;
        }
        /// <summary>
        /// Estimates the size of fixed-width text: each character takes the glyph width plus its
        /// char offset. For "123" with a 20x30 large glyph and offset 2 at scale 1, the result is
        /// (66, 30).
        /// </summary>
        public static Vector2 MeasureStringPart(string value, bool small, Vector2 largeTextDimension, Vector2 smallTextDimension, int largeCharOffset, int smallCharOffset, float scale)
        {
            Vector2 result = new Vector2(
                (small ? (smallTextDimension.X + smallCharOffset) * value.Length : (largeTextDimension.X + largeCharOffset) * value.Length),
                (small ? smallTextDimension.Y : largeTextDimension.Y)
            ) * scale;
            return result;
        }
        /// <summary>
        /// Width is both parts side by side, plus valuesOffset*scale when the large part is
        /// non-empty. Height is the taller part.
        /// </summary>
        public static Vector2 MeasureString(string textLarge, string textSmall, Vector2 largeTextDimension, Vector2 smallTextDimension, int largeCharOffset, int smallCharOffset, int valuesOffset, float scale)
        {
            Vector2 large = MeasureStringPart(textLarge, false, largeTextDimension, smallTextDimension, largeCharOffset, smallCharOffset, scale);
            Vector2 small = MeasureStringPart(textSmall, true, largeTextDimension, smallTextDimension, largeCharOffset, smallCharOffset, scale);
            Vector2 result = new Vector2(large.X + small.X, Math.Max(large.Y, small.Y));
            if (textLarge != "")
                result.X += (valuesOffset * scale);
            return result;
        }
        /// <summary>
        /// Splits off the last two characters as the small part and keeps the rest as the large
        /// part. "12345" gives "123" and "45"; "7" gives "" and "7". Returns false only for an
        /// empty string.
        /// </summary>
        public static bool ExtractValues(string text, out string textLarge, out string textSmall)
        {
            int p = Math.Max(0, text.Length - 2);
            int l = Math.Min(2, text.Length);
            textSmall = text.Substring(p, l);
            textLarge = text.Substring(0, Math.Min(p, text.Length));
            return ((textSmall != "") || (textLarge != ""));
        }
        /// <summary>
        /// Draws digit glyphs from two bitmap strips. Each glyph index is the digit value, cut from
        /// a row of fontDim-sized cells (or a column when verticalTexture). Small digits follow the
        /// large ones after valuesOffset pixels, which are not scaled. They are lowered by the
        /// height difference so both parts share a bottom edge.
        /// </summary>
        public static void DrawScore(SpriteBatch batch, string large, string small, Texture2D fontL, Texture2D fontS, Vector2 fontDimL, Vector2 fontDimS, int largeCharOffset, int smallCharOffset, int valuesOffset, Vector2 position, Color color, float scale, bool verticalTexture)
        {
            if ((small == "") && (large == ""))
                return;
            int x = (int)position.X;
            Rectangle charRect = Rectangle.Empty;
            int index = 0;
            if (large != "")
            {
                for (int i = 0; i < large.Length; i++)
                {
                    // A character with code 164 draws nothing but still moves on one cell, so the
                    // remaining digits keep their columns.
                    if (large[i] == 164)
                    {
                        x += (int) fontDimL.X + largeCharOffset;
                        continue;
                    }
                    // Any other character must be a single decimal digit, or Convert.ToInt32
                    // throws a FormatException. With fontDimL (16, 24), a horizontal strip and
                    // digit 7, the source rectangle is (112, 0, 16, 24).
                    index = Convert.ToInt32(large.Substring(i, 1));
                    if (verticalTexture)
                        charRect = new Rectangle(0, (int)(index * fontDimL.Y), (int)fontDimL.X, (int)fontDimL.Y);
                    else
                        charRect = new Rectangle((int)(index * fontDimL.X), 0, (int)fontDimL.X, (int)fontDimL.Y);
                    // At scale 1 the glyph is drawn at its own size. Otherwise it goes into a
                    // destination rectangle of scaled size, and the step to the next glyph is
                    // scaled as well.
                    if (scale == 1)
                    {
                        batch.Draw(fontL, new Vector2(x, position.Y), charRect, color);
                        x += (int)fontDimL.X + largeCharOffset;
                    }
                    else
                    {
                        Rectangle r = new Rectangle(x, (int)position.Y, (int)(fontDimL.X * scale), (int)(fontDimL.Y * scale));
                        batch.Draw(fontL, r, charRect, color);
                        x += (int)((fontDimL.X * scale) + (largeCharOffset * scale));
                    }
                }
                x += valuesOffset;
            }
            if (small != "")
                for (int i = 0; i < small.Length; i++)
                {
                    if (small[i] == 164)
                    {
                        x += (int)fontDimS.X + smallCharOffset;
                        continue;
                    }
                    index = Convert.ToInt32(small.Substring(i, 1));
                    if (verticalTexture)
                        charRect = new Rectangle(0, (int)(index * fontDimS.Y), (int)fontDimS.X, (int)fontDimS.Y);
                    else
                        charRect = new Rectangle((int)(index * fontDimS.X), 0, (int)fontDimS.X, (int)fontDimS.Y);
                    if (scale == 1)
                    {
                        batch.Draw(fontS, new Vector2(x, position.Y + (fontDimL.Y - fontDimS.Y)), charRect, color);
                        x += (int)fontDimS.X + smallCharOffset;
                    }
                    else
                    {
                        Rectangle r = new Rectangle(x, (int)(position.Y + ((fontDimL.Y - fontDimS.Y) * scale)), (int)(fontDimS.X * scale), (int)(fontDimS.Y * scale));
                        batch.Draw(fontS, r, charRect, color);
                        x += (int)((fontDimS.X * scale) + (smallCharOffset * scale));
                    }
                }
        }
        /// <summary>
        /// Measures with MeasureScore first so that alignment can move the whole score. The small
        /// part is drawn after the large part's scaled width plus the scaled valuesOffset, and
        /// 5*scale pixels lower.
        /// </summary>
        public static void DrawScore(SpriteBatch batch, string large, string small, SpriteFont fontL, SpriteFont fontS, int largeCharOffset, int smallCharOffset, int valuesOffset, Vector2 position, TextAlignment alignment, float scale, Color color)
        {
            if ((small == "") && (large == ""))
                return;
            fontL.Spacing = largeCharOffset;
            fontS.Spacing = smallCharOffset;
            Vector2 size = MeasureScore(large, small, fontL, fontS, largeCharOffset, smallCharOffset, valuesOffset) * scale;
            switch (alignment)
            {
                case TextAlignment.taCenter:
                    position.X = position.X - (size.X / 2);
                    break;
                case TextAlignment.taRight:
                    position.X = position.X - size.X;
                    break;
            }
            int x = (int)position.X;
            if (large != "")
            {
                Vector2 sl = fontL.MeasureString(large) * scale;
                batch.DrawString(fontL, large, position, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                x += (int)sl.X + (int)(valuesOffset * scale);
            }
            if (small != "")
                batch.DrawString(fontS, small, new Vector2(x, position.Y + (5 * scale)), color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }
        /// <summary>
        /// Height is taken from the large font even when the large text is empty. Widths are cut to
        /// whole pixels, and valuesOffset is added only after a non-empty large part. Results are
        /// unscaled; DrawScore multiplies them by scale.
        /// </summary>
        public static Vector2 MeasureScore(string textLarge, string textSmall, SpriteFont fontL, SpriteFont fontS, int largeCharOffset, int smallCharOffset, int valuesOffset)
        {
            fontL.Spacing = largeCharOffset;
            fontS.Spacing = smallCharOffset;
            Vector2 result = Vector2.Zero;
            result.Y = fontL.MeasureString(textLarge).Y;
            if (textLarge != "")
                result.X += (int)fontL.MeasureString(textLarge).X + valuesOffset;
            if (textSmall != "")
                result.X += (int)fontS.MeasureString(textSmall).X;
            return result;
        }
        /// <summary>
        /// Single-strip variant with no scale. The total width is the length times (glyph width +
        /// charOffset), and alignment shifts the start by all or half of it. "250" with 20-pixel
        /// glyphs and offset 2 is 66 wide, so centring moves it 33 left. Characters follow the same
        /// rules as the two-part overload.
        /// </summary>
        public static void DrawScore(SpriteBatch batch, string value, Texture2D font, Vector2 fontDim, int charOffset, Vector2 position, Color color, TextAlignment alignment, bool verticalTexture)
        {
            int offset = (int)((value.Length * fontDim.X) + (value.Length * charOffset));
            switch (alignment)
            {
                case TextAlignment.taCenter:
                    position.X = (int)(position.X - (offset / 2));
                    break;
                case TextAlignment.taRight:
                    position.X = (int)(position.X - offset);
                    break;
            }
            int x = (int)position.X;
            int index = 0;
            Rectangle charRect;
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == 164)
                {
                    x += (int)fontDim.X + charOffset;                    
                    continue;
                }
                index = Convert.ToInt32(value.Substring(i, 1));
                if (verticalTexture)
                    charRect = new Rectangle(0, (int)(index * fontDim.Y), (int)fontDim.X, (int)fontDim.Y);
                else
                    charRect = new Rectangle((int)(index * fontDim.X), 0, (int)fontDim.X, (int)fontDim.Y);
                batch.Draw(font, new Vector2(x, position.Y), charRect, color);
                x += (int)fontDim.X + charOffset;
            }
        }
        #endregion

        #region CenterText
        /// <summary>
        /// Returns X at the horizontal middle of bounds, and Y such that the block's total height
        /// is centred vertically, plus 25 pixels. lineSpace is added for every line after the
        /// first.
        /// </summary>
        public static Vector2 CenterText(string[] text, SpriteFont font, int lineSpace, Rectangle bounds)
        {
            Vector2 size = Vector2.Zero;
            int cnt = 0;
            foreach (string s in text)
            {
                Vector2 r = font.MeasureString(s);
                if (r.X > size.X)
                    size.X = r.X;
                size.Y += r.Y;
                if ((cnt > 0) && (cnt < text.Length))
                    size.Y += lineSpace;
                cnt++;
            }
            return new Vector2(bounds.Left + (bounds.Width / 2), bounds.Top + ((bounds.Height / 2) - (size.Y / 2) + 25));
        }
        /// <summary>
        /// X is the centre of bounds plus half the text width. Y is the top of the text when it is
        /// centred vertically in bounds.
        /// </summary>
        public static Vector2 CenterText(string text, SpriteFont font, Rectangle bounds)
        {
            Vector2 size = font.MeasureString(text);
            return new Vector2(bounds.Left + ((bounds.Width / 2) + (size.X / 2)), bounds.Top + ((bounds.Height / 2) - (size.Y / 2)));
        }
        /// <summary>
        /// Gives the same Y as the array overload of CenterText, cut to int, without measuring
        /// widths.
        /// </summary>
        public static int CenterTextY(string[] text, SpriteFont font, int lineSpace, Rectangle bounds)
        {
            Vector2 size = Vector2.Zero;
            int cnt = 0;
            foreach (string s in text)
            {
                Vector2 r = font.MeasureString(s);
                size.Y += r.Y;
                if ((cnt > 0) && (cnt < text.Length))
                    size.Y += lineSpace;
                cnt++;
            }
            return (int)(bounds.Top + ((bounds.Height / 2) - (size.Y / 2) + 25));
        }
        #endregion

        #region FadeColor
        /// <summary>
        /// Scales the colour channels by fade and sets alpha to 255*fade, each rounded. Fade 0.5 on
        /// (200, 100, 50) gives (100, 50, 25, 128), because the midpoint 127.5 rounds to the even
        /// 128.
        /// </summary>
        public static Color FadeColor(Color color, float fade)
        {
            return new Color(
                (byte)Math.Round(color.R * fade),
                (byte)Math.Round(color.G * fade),
                (byte)Math.Round(color.B * fade),
                (byte)Math.Round(255 * fade));
        }
        #endregion
    }
}
