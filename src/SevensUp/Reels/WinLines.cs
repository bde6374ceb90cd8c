/*
 * A widget that plays the win-line presentation after a spin. PlayAnimation picks the WinLine
 * items whose pay line won, starts the win music, and arms the finish and sound timers. Update
 * then steps through those lines on the shared "winline_duration" timer, showing one line at a
 * time and raising OnWinLineAnimation for each. It makes one fast pass, then enters a slower loop
 * and raises OnAnimationStartLoop. When the finish timer fires, or an abort's wait has elapsed, it
 * raises OnAnimationFinished once per play. All timing goes through named timers on the manager's
 * timer controller, so the constructor must register them before any play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using RENNONEX.Core.Widgets;
using RENNONEX.Core.LeftRight;
using RENNONEX.Core.Slider;
using RENNONEX.Core.Timer;
using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;

using RENNONEX.Core.Font;
using SevensUp.Logic;


namespace SevensUp.Reels
{
    public class WinLines : Widget
    {
        private List<WinLine> items;
        private List<WinLine> drawList;
        
        private Slotmachine slotmachine;

        private List<PayLine> winLines;
        private PayLines payLines;
        
        private bool active;
        private bool loop;
        private bool noLooping;
        private bool summary;
        private bool finished;
        private bool aborted;
        private bool abortFinished;

        private SevensUp.Objects.SlotAnimations slotAnimator;

        protected ITimerController Timers
        {
            get
            {
                return this.manager.Timer;
            }
        }

        private int lineIndex;
        private const string timerName = "winline_duration";
        private const string timerFinished = "winline_finished";
        private const string timerSound = "winline_sound";

        private WinSound winSound;
        internal Slotmachine slotMachine;
        
        internal Texture2D textureLight;

        public bool Feature { get; set; }

        private bool isLoading;

        internal DepthStencilState stencilMask;
        internal DepthStencilState stencilTexture;

        public WinLines(IWidgetManager manager, IWidget parent, PayLines payLines, SevensUp.Objects.SlotAnimations slotAnimator, Slotmachine slotmachine)
            : base(manager, parent)
        {
            this.slotAnimator = slotAnimator;
            this.slotMachine = slotmachine;

            this.items = new List<WinLine>();
            this.drawList = new List<WinLine>();
            this.payLines = payLines;
            // This is the parent cast to Slotmachine, separate from the slotMachine argument. A
            // parent of any other type throws InvalidCastException here.
            this.slotmachine = (Slotmachine)parent;

            // The durations given here are placeholders. Every start below passes an explicit
            // duration.
            this.Timers.AddTimer(timerName, TimeSpan.FromSeconds(1));
            this.Timers.AddTimer(timerFinished, TimeSpan.Zero);
            this.Timers.AddTimer("abort_wait", TimeSpan.FromMilliseconds(400));
            this.Timers.AddTimer(timerSound, TimeSpan.Zero);

            // One hidden WinLine per pay line, in pay-line order, so PlayAnimation can select
            // items[i] for pay line i.
            InitWinLines(payLines, slotmachine.SlotLines);

            this.winSound = new WinSound(manager);
            this.winSound.OnPlayFinal += winSound_OnPlayFinal;

            // Content loads only through StartLoading, which is why LoadContent is empty.
            this.ManualLoading = true;
        }
       
        private void winSound_OnPlayFinal(object sender, EventArgs e)
        {
            if (OnPlayWin != null)
            {
                OnPlayWin(this, EventArgs.Empty);
            }
        }

        double winsound_duration = 0.0;

        public event EventHandler OnPlayWin;

        public override void Update(GameTime gameTime)
        {
            // Nothing updates, not even the base widget, while the win sound is loading.
            if (isLoading)
            {
                return;
            }
            if (this.active)
            {
                foreach (var winLine in drawList)
                {
                    winLine.Update(gameTime);
                }

                this.winSound.Update(gameTime);

                // The finish branch runs until abortFinished is set. Until abort_wait checks true
                // it returns early, which also halts line stepping.
                if (this.Timers.CheckTimerState(timerFinished) || this.aborted)
                {
                    if (this.abortFinished == false)
                    {
                        if (this.Timers.CheckTimer("abort_wait") == false)
                        {
                            return;
                        }

                        if (this.aborted)
                        {
                            // The finish timer's state is set on abort so later updates still see
                            // the animation as finished after aborted is cleared.
                            this.Timers.SetTimerState(timerFinished);
                        }
                        
                        this.Timers.StopTimer(timerSound);
                        this.DoAnimationFinished();
                        this.aborted = false;
                        this.abortFinished = true;
                        return;
                    }
                }

                // When the music's play time has elapsed, StopWinSound ends the loop and plays the
                // stop jingle. An abort already stopped the sound in AbortAnimation.
                if (this.Timers.CheckTimerState(timerSound) && this.aborted == false)
                {
                    this.winSound.StopWinSound();
                }

                if (this.Timers.CheckTimer(timerName))
                {
                    // With noLooping set, stepping halts as soon as the loop phase is reached.
                    if (this.loop && this.noLooping)
                    {
                        return;
                    }

                    // Stop Playing last Win Animation
                    if ((this.lineIndex - 1) >= 0)
                    {
                        this.drawList[this.lineIndex - 1].Stop();
                    }

                    // Move along index for animation
                    this.lineIndex++;

                    if (this.loop)
                    {
                        // In the loop phase the index wraps to -1, so no line is started on this
                        // tick.
                        if (this.lineIndex >= this.drawList.Count)
                        {
                            this.lineIndex = -1;
                        }
                    }
                    // The end of the first pass switches to the loop phase and raises
                    // OnAnimationStartLoop.
                    if (this.lineIndex >= this.drawList.Count)
                    {
                        this.lineIndex = -1;
                        this.loop = true;
                        DoAnimationStartLoop();
                    }


                    if (this.active && this.lineIndex >= 0)
                    {
                        // In the loop phase a single won line is not replayed. Only multi-line
                        // wins cycle.
                        if (this.drawList.Count > 1 || this.loop == false)
                        {
                            this.drawList[this.lineIndex].Start();
                            UpdateAnimation(this.lineIndex);
                        }
                    }
                }
            }

            base.Update(gameTime);
        }

        public override void LoadContent(ContentManager content)
        {            
        }

        public override void UnLoadContent()
        {
            winSound.UnloadContent();

            base.UnLoadContent();
        }

        public void UpdateWinLines(PayLines payLines, List<SlotLine> slotLines)
        {
            InitWinLines(payLines, slotLines);
        }

        #region PlayAnimation

        protected void InitWinLines(PayLines payLines, List<SlotLine> slotLines)
        {
            this.items.Clear();

            for (int i = 0; i < payLines.Count; i++)
            {
                var item = new WinLine(this.manager, this, this, payLines[i], payLines, slotLines);
                item.Visible = false;
                this.items.Add(item);
            }            
        }

        public void PlayAnimation()
        {            
            // Calls while a presentation is running are ignored. StopAnimation must clear active
            // first.
            if (this.active == false)
            {
                // UpdateAnimation reads winLines by drawList position. GetWinLines must therefore
                // return the won lines in the same order as the LineWon scan below.
                this.winLines = this.payLines.GetWinLines();
                this.drawList.Clear();
                
                for (int i = 0; i < this.payLines.Count; i++)
                {
                    if (this.payLines[i].LineWon)
                    {
                        this.drawList.Add(this.items[i]);
                    }
                }

                this.lineIndex = -1;
                this.active = true;
                this.loop = false;
                Visible = true;
                noLooping = false;
                summary = false;
                finished = false;
                aborted = false;
                abortFinished = false;

                PlayWinLineSound();
            }
        }        

        public void StopAnimation()
        {
            this.active = false;
            this.manager.Timer.StopTimer(timerName);

            for (int i = 0; i < this.drawList.Count; i++)
            {              
                // Lines already transitioning off are left to finish their transition.
                if (this.drawList[i].Visible && this.drawList[i].State != WidgetState.TransitionOff)
                {
                    this.drawList[i].Visible = false;
                }                
            }

            this.drawList.Clear();
            // Unloading releases the win-sound music, so StartLoading must run again before the
            // next play.
            this.UnLoadContent();
        }

        public void AbortAnimation(bool autostart)
        {
            if (active == true)
            {                
               // StopWinSound does nothing once the sound is stopped. A second abort or the sound
               // timer will not replay the stop jingle.
               winSound.StopWinSound();
                       

                aborted = true;
                abortFinished = false;

                if (autostart)
                {
                    // Without autostart, the finish branch in Update waits for abort_wait to be
                    // started elsewhere.
                    Timers.StartTimer("abort_wait");
                }

                if (summary == true)
                {
                    Timers.StopTimer(timerName);
                }
            }
        }

        #endregion #PlayAnimation
        
        #region WinLine Events

        public event EventHandler<WinLineEventArgs> OnWinLineAnimation;
        public event EventHandler OnAnimationFinished;
        public event EventHandler OnAnimationStartLoop;       

        #endregion
        #region Getter Setter

        public void StartLoading()
        {
            // This runs synchronously on the caller's thread, so isLoading is true only for the
            // duration of this call.
            ThreadLoadingContent();            
        }

        protected void ThreadLoadingContent()
        {            
            isLoading = true;
            ContentManager Content = manager.ContentByName("winanimation");        


            // This passes a win count of 5 and enables the win-alert sounds.
            winSound.LoadContent(Content, 5, true,1);
            isLoading = false;
        }

        /// <summary>
        /// Show indexes this array by item position, so it covers up to 11 pay lines.
        /// </summary>
        private bool[] saveValues = new bool[11];
        public void Show(bool value)
        {
            for (int i = 0; i < items.Count; i++)
            {
                // Hiding records each line's visibility. Showing restores only those that were
                // visible. Setting active also pauses or resumes stepping in Update.
                if (value == false)
                {
                    saveValues[i] = items[i].Visible;                
                    items[i].Visible = false;
                }
                else if (saveValues[i] == true)
                {
                    items[i].Visible = true;
                }
            }

            active = value;
        }

        #endregion
        
        #region Internal Functions

        /// <summary>
        /// Callers pass lineIndex, and the loop compares against lineIndex. All other lines are
        /// hidden before the current one is shown.
        /// </summary>
        protected void UpdateAnimation(int index)
        {
            for (int i = 0; i < drawList.Count; i++)
            {
                if (i != this.lineIndex)
                {
                    if (drawList[i].Visible)
                    {
                        drawList[i].Visible = false;
                    }
                }
            }
            
            drawList[index].Visible = true;
            DoOnWinLineAnimation(winLines[index]);

            // With three won lines, the first pass waits 285 ms, 285 ms, then 600 ms on the last
            // line. Every loop step after that waits 1000 ms.
            if (this.loop == false)
            {               
                if (this.lineIndex == this.drawList.Count - 1)
                {
                    this.Timers.StartTimer(timerName, TimeSpan.FromMilliseconds(600));
                }
                else
                {
                    this.Timers.StartTimer(timerName, TimeSpan.FromMilliseconds(285));
                }
            }
            else
            {
                this.Timers.StartTimer(timerName, TimeSpan.FromMilliseconds(1000));
            }
        }

        #endregion
        
        #region Dispatcher
        protected void DoOnWinLineAnimation(PayLine payLine)
        {
            if (this.OnWinLineAnimation != null)
            {
                // Listeners get the pay line plus whether the loop phase has started and whether
                // the finish event has already fired.
                this.OnWinLineAnimation(this, new WinLineEventArgs(payLine, loop, finished));
            }
        }

        protected void DoAnimationFinished()
        {
            this.finished = true;
            if (this.OnAnimationFinished != null)
            {
                this.OnAnimationFinished(this, EventArgs.Empty);
            }
        }

        protected void DoAnimationStartLoop()
        {
            if (this.OnAnimationStartLoop != null)
            {
                this.OnAnimationStartLoop(this, EventArgs.Empty);
            }
        }
        #endregion  

        #region Sound

        public void PlayWinLineSound()
        {
            // PlayWinSound returns a fixed 13278 ms. The sound timer therefore stops the music at
            // 13278 ms, and the finish timer fires 600 ms later at 13878 ms.
            winsound_duration = winSound.PlayWinSound();

            // Start Timers to stop Sound after it has played.
            Timers.StartTimer(timerFinished, TimeSpan.FromMilliseconds(winsound_duration + 600));
            Timers.StartTimer(timerSound, TimeSpan.FromMilliseconds(winsound_duration));
        }
        #endregion
    }
}
