/*
 * Blinks one pay line: once started, a 300 ms timer flips a visibility flag each time it runs out,
 * and Stop halts the timer and leaves the flag off. The widget keeps references to its pay line,
 * the whole pay-line set, the reels and the WinLines collection that owns it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Extensions;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Math;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;
using SevensUp.Core.Interfaces;
using SevensUp.Logic;
using SevensUp.Objects;
using SpriteSheetRuntime;

namespace SevensUp.Reels
{
    public class WinLine : Widget
    {
        private static int[] borderMap = new int[] { 0, 0, 0, 1, 2, 3, 3, 1, 2, 1 };

        public PayLine PayLine
        {
            get
            {
                return line;
            }
        }

        private PayLine line;

        private PayLines lines;

        private List<SlotLine> slotLines;

        /// <summary>
        /// Restarted from Update each time it stops, which sets the flip period.
        /// </summary>
        private SimpleTimer timer = new SimpleTimer();

        private WinLines winlines;

        private bool started;
        private bool visstate = true;

        private TimeSpan interval = TimeSpan.FromMilliseconds(300);

        public WinLine(IWidgetManager manager, IWidget parent,WinLines winlines,PayLine line,PayLines lines, List<SlotLine> slotLines)
            : base(manager, parent)
        {
            this.slotLines = slotLines;
            this.line = line;
            this.lines = lines;
            this.winlines = winlines;
        }

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            base.UnLoadContent();
        }

        /// <summary>
        /// Only while started: once the timer is no longer enabled, visstate is toggled and the
        /// timer restarted, so the flag alternates every 300 ms; started at 0 ms, it turns false
        /// near 300 ms and true again near 600 ms.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (started)
            {
                timer.Update(gameTime);

                if (!timer.Enabled)
                {
                    visstate = !visstate;
                    timer.Start(interval);
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Has no effect if already started, so repeated calls do not reset the phase; a fresh
        /// start always begins with the line shown.
        /// </summary>
        public void Start()
        {
            if (!started)
            {
                started = true;
                visstate = true;
                timer.Start(interval);
            }
        }

        /// <summary>
        /// Has no effect unless started; afterwards the flag stays off.
        /// </summary>
        public void Stop()
        {
            if (started)
            {
                started = false;
                visstate = false;
                timer.Stop();
            }
        }
    }
}
