/*
 * Runs a five-reel, three-row slot machine as a per-frame state machine. Start draws new stop
 * values, works out the winnings on a transformed copy and moves the state from Ready to Starting.
 * Update then starts the reels and, once every reel has stopped, polls several gates in turn:
 * feature content loaded on a thread-pool thread, the diamond transform, and win animations loaded
 * on another pool thread. It then waits on a named timer and either plays the win-line animation
 * or returns to Ready. The worker threads and the game loop share volatile flags, and external
 * code follows progress through the events. LinePositions maps one-based win-line numbers to fixed
 * screen positions.
 */
namespace PowerDiamonds.Reels
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;
    using RENNONEX.Core.Widgets;
    using Microsoft.Xna.Framework.Input.Touch;
    using System.Threading;
    using SpriteSheetRuntime;
    using PowerDiamonds.Objects;
    using RENNONEX.Core.SpriteBatchExt;
    using Microsoft.Xna.Framework.Input;
    using PowerDiamonds.Logic;
    using PowerDiamonds.Core.Particles;
    using GlowParticles = RENNONEX.Core.Particles.GlowParticles;

    /// <summary>
    /// This widget represents the slot machine with the spinning reels
    /// </summary>
    public class Slotmachine : Widget
    {
        /// <summary>
        /// Determines if the game is transforming the symbols to diamond
        /// </summary>
        public bool Transforming
        {
            get { return transforming; }
        }

        Texture2D gameBoard = null;
        /// <summary>
        /// Loaded in LoadContent and set back to null in UnLoadContent; internal, so other classes
        /// in the assembly read it directly.
        /// </summary>
        internal SpriteSheetRuntime.SpriteSheet sheetSymbols = null;
        List<SlotLine> slotLines = null;
        /// <summary>
        /// Result matrix for the current spin, generated in Start; the reels read it in
        /// StartSlotsSpinning, and its Feature and IsLocked values drive the respin logic.
        /// </summary>
        SlotMatrix stopValues = null;
        /// <summary>
        /// Receives a copy of the previous spin's values in Start, just before Generate overwrites
        /// stopValues.
        /// </summary>
        SlotMatrix oldStopValues = null;
        PayLines payLines = null;
        /// <summary>
        /// Indexed [reel, row], 5 by 3, and filled by payLines.ToSlotMap in every Start.
        /// </summary>
        int[,] animationMap = null;
        /// <summary>
        /// Moves Ready, Starting, Spinning, Finished, Animation and back to Ready; Start only acts
        /// in Ready, and Stop only acts in Spinning.
        /// </summary>
        SlotMachineState slotState = SlotMachineState.Ready;
        WinLines winLines;
        WinLinePoints winLinePoints;
        WinLineInfo winLineInfo;
        /// <summary>
        /// Copied from payLines.WinAlert when the Finished stage triggers; it gates the
        /// animation_wait delay in Update and the particle effects in winLines_OnPlayWin.
        /// </summary>
        bool winalert = false;

        /// <summary>
        /// Set once the win-line animation has been started for this spin, so Update starts it only
        /// once; Start clears it.
        /// </summary>
        volatile bool animationStarted = false;
        AnimationPlayer aniPlayer;
        SlotAnimations slotAnimations;
        SlotAnimationsOverlay slotAnimationsOverlay;
        bool stopped = false;
        /// <summary>
        /// True while ThreadLoadContent runs on a pool thread; Update skips updating the children
        /// that thread is filling, and the loading gate waits on it.
        /// </summary>
        volatile bool animationLoading = false;
        /// <summary>
        /// Set by LoadSlotAnimations and cleared by CheckLoadingWinAnimations once loading is done,
        /// so every spin goes through the load step again.
        /// </summary>
        volatile bool animationLoadingStarted = false;
        /// <summary>
        /// Set at the end of ThreadLoadContent; UnloadWinAnimations only unloads when it is true.
        /// </summary>
        volatile bool animationLoaded = false;
        bool winLineAnimation = false;

        Texture2D textureBlank;
        /// <summary>
        /// Frames to hold off before the win animations load; Start sets it to 3.
        /// </summary>
        int waitframes = 0;
        /// <summary>
        /// Makes sure Update stops the reel-run music only once per spin after all reels come to
        /// rest.
        /// </summary>
        bool reelrunstopped = false;
        /// <summary>
        /// Set by StartSlotAnimationByMap; StopSlotAnimation only tears down when it is true, then
        /// clears it.
        /// </summary>
        bool animationEnabled = false;
        /// <summary>
        /// Cleared by Start and set when the win lines raise OnPlayWin.
        /// </summary>
        bool canstop = false;

        /// <summary>
        /// Adds up wins across a chain of respins, because Start resets it only when the spin is
        /// not a respin.
        /// </summary>
        int totalWin = 0;
        bool transforming = false;
        /// <summary>
        /// True while LoadFeatureContentThread runs; paired with featureLoadingStarted, the same
        /// way the animation loading flags work.
        /// </summary>
        volatile bool featureLoading = false;
        volatile bool featureLoadingStarted = false;
        /// <summary>
        /// Set by CheckFeature when a feature result appears; it keeps totalWin, is passed to
        /// Generate, skips locked reels and picks the respin music, then StartSlotsSpinning clears
        /// it.
        /// </summary>
        bool respin = false;
        /// <summary>
        /// Goes up by one for each feature result and is reset to zero by StartSlotsSpinning once a
        /// spin's result has no feature.
        /// </summary>
        int respinCount = 0;

        CoinParticles coins = null;
        GlowParticles glows = null;
        ParticleFireWorks fireworks = null;

        /// <summary>
        /// Returns a list of the available slot lines
        /// </summary>
        public List<SlotLine> SlotLines
        {
            get { return slotLines; }
        }

        /// <summary>
        /// Determines if the WinLineInfo is visible or not
        /// </summary>
        public bool WinLineInfoVisible
        {
            get { return winLineInfo.Visible; }
            // Showing first tears down any slot animation and stops the win lines, then loads
            // content from the "winlineinfo" manager before a 100 ms fade-in; hiding only fades
            // out, without unloading.
            set
            {
                if (winLineInfo.Visible != value)
                {
                    if (value == true)
                    {
                        // stop animation if exists
                         StopSlotAnimation();
                        // now show winlineinfo
                         winLineInfo.ManualLoadContent(manager.ContentByName("winlineinfo"));
                         winLines.StopAnimation();
                         winLineInfo.FadeInTransition(TimeSpan.FromMilliseconds(100));
                    }
                    else
                    {
                        winLineInfo.FadeOutTransition(TimeSpan.FromMilliseconds(100));
                    }


                }
             }
        }

        /// <summary>
        /// Current instance of the paylines
        /// </summary>
        public PayLines PayLines
        {
            get { return payLines; }
        }

        public WinLinePoints WinLinePoints
        {
            get { return winLinePoints; }
        }

        /// <summary>
        /// Current player instance
        /// </summary>
        public RENNONEX.Objects.Player Player
        {
            get;
            set;
        }
        
        /// <summary>
        /// Returns if the slots has been stopped
        /// </summary>
        public bool Stopped
        {
            get { return stopped; }
        }

        /// <summary>
        /// Returns the current state of the slot machine
        /// </summary>
        public SlotMachineState SlotState
        {
            get { return slotState; }
        }

        public SlotAnimations SlotAnimations
        {
            get { return slotAnimations; }
        }

        public AnimationPlayer AnimationPlayer
        {
            get { return aniPlayer; }
        }

        public SlotMatrix StopValues
        {
            get { return stopValues; }
        }

        /// <summary>
        /// Initialized with 5 reels by 3 rows in Initialize and passed to stopValues.Generate on
        /// every Start.
        /// </summary>
        PARS parSheet = new PARS();

        public PARS PARSheet
        {
            get { return parSheet; }
        }

        public bool WinlineAnimation
        {
            get { return winLineAnimation; }
        }

        public Boolean CanStop
        {
            get { return canstop; }
        }

        public Int32 TotalWin
        {
            get { return totalWin; }
        }

        public CoinParticles Coins
        {
            get { return coins; }
        }

        public GlowParticles Glows
        {
            get { return glows; }
        }

        public ParticleFireWorks Fireworks
        {
            get { return fireworks; }
        }

        public Boolean Respin
        {
            get { return respin; }
        }

        public Int32 RespinCount
        {
            get { return respinCount; }
        }

        /// <summary>
        /// Occurs when a win line is animated.
        /// </summary>
        public event EventHandler<WinLineEventArgs> OnLineWin;
        public event EventHandler OnPlayLineFinal;
        /// <summary>
        /// Occurs when the win lines are presented
        /// </summary>
        public event EventHandler OnFinished;
        /// <summary>
        /// Occurs when the win lines start
        /// </summary>
        public event EventHandler OnWin;
        /// <summary>
        /// Occurs when the win lines start
        /// </summary>
        public event EventHandler OnStartWinning;
        /// <summary>
        /// Occurs when the win lines are finished and first loop
        /// has been gone
        /// </summary>
        public event EventHandler AfterWin;
        /// <summary>
        /// Occurs if the win alert animation happens
        /// </summary>
        public event EventHandler OnWinAlert;
        /// <summary>
        /// Occurs when the animation is stopped.
        /// </summary>
        public event EventHandler OnStopAnimation;
        /// <summary>
        /// Occurs when the animation starts.
        /// </summary>
        public event EventHandler OnAnimation;
        /// <summary>
        /// Occurs when the machine goes into a bonus feature.
        /// </summary>
        public event EventHandler OnFeature;

        /// <summary>
        /// Asset name used both to start and to stop the normal reel-run music; respins use the
        /// "respin" track instead.
        /// </summary>
        string reelrunAsset = "reelrun";

        /// <summary>
        /// Passed to winLines.AbortAnimation when a win animation is aborted.
        /// </summary>
        public bool AutoStart = false;
        /// <summary>
        /// Initializes a new instance of the SlotMachine class.
        /// </summary>
        /// <param name="manager">The game manager</param>
        /// <param name="parent">The parent widget</param>
        public Slotmachine(RENNONEX.Core.Interfaces.IWidgetManager manager, RENNONEX.Core.Interfaces.IWidget parent)
            : base(manager, parent)
        {
            // The list must exist before InitLines adds the reels, and before SlotAnimations
            // receives it.
            slotLines = new List<SlotLine>();
            InitLines();
            stopValues = new SlotMatrix();
            oldStopValues = new SlotMatrix();
            payLines = new PayLines();
            animationMap = new int[5, 3];
            // The children share the reel list and the pay lines, so these must be built in this
            // order: the player before the slot animations, and those before the overlay and win
            // lines.
            aniPlayer = new AnimationPlayer(manager, this);
            aniPlayer.Visible = true;
            slotAnimations = new SlotAnimations(manager, this, aniPlayer, slotLines, this);
            slotAnimations.Visible = true;
            slotAnimationsOverlay = new SlotAnimationsOverlay(manager, this, slotAnimations);
            slotAnimationsOverlay.Visible = true;
            winLines = new WinLines(manager, this, payLines, slotAnimations, this);
            winLines.Visible = false;
            // The win lines report their progress through these handlers, and this widget passes
            // it on through its own events.
            winLines.OnWinLineAnimation += new EventHandler<WinLineEventArgs>(DoOnWinLineAnimation);
            winLines.OnAnimationFinished += new EventHandler(DoOnWinLinesAnimationFinished);
            winLines.OnAnimationStartLoop += new EventHandler(DoOnWinLinesAnimationLoopStart);
            winLines.OnPlayWin += new EventHandler(winLines_OnPlayWin);
            winLineInfo = new WinLineInfo(manager, this);
            winLineInfo.Visible = false;
            winLinePoints = new WinLinePoints(manager, this);
            winLinePoints.Visible = false;

            // Particle effects start hidden; their content only loads in ThreadLoadContent when
            // the spin has a win alert.
            coins = new CoinParticles(manager, this);
            coins.Visible = false;
            glows = new GlowParticles(manager, this);
            glows.Visible = false;
            fireworks = new ParticleFireWorks(manager, this);
        }

        /// <summary>
        /// The particles start only for a win-alert spin, because only then did ThreadLoadContent
        /// load their content; after that, CanStop reports true until the next Start.
        /// </summary>
        private void winLines_OnPlayWin(object sender, EventArgs e)
        {
            if (winalert)
            {
                coins.Start();
                glows.Start();
                fireworks.StartWin();
            }
                
            if (OnPlayLineFinal != null)
            {
                OnPlayLineFinal.Invoke(this, EventArgs.Empty);
            }
            canstop = true;
        }

        /// <summary>
        /// Called to perform additional initialization after all widgets have been created.
        /// </summary>
        public override void Initialize()
        {
            // The named timers are registered here once; Update later starts them with its own
            // durations and polls them by name.
            PARSheet.Initialize(5, 3);

            manager.Timer.AddTimer("finished_wait", TimeSpan.FromMilliseconds(320));
            manager.Timer.AddTimer("animation_wait", TimeSpan.FromSeconds(2.0f));
            manager.Timer.AddTimer("animation_delay", TimeSpan.FromMilliseconds(500));
            foreach (SlotLine line in slotLines)
            {
                line.Initialize();
            }
            base.Initialize();
        } 

        /// <summary>
        /// Passes the respin indicator state to every reel.
        /// </summary>
        public void ShowRespin(bool value)
        {
            foreach (SlotLine line in slotLines)
            {
                line.ShowRespin(value);
            }
        }

        /// <summary>
        /// Load your graphics content.
        /// </summary>
        public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            // Reels and the animation player load after the symbol sheet; the win-line points load
            // on their own so they can be unloaded separately.
            sheetSymbols = content.Load<SpriteSheet>("Games/Fruits/Symbols/symbols");

            foreach (SlotLine line in slotLines)
            {
                line.LoadContent(content);
            }

            aniPlayer.LoadAll();

            textureBlank = content.Load<Texture2D>("Core/Textures/blank");
            gameBoard = content.Load<Texture2D>("Games/Fruits/Backgrounds/background");
            // load these wintextures separatly to unload them later
            winLinePoints.LoadContent(content);
            base.LoadContent(content);
        }

        /// <summary>
        /// Called when graphics resources need to be unloaded.
        /// Override this method to unload your own content.
        /// </summary>
        public override void UnLoadContent()
        {
            // Clears the shared textures and unloads reels, slot animations, the animation player
            // and the win-line points.
            gameBoard = null;
            textureBlank = null;
            sheetSymbols = null;

            foreach (SlotLine line in slotLines)
            {
                line.UnLoadContent();
            }

            slotAnimations.UnLoadContent();
            aniPlayer.UnLoadContent();
            
            winLinePoints.UnLoadContent();
        }

        /// <summary>
        /// Polled each frame after the reels stop, and returns true once only. For example, with
        /// waitframes = 3 from Start, the first three calls count down and return false, and the
        /// fourth calls LoadSlotAnimations. After that, the calls return false while the thread
        /// runs, then reset the started flag and return true. When a spin has no wins, no thread is
        /// queued, so the call after LoadSlotAnimations returns true at once.
        /// </summary>
        protected bool CheckLoadingWinAnimations()
        {
            if (!animationLoadingStarted)
            {
                if (waitframes > 0)
                {
                    waitframes--;
                    return false;
                }
                    
                LoadSlotAnimations();
                // load animations and set state
            }
            else
            {
                if (animationLoading)
                {
                    // animation is loading
                    return false;
                }
                else
                {
                    animationLoadingStarted = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first call queues the loader and returns false, so this gate always costs at least
        /// one frame. Later calls return false until the thread clears featureLoading; then the
        /// started flag is reset for the next spin and the call returns true.
        /// </summary>
        protected bool CheckLoadingFeature()
        {
            if (!featureLoadingStarted)
            {
                LoadFeatureContent();
                featureLoadingStarted = true;
                return false;
            }
            else
            {
                if (featureLoading)
                {
                    return false;
                }
                else
                {
                    featureLoadingStarted = false;
                    return true;
                }
            }
        }

        /// <summary>
        /// With no feature in the result, returns true at once. On the first call for a feature
        /// result it raises OnFeature, starts the diamond transform on every reel, marks the next
        /// spin as a respin, counts it and returns false. Later calls return false while any reel
        /// is still transforming, then clear transforming and return true.
        /// </summary>
        protected bool CheckFeature()
        {
            if (stopValues.Feature)
            {
                if (!transforming)
                {
                    if (OnFeature != null)
                    {
                        OnFeature.Invoke(this, EventArgs.Empty);
                    }

                    // start transform normal symbols to diamond symbols
                    foreach (SlotLine line in slotLines)
                    {
                        line.StartTransform();
                    }

                    transforming = true;
                    respin = true;
                    respinCount++;
                    ShowRespin(false);
                    return false;
                }
                else
                {
                    foreach (SlotLine line in slotLines)
                    {
                        if (line.Transforming)
                        {
                            return false;
                        }
                    }
                    transforming = false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reels always update, while the win-line children pause as long as the loader thread
        /// fills them. The state checks run one after another, so a change made by one block can be
        /// handled by the next block in the same frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            foreach (SlotLine line in slotLines)
            {
                line.Update(gameTime);
            }

            // update only if animationloading is not flagged
            if (!animationLoading)
            {
                aniPlayer.Update(gameTime);
                winLines.Update(gameTime);
                winLineInfo.Update(gameTime);
                winLinePoints.Update(gameTime);
            }

            if (slotState == SlotMachineState.Starting)
            {
                StartSlotsSpinning();
            }

            if (slotState == SlotMachineState.Spinning)
            {
                // check if all lines are stopped
                bool slotsRunning = false;
                // Reel completion is found by polling each reel's Stopped flag.
                foreach (SlotLine line in slotLines)
                {
                    if (!line.Stopped)
                    {
                        // sind nicht alle gestoppet
                        slotsRunning = true;
                        break;
                    }
                }
                if (!slotsRunning)
                {
                    if (!reelrunstopped)
                    {
                        this.StopReelRunSound(false);
                        reelrunstopped = true;
                    }
                    
                    // The gates run in a fixed order: feature content, then the transform, then
                    // the win animations. Each early return also skips base.Update for that frame.
                    if (!CheckLoadingFeature())
                        return;

                    if (!CheckFeature())
                        return;

                    if (!CheckLoadingWinAnimations())
                        return;

                    // Waits longer before presenting a spin with wins, 420 ms instead of 320 ms.
                    ShowRespin(false);
                    slotState = SlotMachineState.Finished;
                    // waiting to start winning
                    if (payLines.WinCount > 0)
                        manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(420));
                    else
                        manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(320));
                }
            }

            if (slotState == SlotMachineState.Finished)
            {
                if (manager.Timer.CheckTimerState("finished_wait"))
                {
                    // With wins, raises OnWin, animates the winning cells and enters Animation;
                    // with none, finishes straight away and goes back to Ready.
                    if (payLines.WinCount != 0)
                    {
                        DoWin();
                        StartSlotAnimationByMap();
                        slotState = SlotMachineState.Animation;
                        winalert = payLines.WinAlert;
                        if (winalert)
                        {
                            // The 2065 ms animation_wait lets the win-alert sound play before the
                            // win lines start.
                            manager.SoundManager.PlaySound("winalert", false);
                            // start animation after the win alert
                            manager.Timer.StartTimer("animation_wait", 
                                TimeSpan.FromMilliseconds(2065));
                            // fire event for extern handlers
                            DoWinAlert();
                        }

                        if (OnAnimation != null)
                        {
                            OnAnimation.Invoke(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        DoOnWinLinesAnimationFinished(this, EventArgs.Empty);
                    }
                }
            }

            if (slotState == SlotMachineState.Animation)
            {
                // Without a win alert the win lines start on the first Animation frame; with one,
                // they wait for animation_wait.
                if (!winalert || manager.Timer.CheckTimerState("animation_wait"))
                {
                    if (!animationStarted)
                    {
                        winLines.PlayAnimation();
                        winLines.PlayWinLineSound();
                        animationStarted = true;
                        DoOnStartWinning();
                    }  
                }
            }
            
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the widget using the supplied sprite batch service.The widget;s parent will
        /// have already called Begin on the current instance of the SpriteBatch service.
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch service used to render the widget.</param>
        public override void Draw(SpriteBatch spriteBatch)
        {
            // draw background
            SpriteBatchExtension.Begin(spriteBatch);
            // The try/finally ends each batch even if drawing throws, so the next Begin does not
            // find a batch still open.
            try
            {
                spriteBatch.Draw(gameBoard, Vector2.Zero, FadeColor);
            }
            finally
            {
                spriteBatch.End();
            }

            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // draw reels background
                foreach (SlotLine line in slotLines)
                {
                    line.Draw(spriteBatch);
                }
            }
            finally
            {
                spriteBatch.End();
            }

            // These calls run outside any Begin/End pair here. Their order sets the layering: reel
            // overlays, slot animations, win lines, win-line info and points, each drawn above the
            // one before.
            foreach (SlotLine line in slotLines)
            {
                line.DrawOverlay(spriteBatch);
            }

            slotAnimations.Draw(spriteBatch);
            
            slotAnimations.DrawOverlay(spriteBatch);

            if (winLines.Visible)
            {
                winLines.DrawEx(spriteBatch, false);
                winLines.DrawEx(spriteBatch, true);
            }
            if (winLineInfo.Visible)
            {
                winLineInfo.Draw(spriteBatch);
            }
            
            if (winLinePoints.Visible)
            {
                winLinePoints.Draw(spriteBatch);
            }

        }

        // -----------------------------------------------

        /// <summary>
        /// Let the game handle player input
        /// </summary>
        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            
            base.HandleInput(touchState, gestures);
        }

        /// <summary>
        /// Run a 'fade-in' animation
        /// </summary>
        public override void FadeInTransition(TimeSpan time)
        {
            // The win-line info is not faded in here; only the WinLineInfoVisible setter shows it.
            foreach (SlotLine line in slotLines)
            {
                line.FadeInTransition(time);
            }
            winLinePoints.FadeInTransition(time);
            
            base.FadeInTransition(time);
        }

        /// <summary>
        /// Run a 'fade-out' animation
        /// </summary>
        public override void FadeOutTransition(TimeSpan time)
        {
            foreach (SlotLine line in slotLines)
            {
                line.FadeOutTransition(time);
            }

            winLineInfo.FadeOutTransition(time);

            winLinePoints.FadeOutTransition(time);

            base.FadeOutTransition(time);
        }

        protected override void DoInitWidget()
        {
            base.DoInitWidget();
        }


        /// <summary>
        /// Builds five hidden reels, each told its own index. The first sits at (68, 45) plus
        /// ReelInfo.ReelOffset, and each next reel moves right by ReelInfo.Width + 8; for example,
        /// reel 2 sits at x = 68 + 2 × (Width + 8).
        /// </summary>
        protected void InitLines()
        {
            int y = 45;
            int x = 68;
            for (int i = 0; i < 5; i++)
            {
                SlotLine line = new SlotLine(manager,this,i);
                line.Position = new Vector2(x, y) + ReelInfo.ReelOffset;
                line.Visible = false;
                line.OnStop += new EventHandler(DoOnSlotStop);
                slotLines.Add(line);
                x += ReelInfo.Width + 8;
            }
        }

        /// <summary>
        /// Only after a load has finished. It stops every user of the "winanimation" content before
        /// unloading that manager, which the particles also loaded from, then forces a garbage
        /// collection to reclaim the freed assets.
        /// </summary>
        protected void UnloadWinAnimations()
        {
            if (animationLoaded)
            {
                winLines.StopAnimation();
                StopSlotAnimation();
                
                this.manager.ContentByName("winanimation").Unload();

                System.GC.Collect();
            }
        }

        /// <summary>
        /// Both flags are raised before the work item is queued, so the next poll of
        /// CheckLoadingFeature sees a load in progress and cannot return true too early.
        /// </summary>
        protected void LoadFeatureContent()
        {
            featureLoadingStarted = true;
            featureLoading = true;
            manager.InGameLoading = true;

            ThreadPool.QueueUserWorkItem(new WaitCallback(LoadFeatureContentThread));
        }

        /// <summary>
        /// Runs on a pool thread. featureLoading is cleared last, so the game loop treats the
        /// feature as loaded only after every reel's LoadTransformIfNeeded has returned.
        /// </summary>
        protected void LoadFeatureContentThread(object state)
        {
            foreach (SlotLine line in slotLines)
            {
                
                line.LoadTransformIfNeeded();
            }

            manager.InGameLoading = false;
            featureLoading = false;
        }

        /// <summary>
        /// Outside the Ready state this only clears CanStop and hides the win-line info. In Ready
        /// it keeps the previous result and generates a new one. Winnings are then calculated on a
        /// transformed copy, while stopValues keeps the untransformed symbols the reels show. The
        /// win is added to totalWin, and the state moves to Starting so the next Update sets the
        /// reels spinning.
        /// </summary>
        public void Start()
        {
            canstop = false;
            WinLineInfoVisible = false;

            if (slotState == SlotMachineState.Ready)
            {
                if (!Respin)
                {
                    totalWin = 0;
                }

                payLines.Einsatz = Player.Logic.Einsatz;
                // start slotanimations next frame
                waitframes = 3;
                stopValues.CopyTo(oldStopValues);
                stopValues.Generate(PARSheet, respin);
                SlotMatrix stopValuesCopy = new SlotMatrix();
                stopValues.CopyTo(stopValuesCopy);
                stopValuesCopy.Transform();
                payLines.Einsatz = Player.Logic.Einsatz;
                payLines.CalculateWinning(stopValuesCopy);
                totalWin += payLines.CalcTotalWin();
                // used for winline animations
                payLines.ToSlotMap(ref animationMap, false);
                
                slotState = SlotMachineState.Starting;
                animationStarted = false;
                
                stopped = false;
                reelrunstopped = false;
            }
        }

        /// <summary>
        /// Acts only once per spin and only while spinning: it tells every reel to stop, cuts the
        /// reel-run music and plays the stop sound.
        /// </summary>
        public void Stop()
        {
            if (slotState == SlotMachineState.Spinning)
            {
                if (!stopped)
                {
                    foreach (SlotLine line in slotLines)
                    {
                        line.Stop();
                    }
                    stopped = true;
                    this.StopReelRunSound(true);

                    this.manager.SoundManager.PlaySound("reelstop", false);
                }
            }
        }

        /// <summary>
        /// On a respin, locked reels stay still, and the reels that do spin are numbered one after
        /// another from 1. For example, with reels 1 and 3 locked, reel 0 gets order 1, reel 2 gets
        /// 2 and reel 4 gets 3. The music is chosen while respin is still set, so a respin plays
        /// the "respin" track; respin is cleared afterwards.
        /// </summary>
        protected void StartSlotsSpinning()
        {
            int reelorder = 1;
            for (int i = 0; i < SlotLines.Count; i++)
            {
                if (!Respin || !stopValues.IsLocked(i))
                {
                    slotLines[i].Spin(stopValues, reelorder);
                    if (i < slotLines.Count - 1)
                    {
                        reelorder++;
                    }
                }
            }
            slotState = SlotMachineState.Spinning;

            PlaySoundReelRun();

            respin = false;
            // A result without a feature ends the respin chain, so the counter only keeps growing
            // across consecutive feature results.
            if (!stopValues.Feature)
            {
                // reset count down timer
                respinCount = 0;
            }
        }
        
        
        /// <summary>
        /// With no wins, this only marks the load as started, so the next CheckLoadingWinAnimations
        /// call returns true without any thread work.
        /// </summary>
        public void LoadSlotAnimations()
        {
            animationLoadingStarted = true;

            if (payLines.WinCount > 0)
            {
                animationLoaded = false;
                animationLoading = true;
                manager.InGameLoading = true;
                ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadLoadContent));
            }
        }


        /// <summary>
        /// Runs on a pool thread. animationLoaded is set before animationLoading is cleared, so
        /// once the game loop sees loading finished, the content already counts as loaded.
        /// </summary>
        protected void ThreadLoadContent(Object stateInfo)
        {
            if (payLines.WinAlert)
            {
                coins.ManualLoadContent(manager.ContentByName("winanimation"));
                glows.ManualLoadContent(manager.ContentByName("winanimation"));
                fireworks.ManualLoadContent(manager.ContentByName("winanimation"));
            }
            aniPlayer.AddFromPayLines(payLines, this);
            aniPlayer.StartLoading();
            winLines.StartLoading();
            foreach (SlotLine line in slotLines)
            {
                
                line.LoadTransformIfNeeded();
            }

            // after loading is finished once, not run again.
            animationLoaded = true;
            animationLoading = false;
            manager.InGameLoading = false;
        }

        /// <summary>
        /// Rebuilds a 5 by 3 map from the pay lines and animates every non-zero cell that has an
        /// animation type; a value above 1 sets the last Animate argument. A Diamond cell animates
        /// all three rows of its reel.
        /// </summary>
        public void StartSlotAnimationByMap()
        {
            int[,] map = new int[5, 3];
            payLines.ToAnimationMap(ref map, false);
            bool winalert = PayLines.WinAlert;

            for (int x = map.GetLowerBound(0); x <= map.GetUpperBound(0); x++)
            {
                for (int y = map.GetLowerBound(1); y <= map.GetUpperBound(1); y++)
                {
                    if (map[x, y] != 0)
                    {
                        SlotAnimationType type = AnimationHelper.WinPatternToType(stopValues.GetValues(x,y), false);
                        if (type != SlotAnimationType.None)
                        {
                            slotAnimations.Animate(x, y, type, false, map[x,y] > 1); 
                            slotLines[x].SetAnimation(y, true);
                            // check for diamond animations
                            if (type == SlotAnimationType.Diamond)
                            {
                                slotAnimations.Animate(x, 0, type, false, map[x,y]>1);
                                slotLines[x].SetAnimation(0, true);
                                slotAnimations.Animate(x, 1, type, false, map[x, y] > 1);
                                slotLines[x].SetAnimation(1, true);
                                slotAnimations.Animate(x, 2, type, false, map[x, y] > 1);
                                slotLines[x].SetAnimation(2, true);
                            }
                        }
                    }
                }    
            }
            slotAnimations.Enabled = true;
            
            animationEnabled = true;
        }

        /// <summary>
        /// A reel whose top symbol is a Diamond is fully lit. On other reels, each row is lit only
        /// where the map is non-zero; for example, a column [0, 2, 0] lights row 1 and darkens rows
        /// 0 and 2.
        /// </summary>
        public void SwitchLightByMap()
        {
            int[,] map = new int[5, 3];
            payLines.ToAnimationMap(ref map, false);
 
            for (int x = map.GetLowerBound(0); x <= map.GetUpperBound(0); x++)
            {
                if (slotLines[x].Symbol(0) == SlotSymbol.Diamond)
                {
                    slotLines[x].SwitchLight(0, true);
                    slotLines[x].SwitchLight(1, true);
                    slotLines[x].SwitchLight(2, true);
                }
                else
                {
                    for (int y = map.GetLowerBound(1); y <= map.GetUpperBound(1); y++)
                    {
                        slotLines[x].SwitchLight(y, map[x, y] != 0);
                    }
                }
            }
        }

        /// <summary>
        /// With reset, works like SwitchLightByMap for one line. Without it, cells are only
        /// switched on, never off, so calls for several lines add up.
        /// </summary>
        public void SwitchLightByLine(PayLine line, bool reset)
        {
            int[,] map = new int[5, 3];
            line.ToAnimationMap(ref map, true, false);

            for (int x = map.GetLowerBound(0); x <= map.GetUpperBound(0); x++)
            {
                if (slotLines[x].Symbol(0) == SlotSymbol.Diamond)
                {
                    slotLines[x].SwitchLight(0, true);
                    slotLines[x].SwitchLight(1, true);
                    slotLines[x].SwitchLight(2, true);
                }
                else
                {
                    for (int y = map.GetLowerBound(1); y <= map.GetUpperBound(1); y++)
                    {
                        if (reset)
                        {
                            slotLines[x].SwitchLight(y, map[x, y] != 0);
                        }
                        else
                        {
                            if (map[x, y] != 0)
                            {
                                slotLines[x].SwitchLight(y, true);
                            }
                        }
                    }
                }
            }
        }

        public void StopWinLineAnimation()
        {
            winLines.StopAnimation();
        }

        /// <summary>
        /// Makes the same change as the Finished branch of Update, but without the win-alert sound,
        /// the animation_wait timer or the OnAnimation event.
        /// </summary>
        public void StartWinning()
        {
            if (payLines.WinCount != 0)
            {
                DoWin();
                StartSlotAnimationByMap();
                slotState = SlotMachineState.Animation;
            }
            else
            {
                DoOnWinLinesAnimationFinished(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Does nothing unless StartSlotAnimationByMap has enabled animations. It turns off every
        /// cell animation, switches all lights back on, unloads the animation player, win-line and
        /// particle content, then raises OnStopAnimation.
        /// </summary>
        public void StopSlotAnimation()
        {
            if (animationEnabled)
            {
                foreach (SlotLine line in slotLines)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        line.SetAnimation(i, false);
                        line.SwitchLight(i, true);
                    }
                }
                slotAnimations.Enabled = false;
                slotAnimations.Reset();
                aniPlayer.UnloadAnimations();
                winLines.UnLoadContent();

                coins.Stop();
                glows.Stop();
                fireworks.Stop();

                coins.UnLoadContent();
                glows.UnLoadContent();
                fireworks.UnLoadContent();

                if (OnStopAnimation != null)
                {
                    OnStopAnimation.Invoke(this, EventArgs.Empty);
                }

                animationEnabled = false;
            }
       
        }

        public void SwitchLight(bool value)
        {
            foreach (SlotLine line in slotLines)
            {
                for (int i = 0; i < 3; i++)
                {
                    line.SwitchLight(i, value);
                }
            }

        }
        
        public void StopWinAnimation()
        {
            UnloadWinAnimations();
        }

        /// <summary>
        /// Does nothing in the Finished state.
        /// </summary>
        public void AbortWinAnimation()
        {
            if (slotState != SlotMachineState.Finished)
            {
                winLines.AbortAnimation(AutoStart);
            }
        }

        /// <summary>
        /// Tests a 4 by 4 box that starts one pixel up and to the left of the point. For example,
        /// position (10, 20) gives Rectangle(9, 19, 4, 4), which covers x 9 to 12 and y 19 to 22.
        /// </summary>
        protected bool IntersectWith(Vector2 position, Rectangle bounds)
        {
            Rectangle rect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 4, 4);
            return bounds.Intersects(rect);
        }

        protected void PlaySoundReelRun()
        {
            if (respin)
            {
                manager.SoundManager.PlayMusic("respin", false);
            }
            else
            {
                manager.SoundManager.PlayMusic(reelrunAsset, false);
            }
        }

        /// <summary>
        /// Stops both tracks, since the one playing depends on whether the spin was a respin.
        /// </summary>
        internal void StopReelRunSound(bool force)
        {
            manager.SoundManager.StopMusic(reelrunAsset);
            manager.SoundManager.StopMusic("respin");
        }

        protected void DoOnWinLineAnimation(object sender, WinLineEventArgs args)
        {
            DoLineWin(args);
        }

        /// <summary>
        /// When the animation is finished
        /// </summary>
        protected void DoOnWinLinesAnimationFinished(object sender, EventArgs args)
        {
            if (OnFinished != null)
            {
                OnFinished.Invoke(this, EventArgs.Empty);
            }
            slotState = SlotMachineState.Ready;
        }

        protected void DoOnWinLinesAnimationLoopStart(object sender, EventArgs args)
        {
            if (AfterWin != null)
            {
                AfterWin.Invoke(this, EventArgs.Empty);
            }
        }

        protected void DoWin()
        {
            if (OnWin != null)
            {
                OnWin.Invoke(this, EventArgs.Empty);
            }
        }

        protected void DoOnStartWinning()
        {
            if (OnStartWinning != null)
            {
                OnStartWinning.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Subscribed to each reel's OnStop in InitLines; Update instead detects that a reel has
        /// stopped by polling SlotLine.Stopped.
        /// </summary>
        protected void DoOnSlotStop(object sender, EventArgs args)
        {
        }

        protected void DoLineWin(WinLineEventArgs args)
        {
            if (OnLineWin != null)
            {
                OnLineWin.Invoke(this, args);
            }
        }

        protected void DoWinAlert()
        {
            if (OnWinAlert != null)
            {
                OnWinAlert.Invoke(this, EventArgs.Empty);
            }
        }

    }

    internal class LinePositions
    {
        private static Vector2[] lineCoords =
        {
        new Vector2(37, 324),   // - line  1
        new Vector2(37, 138),   // - line  2
        new Vector2(37, 512),   // - line  3
        new Vector2(37,  61),   // - line  4
        new Vector2(37, 146),   // - line  5
        new Vector2(37, 100),   // - line  6
        new Vector2(37, 100),   // - line  7
        new Vector2(37, 191),   // - line  8
        new Vector2(37, 363),   // - line  9
        new Vector2(37, 176)    // - line 10
        };


        /////////////////////////////////////
        // Functions

        /// <summary>
        /// Returns the position of the given line
        /// </summary>
        public static Vector2 Position(int line)
        {
            // Line numbers are one-based, so Position(3) reads lineCoords[2]; only 1 to 10 are in
            // range.
            return lineCoords[line - 1] + ReelInfo.ReelOffset;
        }

    }
}
