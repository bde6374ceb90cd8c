/*
 * Holds one reel's strip of symbol indices and a pixel scroll offset, and draws the visible window
 * of the strip from the parent's sprite sheet. A larger SpinPosition shows later slots; lowering
 * it scrolls toward the start of the strip. Draw derives the top visible slot and the cut-off part
 * of that symbol from SpinPosition. SlotLine fills the strip through SetSlots and moves
 * SpinPosition each frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Widgets;

namespace SevensUp.Reels
{
    /// <summary>
    /// Virtual reel class (vert)
    /// </summary>
    public class VirtualReel
    {
        #region Reel slots
        /// <summary>
        /// Set by the constructor and replaced by Init; the strip array always has this length.
        /// </summary>
        private int slotCount;
        private int[] slots;
        #endregion
        #region Spin position
        private int spinPosition;
        #endregion
        #region Parents
        private readonly Slotmachine slotmachine;
        #endregion


        #region Properties
        #region Spin position
        public int SpinPosition
        {
            get
            {
                return spinPosition;
            }
            set
            {
                spinPosition = value;
                // Negative values are clamped, so SpinPosition never drops below 0.
                if (spinPosition < 0)
                {
                    spinPosition = 0;
                }
            }
        }
        #endregion
        #region Slots size
        public int SlotCount
        {
            get
            {
                return slotCount;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="slotCount">Slots count</param>
        /// <param name="slotmachine">Parent widget (slot machine)</param>
        public VirtualReel(int slotCount, Slotmachine slotmachine)
        {
            this.slotCount = slotCount;
            this.slotmachine = slotmachine;

            // create slots
            slots = new int[slotCount];

            // Shows slots[slotCount - 3] at the top, leaving the slots below it for the remaining
            // rows.
            spinPosition = (slotCount - (ReelInfo.ReelCount + 3)) * ReelInfo.Height;
        }

        /// <summary>
        /// Replaces the strip with a new zero-filled array and resets SpinPosition, as the
        /// constructor does.
        /// </summary>
        public void Init(int slotCount)
        {
            this.slotCount = slotCount;
            slots = new int[slotCount];
            spinPosition = (slotCount - (ReelInfo.ReelCount + 3)) * ReelInfo.Height;
        }
        /// <summary>
        /// Set the slots
        /// </summary>
        public void SetSlots(int[] slots)
        {
            // Copies into the existing array; a source longer than slotCount makes CopyTo throw.
            slots.CopyTo(this.slots, 0);
        }

        public int[] GetSlots
        {
            get
            {
                return slots;
            }
        }
        /// <summary>
        /// Draw reel
        /// </summary>
        /// <param name="batch">SpriteBatch</param>
        /// <param name="destRect">destination rectangle</param>
        /// <param name="blur">Blur</param>
        public void Draw(SpriteBatch batch, Rectangle destRect, bool blur, Color fadeColor, int speed, bool end)
        {
            // texture
            Texture2D tex = slotmachine.sheetMain.Texture;

            // top row
            float topRow = ((float)slotCount * ReelInfo.Height - spinPosition) / ReelInfo.Height;

            // At whole-symbol positions this equals SpinPosition / Height + 1, e.g. 282 gives slot
            // 2. At 141 on a 10-slot strip, topRow is 9.5, its ceiling is 10, and slot 1 is on
            // top.
            int slotIndex = slotCount - 1 - (int)Math.Ceiling(topRow) + 2;

            // partial display
            decimal bottomPartial = (decimal)topRow - Decimal.Truncate((decimal)topRow);

            // initial slot height
            int yHeight = ReelInfo.ReelCount * ReelInfo.Height;

            // destination
            Rectangle chopRect = new Rectangle(destRect.X, destRect.Y, ReelInfo.Width, ReelInfo.Height);
            // The fraction of topRow is the visible part of the top symbol, e.g. 0.5 gives 141 px;
            // at whole positions the top symbol is shown in full.
            if (bottomPartial > 0)
            {
                // if partial display adjust the heigt
                chopRect.Height = (int)(ReelInfo.Height * bottomPartial);
                // adjust the y position of each slot height
                yHeight -= (int)(ReelInfo.Height * bottomPartial);
            }
            else
            {
                yHeight -= ReelInfo.Height;
            }


            // top row 
            Rectangle r = slotmachine.sheetMain.SourceRectangle(slots[slotIndex]);
            // transport skips the hidden top of the source, so only its lower chopRect.Height
            // pixels are drawn; pivot equals chopRect.Height.
            int transport = (ReelInfo.Height - chopRect.Height);
            int pivot = ReelInfo.Height - ((ReelInfo.Height - chopRect.Height));
            r.Height = pivot;
            r.Offset(0, transport);
            batch.Draw(tex, new Vector2(chopRect.Left, chopRect.Top), r, fadeColor);

            // advance position
            chopRect.Offset(0, chopRect.Height);
            // next rows
            for (int row = 1; row <= ReelInfo.ReelCount; )
            {
                // adjust slot height 
                int slotHeight = ReelInfo.Height;

                // last row?
                if (yHeight - ReelInfo.Height < 0)
                {
                    // The last row is cut to the pixels left, e.g. 141 px when SpinPosition is
                    // 141, or zero height at whole positions.
                    slotHeight = yHeight;
                }
                // resize destination
                chopRect.Height = slotHeight;
                r = slotmachine.sheetMain.SourceRectangle(slots[slotIndex + row]);
                r.Height = ReelInfo.Height - (ReelInfo.Height - slotHeight);
                // draw
                batch.Draw(tex, new Vector2(chopRect.Left, chopRect.Top), r, fadeColor);

                // next row
                if (row > 0)
                {
                    yHeight -= ReelInfo.Height;
                }

                // advance position
                row++;
                // reached end ?
                if (slotIndex + row >= slotCount)
                {
                    // Stops before reading past the end of the strip.
                    break;
                }
                // advance position within loop
                chopRect.Offset(0, ReelInfo.Height);
            }
        }
    }
}
