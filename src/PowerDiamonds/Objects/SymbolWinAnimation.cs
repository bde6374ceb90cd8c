/*
 * Highlights a winning symbol by drawing it from a base sheet and laying a highlight sheet over
 * it, whose opacity follows a timed animation. A small state machine driven from Update cycles the
 * overlay: a 200 ms run started with 1, a 100 ms pause, and a 200 ms run started with -1, about
 * 500 ms per cycle. Enabling starts the cycle at state 0. Disabling stops both timers and parks
 * the state at -1.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Animation;
using Microsoft.Xna.Framework.Content;
using PowerDiamonds.Logic;
using PowerDiamonds.Objects;
using PowerDiamonds.Reels;
using SpriteSheetRuntime;
using RENNONEX.Core.Timer;
using RENNONEX.Core;
using RENNONEX.Core.SpriteBatchExt;

namespace PowerDiamonds.Objects
{
    public class SymbolWinAnimation : SlotAnimation
    {
        private SpriteSheet textureSymbol;
        private SpriteSheet textureSymbolHigh;

        private TimeBasedAnimation ani = new TimeBasedAnimation();
        private SimpleTimer timer = new SimpleTimer();
        /// <summary>
        /// The states are -1 idle, 0 first run, 1 pause and 2 second run.
        /// </summary>
        private int _state = -1;

        private SlotSymbol symbol;
        private Rectangle sheetRect;

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                // Unlike the base setter, this part runs on every assignment, so setting true
                // again restarts the cycle even when already enabled.
                base.Enabled = value;

                if (value == true)
                {
                    _state = 0;                    
                    ani.Start(TimeSpan.FromMilliseconds(200), 1);
                }
                else
                {
                    _state = -1;
                    ani.Stop();
                    timer.Stop();
                }
            }
        }

        /// <summary>
        /// Fixed at 15 frames; the base class's frame index is not used for drawing here.
        /// </summary>
        public SymbolWinAnimation(SlotSymbol symbol) : base(15, SlotAnimationType.None)
        {
            this.symbol = symbol;
            this.sheetRect = new Rectangle(0, (int)symbol * ReelInfo.Height, ReelInfo.Width, ReelInfo.Height);
        }

        public override void LoadContent(ContentManager content)
        {
            textureSymbol = content.Load<SpriteSheet>("Games/Space/Symbols/symbols");
            textureSymbolHigh = content.Load<SpriteSheet>("Games/Space/Symbols/symbols_hot");
        }

        public override void ReleaseContent()
        {
            textureSymbol = null;
            textureSymbolHigh = null;
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, float scale, bool batch)
        {           
                        
                // There is no Enabled check, so the symbol is drawn whenever Draw is called. Each
                // layer gets its own Begin and End when batch is set.
                if (batch)
                    spriteBatch.Begin();
                try
                {
                spriteBatch.Draw(textureSymbol.Texture,
                                 drawPosition,
                                 textureSymbol.SourceRectangle((int)symbol),
                                 Color.White);
                }
                finally
                {
                    if (batch)
                        spriteBatch.End();
                }

                if (batch)
                    spriteBatch.Begin();
                try
                {
                // The highlight sheet is indexed one below the base sheet for the same symbol. Its
                // opacity is white scaled by ani.Position.
                spriteBatch.Draw(textureSymbolHigh.Texture, 
                                 drawPosition, 
                                 textureSymbolHigh.SourceRectangle((int)symbol - 1), 
                                 Color.White * ani.Position);
                }
                finally
                {
                    if (batch)
                        spriteBatch.End();
                }
        }

        public override void Update(GameTime gameTime)
        {
            // The base Update runs first and can clear Enabled when a non-looping pass ends, which
            // skips the switch.
            base.Update(gameTime);

            if (Enabled)
            {
                switch (_state)
                {
                    //in
                    case 0:
                        ani.Update(gameTime);

                        // When the first run ends, wait 100 ms before the second.
                        if (!ani.Enabled)
                        {
                            _state = 1;
                            timer.Start(TimeSpan.FromMilliseconds(100));
                        }

                        break;

                    //wait
                    case 1:
                        timer.Update(gameTime);

                        if (!timer.Enabled)
                        {
                            _state = 2;
                            // Starts the second 200 ms run with -1.
                            ani.Start(TimeSpan.FromMilliseconds(200), -1);
                        }

                        break;

                    //loop
                    case 2:
                        ani.Update(gameTime);

                        if (!ani.Enabled)
                        {
                            // Restarts with 1 and goes back to state 0, so the cycle repeats for
                            // as long as the animation is enabled.
                            ani.Start(TimeSpan.FromMilliseconds(200), 1);
                            _state = 0;
                        }

                        break;
                }

            }
        }
    }
}
