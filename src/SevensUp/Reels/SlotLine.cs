/*
 * Shows one reel column of the slot machine. It holds the symbols shown at rest (stops) and a
 * longer symbol strip (slots), which it hands to a VirtualReel for drawing while it scrolls, plus
 * light and animation flags for each row. Spin loads the result from a SlotMatrix, builds the
 * strip from the parent's PARSheet and starts scrolling. Update then moves
 * VirtualReel.SpinPosition by speed each frame until distance runs out, and runs a small state
 * machine that overshoots the stop position and comes back before setting Stopped. Draw chooses
 * between the moving strip and a still view of the stops.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Widgets;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;
using SevensUp.Logic;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.Animation;
using RENNONEX.Core.SpriteBatchExt;

namespace SevensUp.Reels
{
    /// <summary>
    /// Slot line class
    /// </summary>
    public class SlotLine : Widget
    {
        #region Parent
        /// <summary>
        /// Cast from the constructor's parent; supplies PARSheet, StopValues, the sprite sheet and
        /// the machine-wide Stopped flag.
        /// </summary>
        private readonly Slotmachine slotMachine;
        #endregion
        #region Reel Properties
        /// <summary>
        /// Symbol index shown in each visible row at rest, one entry per ReelCount row.
        /// </summary>
        private int[] stops = new int[ReelInfo.ReelCount];
        /// <summary>
        /// Strip copied into virtualReel; the constructor and Spin size it to match
        /// virtualReel.SlotCount.
        /// </summary>
        private int[] slots;
        /// <summary>
        /// Rows flagged by SetAnimation; any set flag steers Draw away from the plain still view
        /// unless the reel rests on stopValue.
        /// </summary>
        private bool[] animated = new bool[ReelInfo.ReelCount];
        /// <summary>
        /// Every row starts lit; an unlit row gets a dark cover in Draw.
        /// </summary>
        private bool[] light = new bool[ReelInfo.ReelCount];
        /// <summary>
        /// Passed by ref to GenerateStripe and written to the SlotMatrix by CopyTo.
        /// </summary>
        private int reelIndex = -1;
        #endregion
        #region Spin
        /// <summary>
        /// spinningFlag is true while scrolling toward the stop, stopFlag while the stop state
        /// machine runs; IsSpinning is true while either is set.
        /// </summary>
        private bool spinningFlag = false;
        private bool stopFlag = false;
        private bool breakFlag = false;
        /// <summary>
        /// stopValue is the target SpinPosition, distance the pixels still to scroll, speed the
        /// pixels moved per Update.
        /// </summary>
        private int stopValue;
        private int distance;
        private int speed;
        #endregion
        #region Flags
        /// <summary>
        /// stopEventTriggered lets OnStop fire once per spin; stopped becomes true only in the
        /// final stop state.
        /// </summary>
        private bool stopEventTriggered;
        private bool stopped;
        #endregion
        #region Light
        private int lineIndex;
        #endregion
        #region Virtual Reel
        private VirtualReel virtualReel;
        #endregion
        #region Resources
        private Texture2D textureLight;
        #endregion
        #region Animation
        private TimeBasedAnimation animation = new TimeBasedAnimation();
        /// <summary>
        /// -1 while scrolling; the stop phases use 0, 2, 3, 4, 5 and 15 in Update.
        /// </summary>
        private int state = 0;
        #endregion
        #region Effects
        /// <summary>
        /// blur goes to VirtualReel.Draw during the fast scroll and is cleared once the reel slows.
        /// </summary>
        private bool blur;
        private bool spinEnd;
        #endregion
        #region Position
        private Vector2 position;
        #endregion
        #region offset
        /// <summary>
        /// Overshoot in pixels, measured when the return movement begins.
        /// </summary>
        private int offs;
        #endregion
        #region Symbol win animation
        private SevensUp.Objects.SymbolWinAnimation winAnimation;
        #endregion

        #region Properties
        #region Position
        /// <summary>
        /// Position
        /// </summary>
        public override Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        #endregion
        #region Reel x
        /// <summary>
        /// at the moment all reels have the same reel x
        /// </summary>
        public int SlotX { get { return (int)Position.X; } }
        #endregion
        #region Reel y
        /// <summary>
        /// Top of a row in screen pixels, e.g. index 1 gives Position.Y + 282.
        /// </summary>
        public int SlotY(int index)
        {
            return (int)Position.Y + index * ReelInfo.Height;
        }
        #endregion
        #region Symbol
        public SlotSymbol Symbol(int index)
        {
            return (SlotSymbol)stops[index];
        }
        #endregion
        #region Switch Symbol
        /// <summary>
        /// Writes both the local stop and the machine's StopValues, so both hold the same symbol.
        /// </summary>
        public void SwitchSymbol(int index, SlotSymbol symbol)
        {
            stops[index] = (int)symbol;
            slotMachine.StopValues.SetValues(lineIndex, index, symbol);
        }
        #endregion
        #region Spinning flag
        /// <summary>
        /// Is the reel spinning
        /// </summary>
        public bool IsSpinning { get { return spinningFlag || stopFlag; } }
        #endregion
        #region Line index
        /// <summary>
        /// Gets the line index.
        /// </summary>
        public int LineIndex
        {
            get
            {
                return lineIndex;
            }
        }
        #endregion
        #region Stopped
        /// <summary>
        /// Determines whether the set is stop.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is stop; otherwise, <c>false</c>.
        /// </returns>
        public bool Stopped
        {
            get
            {
                return stopped;
            }
        }
        #endregion
        #region Light
        /// <summary>
        /// Gets the state light of slot [i]
        /// </summary>
        public bool Light(int slot)
        {
            return light[slot];
        }
        #endregion
        #endregion

        #region Stop event
        /// <summary>
        /// Occurs when the reel comes to a stop (i.e. after stop window is opned.
        /// </summary>
        public event EventHandler OnStop;
        #endregion
      
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="manager">Widget manager</param>
        /// <param name="parent">Parent widget (slot machine)</param>
        /// <param name="lineIndex">Line index</param>
        public SlotLine(IWidgetManager manager, IWidget parent, int lineIndex)
            : base(manager, parent)
        {            
            // The parent must be a Slotmachine; any other widget makes this cast throw.
            this.slotMachine = (Slotmachine)parent;
            this.lineIndex = lineIndex;

            // initialize light flags
            for (int i = 0; i < ReelInfo.ReelCount; i++)
            {
                light[i] = true;
            }
            // create slots
            slots = new int[4 * ReelInfo.ReelCount + lineIndex * (ReelInfo.ReelCount + 3)];
            // create virtual reel
            virtualReel = new VirtualReel(4 * ReelInfo.ReelCount + lineIndex * (ReelInfo.ReelCount + 3), slotMachine);
            // symbol animation
            winAnimation = new SevensUp.Objects.SymbolWinAnimation(manager, this);
        }
        #region Load content
        public override void LoadContent(ContentManager content)
        {
            // loead slot light texture
            textureLight = content.Load<Texture2D>("Core/Textures/blank");
            // win animation
            winAnimation.LoadContent(content);
            // base
            base.LoadContent(content);
        }
    
        public override void UnLoadContent()
        {
            textureLight = null;
            winAnimation.UnLoadContent();
            base.UnLoadContent(); 
        }
        #endregion
        #region Update
        /// <summary>
        /// Scrolling runs while state is -1. Once distance is used up, the reel snaps to stopValue,
        /// switches to stopFlag and steps through the stop states on the following frames.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
           
            // adjust speed to the desired stop spin position
            if (spinningFlag || stopFlag)
            {
                if (stopFlag && !breakFlag)
                {
                    switch (state)
                    {
                        // Stop states 0 and 2 keep subtracting 70 and then 10 px in the else
                        // branch below, so the reel overshoots by 80 px, e.g. from 282 to 202.
                        case 0:
                            speed = 70;
                            state = 2;
                            break;
                        case 1:
                            speed = 30;
                            state = 3;
                            break;
                        case 2:
                            speed = 10;
                            state = 3;
                            break;
                        case 3:                           
                            speed = 0;
                            blur = false;                          
                            animation.Start(TimeSpan.FromMilliseconds(10), 1);
                            state = 4;                            
                            break;                        
                        case 4:
                            animation.Update(gameTime);
                            if (!animation.Enabled)
                            {
                                state = 5;
                                // offs is the overshoot, 80 in that case (282 - 202).
                                offs = stopValue - virtualReel.SpinPosition;
                                animation.Start(TimeSpan.FromMilliseconds(120), -1);
                            }
                            break;
                        case 5:
                            animation.Update(gameTime);
                            if (!animation.Enabled)
                            {
                                state = 15;
                            }
                            speed = 0;
                            // Sets the displacement from stopValue to offs scaled by the
                            // animation's Position on every frame of this phase.
                            virtualReel.SpinPosition = stopValue - (int)Math.Round(offs * animation.Position);
                            break;                     
                        case 15:
                            // Final state: clearing both flags makes IsSpinning false and ends all
                            // movement until the next Spin.
                            stopFlag = false;
                            spinningFlag = false;
                            breakFlag = false;
                            virtualReel.SpinPosition = stopValue;
                            stopped = true;
                            speed = 0;
                            break;
                    }
                    // stop event
                    if (!stopEventTriggered)
                    {
                        stopEventTriggered = true;
                        if (OnStop != null)
                            OnStop(this, EventArgs.Empty);
                    }
                }
                // determine the end of the spin 
                if (distance <= 0 && state == -1)
                {
                    // Snapping drops any excess from the last 60 px step. Speed is zeroed first,
                    // so the subtraction after it leaves the position unchanged.
                    virtualReel.SpinPosition = stopValue;
                    stopFlag = true;
                    spinningFlag = false;
                    speed = 0;
                    blur = false;
                    virtualReel.SpinPosition -= speed;
                   // transit from spin
                    if (!stopped && !slotMachine.Stopped)
                    {
                        if (lineIndex == 0)
                        {
                            manager.SoundManager.PlaySound("reelstop", false);
                        }
                        else
                        {
                            manager.SoundManager.PlaySound("reelstop" + lineIndex.ToString(), false);
                        }
                    }
                    // next state
                    state = 0;
                }
                else
                {
                    // Distance and position shrink by the same step. During stop states 0 and 2
                    // this step produces the overshoot.
                    distance -= speed;
                    virtualReel.SpinPosition -= speed;
                    // check the highest overflow
                    if (virtualReel.SpinPosition < 0)
                    {
                        virtualReel.SpinPosition = (virtualReel.SlotCount - ReelInfo.ReelCount) * ReelInfo.Height - Math.Abs(virtualReel.SpinPosition);
                    }
                }
            }
            // The win animation updates every frame, spinning or not.
            winAnimation.Update(gameTime);
            // base
            base.Update(gameTime);

        }
        #endregion
        #region Animate
        public void Animate(bool directWin)
        {
            // do not animate "no win"
            if (stops[0] != (int)SlotSymbol.Blank)
            {
                winAnimation.DirectWin = directWin;
                winAnimation.Enabled = true;
            }
        }
        #endregion
        #region Draw
        /// <summary>
        /// Draws the set on screen.
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch.</param>
        public override void Draw(SpriteBatch spriteBatch)
        {
            // Covers all ReelCount rows at the widget position.
            Rectangle destRect = new Rectangle((int)Position.X, (int)Position.Y, ReelInfo.Width, ReelInfo.Height * ReelInfo.ReelCount);
            // spinning or fading
            if ((spinningFlag || stopFlag) && !breakFlag)
            {
                // During scrolling and every stop phase, the moving strip is drawn with the
                // current blur and speed.
                virtualReel.Draw(spriteBatch, destRect, blur, FadeColor, speed, spinEnd);
            }
            else
            {
                bool plainDraw;
                bool animatedSet = false;

                for (int i = 0; i < ReelInfo.ReelCount; i++)
                {
                    if (animated[i])
                    {
                        animatedSet = true;
                        break;
                    }
                }

                // draw set when stopped (no animation whatsoever), draw animation when running
                if (!animatedSet)
                    plainDraw = true;
                else
                    plainDraw = false;

                // spinning was not interrupted and set is still animating
                if (animatedSet && virtualReel.SpinPosition == stopValue && !breakFlag)
                {
                    plainDraw = true;
                }

                

                if (plainDraw)
                {
                    Vector2 pos = Position;
                    // odd symbol position
                    if (stops[0] == (int)SlotSymbol.Blank)
                    {
                        // display bottom of first
                        int value = slots[1];
                        Texture2D tex = slotMachine.sheetMain.Texture;
                        Rectangle sr = slotMachine.sheetMain.SourceRectangle(value);
                        sr.Y += ReelInfo.Height / 2;
                        sr.Height -= ReelInfo.Height / 2;
                        spriteBatch.Draw(tex, pos, sr, FadeColor);
                        // display top of second
                        value = slots[2];
                        pos += new Vector2(0, ReelInfo.Height / 2);
                        sr = slotMachine.sheetMain.SourceRectangle(value);
                        
                        sr.Height -= ReelInfo.Height / 2;

                            
                        spriteBatch.Draw(tex, pos, sr, FadeColor);
                    }
                    // normal symbol position
                    else
                    {
                        // display
                        for (int i = 0; i < ReelInfo.ReelCount; i++)
                        {

                            
                            if (!animated[i])
                            {
                                Texture2D tex;
                                int value = stops[i];
                                tex = slotMachine.sheetMain.Texture;
                                Rectangle sr = slotMachine.sheetMain.SourceRectangle(stops[i]);
                                spriteBatch.Draw(tex, pos, sr, FadeColor);

                                // The cover is drawn into the batch already begun for Draw, hence
                                // batchDraw false.
                                if (!light[i])
                                {
                                    DrawLight(spriteBatch, i, false);
                                }

                                // The win animation is moved to each drawn row and given that
                                // row's symbol.
                                winAnimation.Position = pos;

                                winAnimation.Symbol = (SlotSymbol)value;
                                winAnimation.Draw(spriteBatch);
                            }
                            pos.Y += ReelInfo.Height;
                        }
                    }
                    

                }
                else // animate
                {
                    // Animated rows with the reel away from its stop position fall back to the
                    // reel view, without blur.
                    virtualReel.Draw(spriteBatch, destRect, false, FadeColor, speed, spinEnd);
                }
              
            }
            // base
            base.Draw(spriteBatch);
        }
        #endregion
        #region Draw overlay
        /// <summary>
        /// Draw overlay - not used
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch</param>
        public void DrawOverlay(SpriteBatch spriteBatch)
        {                        
        }
        #endregion
        #region Initialize
        /// <summary>
        /// Fills the strip from slotMachine.PARSheet, so the parent must provide it by now.
        /// </summary>
        public override void Initialize()
        {                      
            GenerateSlots();
        }
        #endregion
        #region Copy to matrix
        /// <summary>
        /// Writes this line's stops and reelIndex into matrix row lineIndex.
        /// </summary>
        public void CopyTo(SlotMatrix matrix)
        {
            for (int i = 0; i < ReelInfo.ReelCount; i++)
            {
                matrix.SetValues(lineIndex, i, (SlotSymbol)stops[i]);
            }
            matrix.ReelIndex[lineIndex] = reelIndex;
        }
        #endregion
        #region Copy from matrix
        /// <summary>
        /// Restores stops from a saved matrix and rebuilds the strip. GenerateStripe may change
        /// reelIndex, but that value is then replaced by the matrix's ReelIndex.
        /// </summary>
        public void CopyFrom(SlotMatrix matrix)
        {
            for (int i = 0; i < ReelInfo.ReelCount; i++)
            {
                stops[i] = (int)matrix.GetValues(lineIndex, i);
            }
            int[] tmpSlots = new int[virtualReel.SlotCount];
            slotMachine.PARSheet.GenerateStripe(tmpSlots, LineIndex, ReelInfo.ReelCount, ref reelIndex);
            reelIndex = matrix.ReelIndex[lineIndex];
            // Copies only as many entries as slots holds.
            for (int i = slots.GetLowerBound(0); i <= slots.GetUpperBound(0); i++)
            {
                slots[i] = tmpSlots[i];
            }
            int row = ReelInfo.ReelCount + 1;
            int j=0;
            // With one row the loop runs once: slots[SlotCount - 2] = stops[0].
            while (row >= 2)
            {
                slots[virtualReel.SlotCount - row] = stops[j];
                row--;
                j++;
            }
            virtualReel.SetSlots(slots);
            // Parks the reel at Height * (SlotCount - 1), e.g. 2538 px for a 10-slot strip.
            virtualReel.SpinPosition = ReelInfo.Height * (virtualReel.SlotCount - ReelInfo.ReelCount);
        }
        #endregion
        #region Added to manager
        public override void AddedToManager()
        {
            base.AddedToManager();
        }
        #endregion
        #region Removed from manager
        public override void RemovedFromManager()
        {
            base.RemovedFromManager();
        }
        #endregion
        #region Switch light
        public void SwitchLight(int index, bool value)
        {
            light[index] = value;
        }
        #endregion
        #region Draw light        
        /// <summary>
        /// With batchDraw true the draw gets its own Begin/End, with End in finally so the batch is
        /// closed even if Draw throws; pass false inside an open batch.
        /// </summary>
        public void DrawLight(SpriteBatch batch, int slot, bool batchDraw)
        {
            if (batchDraw)
            {
                batch.Begin();
            }
            try
            {
                // destination
                Rectangle destRect = new Rectangle((int)Position.X, (int)Position.Y + slot * ReelInfo.Height, ReelInfo.Width, ReelInfo.Height);
                // Covers one row's rectangle with the loaded texture tinted black at 0.4.
                batch.Draw(textureLight, destRect, Color.Black * 0.4f);
            }
            finally
            {
                if (batchDraw)
                {
                    batch.End();
                }
            }
        }
        #endregion
        #region Generate slot symbols
        protected void GenerateSlots()
        {
            // Fills slots from the PARSheet, then takes stops[0] from slots[SlotCount - 3]. That
            // is the slot the reel shows at its starting SpinPosition, so the still and moving
            // views agree.
            slotMachine.PARSheet.GenerateStripe(slots, LineIndex, ReelInfo.ReelCount, ref reelIndex);
            int i = ReelInfo.ReelCount + 2;
            for (int j = stops.GetLowerBound(0); j <= stops.GetUpperBound(0); j++)
            {
                stops[j] = slots[virtualReel.SlotCount - i];
                i--;

            }

            virtualReel.SetSlots(slots);

        }
        #endregion
        #region Restore symbol
        public void Restore(SlotMatrix matrix)
        {
            // GetSlots returns the reel's own array, so these writes land in it before SetSlots
            // copies it onto itself.
            int[] reelSlots = virtualReel.GetSlots;
            reelSlots[virtualReel.SlotCount - 5] = (int)matrix.GetValues(lineIndex, 0);
            reelSlots[virtualReel.SlotCount - 4] = (int)matrix.GetValues(lineIndex, 1);
            reelSlots[virtualReel.SlotCount - 3] = (int)matrix.GetValues(lineIndex, 2);
            reelSlots[virtualReel.SlotCount - 2] = (int)matrix.GetValues(lineIndex, 0);
            virtualReel.SetSlots(reelSlots);
           
            stops[0] = (int)matrix.GetValues(lineIndex, 0);
            stops[1] = (int)matrix.GetValues(lineIndex, 1);
            stops[2] = (int)matrix.GetValues(lineIndex, 2);
        }
        #endregion
        #region Switch animate
        public void SetAnimation(int index, bool value)
        {
            // Read by Draw to choose between the still view and the reel view.
            animated[index] = value;
        }
        #endregion
        #region Spin
        public void Spin(SlotMatrix matrix, int order)
        {
            // For one row the strip gets 4 + order * 2 + 6 slots, e.g. 10 for order 0 and 12 for
            // order 1. A higher order gives a longer strip and a longer scroll.
            virtualReel.Init(4 * ReelInfo.ReelCount + order * (ReelInfo.ReelCount + 1) + 6);
            slots = new int[virtualReel.SlotCount];
           for (int i = 0; i < ReelInfo.ReelCount; i++)
           {
               stops[i] = (int)matrix.GetValues(LineIndex, i);
           }

                        // generate stops and slot symbols
            int[] tmpSlots = new int[virtualReel.SlotCount];
            // Starts one below the stored index; GenerateStripe receives it by reference.
            reelIndex = slotMachine.StopValues.ReelIndex[lineIndex] - 1;
            slotMachine.PARSheet.GenerateStripe(tmpSlots, LineIndex, ReelInfo.ReelCount, ref reelIndex);
                        for (int i = slots.GetLowerBound(0); i <= slots.GetUpperBound(0); i++)
                        {
                            slots[i] = tmpSlots[i];
                        }

            if (stops[0] != (int)SlotSymbol.Blank)
            {
                // SpinPosition 282 puts slot 2 at the top of the window, so the result symbol is
                // what the reel shows when it reaches stopValue.
                slots[2] = stops[0];
            }

            spinningFlag = true;
            stopFlag = false;
            virtualReel.SetSlots(slots);               
            // Starting at Height * (SlotCount - 4) shows slots[SlotCount - 3] on top, e.g. 1692 px
            // on a 10-slot strip shows slots[7].
            virtualReel.SpinPosition = ReelInfo.Height * (virtualReel.SlotCount - (ReelInfo.ReelCount + 3));
            // The target is 282 for one row, or 141 when the first stop is Blank.
            stopValue = ReelInfo.ReelCount * ReelInfo.Height;
            if (stops[0] == (int)SlotSymbol.Blank)
            {
                stopValue -= ReelInfo.Height / 2;
            }
            // E.g. 1692 - 282 = 1410 px. At 60 px per Update, distance turns negative on the 24th
            // frame and the stop is detected on the 25th.
            distance = virtualReel.SpinPosition - stopValue;
            speed = 60;
            stopEventTriggered = false;
            stopped = false;
            // effects
            blur = true;
            state = -1;
            spinEnd = false;
            // stop win animation
            winAnimation.Enabled = false;
        }
        #endregion        
        #region Stop
        public void Stop()
        {
            // Only skips the rest of the scroll; zeroing distance makes the next Update begin the
            // stop sequence. During the stop phases this does nothing.
            if (spinningFlag)
            {
                virtualReel.SpinPosition = stopValue;
                distance = 0;
            }

        }
        #endregion
    }
}
