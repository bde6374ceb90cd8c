/*
 * Tracks per-cell animations on a 5 by 3 grid and draws them at positions derived from the slot
 * lines. Each cell holds a base animation, drawn by Draw, and an overlay and win-alert border,
 * drawn by DrawOverlay. DrawOverlay also draws a slot line's light for cells whose base animation
 * plays while that line's Light reports false. Animate fetches animations from the shared
 * AnimationPlayer, for one cell or for each cell a pay line marks. StopAnimation disables them,
 * while Reset also clears the grid and turns drawing off. Nothing draws until Enabled is set true,
 * which also recomputes the draw positions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

using PowerDiamonds.Reels;
using PowerDiamonds.Logic;

namespace PowerDiamonds.Objects
{
    public class SlotAnimations : Widget
    {
        // Objects
        AnimationPlayer aniPlayer;
        /// <summary>
        /// Indexed [column, row]; the column also indexes slotLines, which needs at least five
        /// entries.
        /// </summary>
        SlotAnimation[,] animations = new SlotAnimation[5, 3];
        SlotAnimation[,] animationsOverlay = new SlotAnimation[5, 3];
        SlotAnimation[,] winalertborder = new SlotAnimation[5, 3];
        System.Collections.Generic.List<SlotLine> slotLines;
        Slotmachine slotmachine;

        // Positioning
        Vector2[,] drawPositions = new Vector2[5, 3];

        // Properties
        public bool Enabled
        {
            get { return enabled; }
            set 
            { 
                // Turning on reads the slot line positions again, so drawing uses their current
                // values, not those taken at construction.
                enabled = value;
                if (value)
                {
                    InitDrawPositions();
                }
            }
        } bool enabled = false;

        protected Slotmachine Slotmachine
        {
            get { return (Slotmachine) Parent; }
        }

        // Constructors
        public SlotAnimations(IWidgetManager manager, IWidget parent,
            AnimationPlayer aniPlayer, System.Collections.Generic.List<SlotLine> slotLines, Slotmachine slotmachine)
            : base(manager, parent)
        {
            this.aniPlayer = aniPlayer;
            this.slotLines = slotLines;
            this.slotmachine = slotmachine;
            InitDrawPositions();
        }

        // Widget logic
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (Enabled)
            {
                for (int l = 0; l < 5; l++)
                {
                    for (int s = 0; s < 3; s++)
                    {
                        SlotAnimation animation = animations[l, s];
                        if (animation != null && animation.Enabled)
                        {
                            Vector2 drawPosition = drawPositions[l, s];

                            // No Begin/End here, unlike DrawOverlay; this passes true as the last
                            // argument, where DrawOverlay passes false inside its own batch.
                            animation.Draw(spriteBatch, drawPosition, 1, true);
                        }
                    }
                }
            }
        }

        public void DrawOverlay(SpriteBatch spriteBatch)
        {
            if (Enabled)
            {
                SpriteBatchExtension.Begin(spriteBatch);
                try
                {
                    for (int l = 0; l < 5; l++)
                    {
                        for (int s = 0; s < 3; s++)
                        {
                            SlotAnimation animation = animationsOverlay[l, s];
                            if (animation != null && animation.Enabled)
                            {
                                Vector2 drawPosition = drawPositions[l, s];

                                animation.Draw(spriteBatch, drawPosition, 1, false);
                            }

                            animation = winalertborder[l, s];
                            if (animation != null && animation.Enabled)
                            {
                                animation.Draw(spriteBatch, drawPositions[l, s], 1, false);
                            }

                            animation = animations[l, s];
                            // Uses the base grid, so the light is drawn for an animated cell only
                            // while that line's Light(s) is false.
                            if (animation != null && animation.Enabled && !slotLines[l].Light(s))
                            {
                                slotLines[l].DrawLight(spriteBatch, s, false);
                            }
                        }
                    }
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }

        // Animations
        public void Animate(int line, int slot, SlotAnimationType aniType, bool overlay, bool winalert)
        {
            if (overlay)
            {
                animationsOverlay[line, slot] = aniPlayer.GetAnimation(aniType);
                // Enabled is set only if the fetched animation is not already on.
                if (!animationsOverlay[line, slot].Enabled)
                {
                    animationsOverlay[line, slot].Enabled = true;
                }
            }
            else
            {
                animations[line, slot] = aniPlayer.GetAnimation(aniType);
                if (!animations[line, slot].Enabled)
                {
                    animations[line, slot].Enabled = true;
                }

                if (winalert)
                {
                    // A Diamond win alert gets the large border on row 0 only. On rows 1 and 2 no
                    // border is fetched, so whatever the cell already holds stays: null after
                    // Reset, or an earlier border, which is then re-enabled.
                    if (aniType == SlotAnimationType.Diamond)
                    {
                        if (slot == 0)
                        {
                            winalertborder[line, slot] = aniPlayer.GetAnimation(SlotAnimationType.WinalertBorderLarge);
                        }
                    }
                    else
                    {
                        winalertborder[line, slot] = aniPlayer.GetAnimation(SlotAnimationType.WinalertBorder);
                    }

                    if (winalertborder[line, slot] != null)
                    {
                        winalertborder[line, slot].Enabled = true;
                    }
                }
            }
        }

        public void Animate(PayLine winLine, bool feature)
        {
            int m = 0;
            int[,] lineMap = new int[5, 3];
            winLine.ToSlotMap(ref lineMap, true, feature);

            for (int col = lineMap.GetLowerBound(0); col <= lineMap.GetUpperBound(0); col++)
            {
                for (int row = lineMap.GetLowerBound(1); row <= lineMap.GetUpperBound(1); row++)
                {
                    if (lineMap[col, row] != 0 && lineMap[col, row] != -2)
                    {
                        SlotAnimationType aniType = AnimationHelper.WinPatternToType(winLine.Symbol(m), lineMap[col, row] > 1);
                        Animate(col, row, aniType, false, lineMap[col, row] > 1);
                        // Also tells the slot line that this row is animating.
                        slotLines[col].SetAnimation(row, true);
                        if (winLine.Line < 11)
                        {
                            m++;
                        }
                    }
                    if (winLine.Line == 11)
                    {
                        m++;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the references, so Draw skips these cells until something enables them again;
        /// Reset drops them.
        /// </summary>
        public void StopAnimation()
        {
            for (int l = 0; l < 5; l++)
            {
                for (int s = 0; s < 3; s++)
                {
                    SlotAnimation animation = animations[l, s];
                    if (animation != null)
                    {
                        animation.Enabled = false;
                    }

                    animation = winalertborder[l, s];
                    if (animation != null)
                    {
                        animation.Enabled = false;
                    }

                    animation = animationsOverlay[l, s];

                    if (animation != null)
                    {
                        animation.Enabled = false;
                    }
                }
            }
        }

        public void Reset()
        {
            // Setting false first stops drawing; the setter recomputes positions only on true.
            Enabled = false;
            for (int l = 0; l < 5; l++)
            {
                for (int s = 0; s < 3; s++)
                {
                    SlotAnimation animation = animations[l, s];
                    if (animation != null)
                    {
                        animation.Enabled = false;
                        animations[l, s] = null;
                    }

                    animation = winalertborder[l, s];
                    if (animation != null)
                    {
                        animation.Enabled = false;
                        winalertborder[l, s] = null;
                    }

                    animation = animationsOverlay[l, s];

                    if (animation != null)
                    {
                        animation.Enabled = false;
                        animationsOverlay[l, s] = null;
                    }
                }
            }
        }

        #region Helpers
        protected void InitDrawPositions()
        {
            for (int i = 0; i < 5; ++i)
            {
                // Each column starts at its line's first slot, and rows step down by
                // ReelInfo.Height: with SlotY(0) 100 and a height of 150, rows sit at 100, 250 and
                // 400.
                Vector2 pos = new Vector2(slotLines[i].SlotX, slotLines[i].SlotY(0));
                for (int j = 0; j < 3; ++j)
                {
                    drawPositions[i, j] = pos;
                    pos.Y += ReelInfo.Height;
                }
            }
        }

        protected Vector2 DrawPosition(Vector2 position)
        {
            return position;
        }
        #endregion
    }
}
