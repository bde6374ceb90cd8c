/*
 * Keeps one reel's strip of symbol ids and a pixel scroll offset, and draws the visible window of
 * that strip from the machine's symbol sprite sheet. The constructor or Init sizes the strip and
 * its start offset, SetSlots fills it, SpinPosition scrolls it, and Draw turns the offset into a
 * cropped top cell plus up to ReelCount more cells. Bonus symbols are left undrawn, and diamonds
 * use the teaser animation while it is enabled.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using PowerDiamonds.Logic;
using PowerDiamonds.Objects;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace PowerDiamonds.Reels
{
	public class VirtualReel
	{
        private int slotCount;
        private int[] slots;
        /// <summary>
        /// Pixel scroll offset; lowering it moves Draw's first shown index toward the start of
        /// slots.
        /// </summary>
        private int spinPosition;

        private Slotmachine slotmachine;

        private SymbolMovieAnimation teaser;

        public VirtualReel(int slotCount, Slotmachine slotmachine, SymbolMovieAnimation teaser)
        {
            this.slotCount = slotCount;
            this.slotmachine = slotmachine;
            this.teaser = teaser;

            slots = new int[slotCount];

            // Start offset: 3 rows and 20 slots give 14 * 188 = 2632, so Draw starts at slot 15
            // with no partial cell.
            spinPosition = (slotCount - (ReelInfo.ReelCount + 3)) * ReelInfo.Height;
        }

        public void Init(int slotCount)
        {
            this.slotCount = slotCount;

            slots = new int[slotCount];

            spinPosition = (slotCount - (ReelInfo.ReelCount + 3)) * ReelInfo.Height;
        }

        public int SpinPosition
        {
            get { return spinPosition; }
            set 
            { 
                spinPosition = value;
                // Clamped at 0, where Draw's first index is 1.
                if (spinPosition < 0) spinPosition = 0;
            }
        }

        public int SlotCount
        {
            get { return slotCount; }
        }

        public void SetSlots(int[] slots)
        {
            // Copies into the existing array, so the input must not be longer than SlotCount; a
            // shorter one leaves the remaining entries unchanged.
            slots.CopyTo(this.slots, 0);
        }

        public int[] GetSlots
        {
            // Returns the live array, not a copy.
            get { return slots; }
        }

        public void Draw(SpriteBatch batch, Rectangle destRect, bool blur, Color fadeColor, int speed, bool end)
        {
            Texture2D texture = slotmachine.sheetSymbols.Texture;

            //Berechnung der Reelposition
            float reelPos = (((float)slotCount * ReelInfo.Height) - spinPosition) / ReelInfo.Height;

            //Index des ersten angezeigten Symbols
            int index = slotCount - 1 - (int)Math.Ceiling(reelPos) + 2; //(2 Gläser am Anfang)

            //Anteil der Höhe des letzten Symbols        
            decimal y = (decimal)reelPos - decimal.Truncate((decimal)reelPos);

            // Pixel budget for the window below the top cell, 3 * 188 = 564 before the subtraction
            // below.
            int reelHeight = ReelInfo.ReelCount * ReelInfo.Height;

            Rectangle currentRect = new Rectangle(destRect.X, destRect.Y, ReelInfo.Width, ReelInfo.Height);

            // Example: spinPosition 2538 with 20 slots gives reelPos 6.5, index 14 and y 0.5, so
            // the top cell is 94 px and 470 px remain; with y 0 the top cell is a full 188.
            if (y > decimal.Zero)
            {
                currentRect.Height = (int)(ReelInfo.Height * y);
                reelHeight -= (int)(ReelInfo.Height * y);
            }
            else
            {
                reelHeight -= ReelInfo.Height;
            }

            Rectangle source = slotmachine.sheetSymbols.SourceRectangle(slots[index]);
            source.Height = ReelInfo.Height - (ReelInfo.Height - currentRect.Height);
            // Shifts the crop down so the bottom part of the symbol shows at the window's top
            // edge.
            source.Offset(0, ReelInfo.Height - source.Height);

            if (!SlotInfo.IsBonus((SlotSymbol)slots[index]))
            {
                if (slots[index] == (int)SlotSymbol.Diamond && teaser.Enabled)
                {
                    // The teaser gets only the vertical crop; X and width are zero.
                    source = new Rectangle(0, ReelInfo.Height - source.Height, 0, source.Height);

                    teaser.Draw(batch, new Vector2(currentRect.Left, currentRect.Top), source, Color.White, false);
                }
                else
                {
                    batch.Draw(texture, new Vector2(currentRect.Left, currentRect.Top), source, fadeColor);
                }
            }

            currentRect.Offset(0, currentRect.Height);

            for (int i = 1; i <= ReelInfo.ReelCount; i++)
            {
                int height = ReelInfo.Height;

                // The last cell is cut to whatever height remains, so in the 2538 example slots 15
                // and 16 are full and slot 17 gets 94 px.
                if (reelHeight - ReelInfo.Height < 0)
                    height = reelHeight;

                currentRect.Height = height;

                source = slotmachine.sheetSymbols.SourceRectangle(slots[index + i]);
                source.Height = ReelInfo.Height - (ReelInfo.Height - height);

                if (!SlotInfo.IsBonus((SlotSymbol)slots[index + i]))
                {
                    if (slots[index + i] == (int)SlotSymbol.Diamond && teaser.Enabled)
                    {
                        source = new Rectangle(0, 0, 0, source.Height);
                        teaser.Draw(batch, new Vector2(currentRect.Left, currentRect.Top), source, Color.White, false);
                    }
                    else
                    {
                        batch.Draw(texture, new Vector2(currentRect.Left, currentRect.Top), source, fadeColor);
                    }
                }

                if (i > 0)
                    reelHeight -= ReelInfo.Height;

                // Stops before index + i + 1 would read past the end of slots.
                if (index + i + 1 >= slotCount)
                    break;
                
                currentRect.Offset(0, ReelInfo.Height);
            }
        }
	}
}
