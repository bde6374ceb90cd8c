/*
 * Runs a spin as a state machine driven by Update. Start draws stop symbols from the PAR sheet and
 * prices them through the pay lines. Update then moves Starting to Spinning, and to Finished once
 * every reel has stopped; there the symbol at cell (0,0) feeds the towers' direct win, level and
 * jackpot. Finished waits for a background load of win animations and the finished_wait timer,
 * then goes to Animation for a nonzero win, or raises OnFinished and returns to Ready. Flags
 * shared with the thread-pool loader are volatile, and Initialize registers the named timers that
 * Update and StartWin later start and check.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Extensions;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Math;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Widgets.Dialogs;
using SevensUp.Core.Interfaces;
using SevensUp.Core.Particles;
using SevensUp.Logic;
using SevensUp.Objects;
using SpriteSheetRuntime;

namespace SevensUp.Reels
{
    /// <summary>
    /// Owns every child widget it creates in its constructor and forwards load, unload, update,
    /// draw, fade and input calls to them itself, in the order each override shows.
    /// </summary>
    public class Slotmachine : Widget
    {
        /// <summary>
        /// When true, the jackpot button stays disabled after a spin with no win, and the flag is
        /// passed on to winLines.AbortAnimation.
        /// </summary>
        public bool AutoStart=false;

        /// <summary>
        /// Sheet that Start passes to stopValues.Generate; Initialize sizes it 5 by 3.
        /// </summary>
        private PARS parSheet = new PARS();
		internal SpriteSheet sheetMain;
	    public bool Transforming
	    {
	        get
	        {
	            return transforming;
	        }
	    }

	    public List<SlotLine> SlotLines
		{
			get
			{
				return this.slotLines;
			}
		}

        public PayLines PayLines
        {
            get
            {
                return payLines;
            }
        }

		public RENNONEX.Objects.Player Player { get; set; }

		private List<SlotLine> slotLines;

		/// <summary>
		/// Symbols the reels stop on, drawn fresh in each Start; cell (0,0) drives the tower logic
		/// in Update.
		/// </summary>
		private SlotMatrix stopValues;

        /// <summary>
        /// Copy of the previous spin's stops, taken in Start before new ones are generated.
        /// </summary>
        private SlotMatrix oldStopValues;
        
        private PayLines payLines;

        /// <summary>
        /// Filled by payLines.ToSlotMap in Start; StartSlotAnimationByMap and the light methods
        /// build their own local 5x3 maps instead.
        /// </summary>
        private int[,] animationMap;

		private SlotMachineState slotState;

        private WinLines winLines;
        /// <summary>
        /// Set when a nonzero win enters Animation; while it is true, Animation waits for the
        /// animation_wait timer before starting the win effects.
        /// </summary>
        private bool winalert = false;

        private AnimationPlayer aniPlayer;
        private SlotAnimations slotAnimations;
		private SlotAnimationsOverlay slotAnimationsOverlay;

        /// <summary>
        /// Makes the Animation state award points and start win lines and particles once per spin;
        /// Start clears it.
        /// </summary>
        private volatile bool animationStarted;

		private bool stopped;

		public bool Stopped
		{
			get { return stopped; }
		}

        /// <summary>
        /// Written by ThreadLoadContent on a thread-pool thread and read by Update on the game
        /// thread, hence volatile; true only while a load is in flight.
        /// </summary>
        private volatile bool animationLoading;

        /// <summary>
        /// Set by LoadSlotAnimations whether or not a load is queued; CheckLoadingWinAnimations
        /// clears it once loading is done.
        /// </summary>
        private volatile bool animationLoadingStarted;
        /// <summary>
        /// Set when ThreadLoadContent finishes; UnloadWinAnimations acts only when it is true.
        /// </summary>
        private volatile bool animationLoaded;

		public SlotMachineState SlotState 
		{
			get { return slotState; }
		}

	    public SlotAnimations SlotAnimations
	    {
	        get
	        {
	            return this.slotAnimations;
	        }
	    }

		public AnimationPlayer AnimationPlayer
		{
			get { return aniPlayer; }
		}

        /// <summary>
        /// Raised through DoLineWin for each win-line animation step that winLines reports.
        /// </summary>
        public event EventHandler<WinLineEventArgs> OnLineWin;

        public event EventHandler OnPlayLineFinal;

        /// <summary>
        /// Raised when a spin ends with nothing left to animate, just before the state returns to
        /// Ready.
        /// </summary>
        public event EventHandler OnFinished;

        public event EventHandler OnWin;

        public event EventHandler OnStartWinning;

        /// <summary>
        /// Raised when winLines reports that its animation loop is starting.
        /// </summary>
        public event EventHandler AfterWin;

        /// <summary>
        /// Raised once when a nonzero win enters Animation, together with the winalert sound.
        /// </summary>
        public event EventHandler OnWinAlert;

        /// <summary>
        /// Raised by StopSlotAnimation after the effects have been stopped and unloaded.
        /// </summary>
        public event EventHandler OnStopAnimation;

		public event EventHandler OnAnimation;

		/// <summary>
		/// Forwarded from the jackpot widget's OnClaim with the same EventArgs.
		/// </summary>
		public event EventHandler OnClaimJackpot;

	    public SlotMatrix StopValues
		{
			get
			{
				return this.stopValues;
			}
		}

        public PARS PARSheet
        {
            get
            {
                return parSheet;
            }
        }


		public bool WinlineAnimation { get { return winLineAnimation; } }


		private bool winLineAnimation;


		public bool CanStop
		{
			get
			{
				return canstop;
			}
		}

		public int TotalWin
		{
            get
            {
                return totalWin;
            }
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

		public bool TopWin
		{
			get { return towers.TopWin; }
		}

		public int CashGames
		{
			get { return towers.CashGames; }
		}

		/// <summary>
		/// Mirrors the jackpot button's enabled state; the setter writes only when the value
		/// actually changes.
		/// </summary>
		public bool CanCollectJackpot
		{
			get { return jackpotWidget.ButtonEnabled; }
			set
			{
				if (value != jackpotWidget.ButtonEnabled)
					jackpotWidget.ButtonEnabled = value;
			}
		}

		public int Jackpot
		{
			get { return jackpotWidget.Jackpot; }
		}

		private Texture2D textureBlank;


        /// <summary>
        /// Frames CheckLoadingWinAnimations counts down before it queues the animation load; Start
        /// sets it to 3.
        /// </summary>
        private int waitframes;

		/// <summary>
		/// Keeps Update from stopping the reel-run sound more than once per spin; Start clears it.
		/// </summary>
		private bool reelrunstopped;

		/// <summary>
		/// True while win effects may be running; StopSlotAnimation tears them down only when it is
		/// set.
		/// </summary>
		private bool animationEnabled;

		/// <summary>
		/// Cleared by Start and set once the win animation begins in the Animation state.
		/// </summary>
		private bool canstop;

		/// <summary>
		/// Accumulates CalcTotalWin over every Start; nothing in this class resets it.
		/// </summary>
		private int totalWin;

		private bool transforming;

		private CoinParticles coins;

		private GlowParticles glows;

		private ParticleFireWorks fireworks;

		private Towers towers;

		private JackpotWidget jackpotWidget;

		private string reelrunAsset = "reelrun";

		/// <summary>
		/// Builds the reels first, because the list is handed to SlotAnimations and WinLines, then
		/// the animation player those two share, then win lines, particles, towers and jackpot
		/// widget; towers and jackpot start hidden.
		/// </summary>
		public Slotmachine(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{

			slotLines = new List<SlotLine>();

            InitLines();

            stopValues = new SlotMatrix();
            oldStopValues = new SlotMatrix();

            payLines = new PayLines();

            animationMap = new int[5, 3];

            aniPlayer = new AnimationPlayer(manager, this);
            aniPlayer.Visible = true;

            slotAnimations = new SlotAnimations(manager, this, aniPlayer, slotLines, this);
            slotAnimations.Visible = true;
			slotAnimationsOverlay = new SlotAnimationsOverlay(manager,this,slotAnimations);
			slotAnimationsOverlay.Visible = true;

	        // WinLines reports animation steps, the end of the animation and the start of its loop
	        // back to this class through the three handlers wired next.
	        winLines = new WinLines(manager, this, payLines, slotAnimations, this);
            winLines.Visible = false;
            winLines.OnWinLineAnimation += DoOnWinLineAnimation;
			winLines.OnAnimationFinished += DoOnWinLinesAnimationFinished;
			winLines.OnAnimationStartLoop += DoOnWinLinesAnimationLoopStart;

			coins = new CoinParticles(manager, this);
			coins.Visible = false;

			glows = new GlowParticles(manager,this);
			glows.Visible = false;

			fireworks = new ParticleFireWorks(manager, this);

        	towers = new Towers(manager,this);
        	towers.Position = new Vector2(836, 200);
        	towers.Visible = false;
	        jackpotWidget = new JackpotWidget(manager, this);
	        jackpotWidget.Position = new Vector2(219, 714);
	        jackpotWidget.Visible = false;
	        jackpotWidget.OnClaim += new EventHandler(JackpotWidget_OnClaim);
        }

	    private void JackpotWidget_OnClaim(object sender, EventArgs e)
	    {
			OnClaimJackpot?.Invoke(this, e);
	    }

	    /// <summary>
	    /// Sizes the PAR sheet 5 by 3 and registers the three named timers, then initializes each
	    /// reel before the base widget.
	    /// </summary>
	    public override void Initialize()
		{
            parSheet.Initialize(5, 3);

		    manager.Timer.AddTimer("finished_wait", TimeSpan.FromMilliseconds(320));
            manager.Timer.AddTimer("animation_wait", TimeSpan.FromSeconds(2));
            manager.Timer.AddTimer("animation_delay", TimeSpan.FromMilliseconds(500));

			foreach (SlotLine line in slotLines)
			{
				line.Initialize();
			}

			base.Initialize();
		}

		/// <summary>
		/// Loads the sprite sheet used by Draw, each reel's content, all animations and the tower,
		/// jackpot and firework content; coins and glows are loaded on demand later by
		/// ThreadLoadContent.
		/// </summary>
		public override void LoadContent(ContentManager content)
		{
		    sheetMain = content.Load<SpriteSheet>("Games/Fruits/Textures/main_sheet");

            foreach (SlotLine line in slotLines)
            {
                line.LoadContent(content);
            }

            aniPlayer.LoadAll();
            textureBlank = content.Load<Texture2D>(@"Core/Textures/blank");

            towers.LoadContent(content);
            jackpotWidget.LoadContent(content);
            fireworks.ManualLoadContent(content);
            base.LoadContent(content);
        }

		public override void UnLoadContent()
        {
            textureBlank = null;
            sheetMain = null;
            foreach (SlotLine line in slotLines)
            {
                line.UnLoadContent();
            }

            slotAnimations.UnLoadContent();
            aniPlayer.UnLoadContent();
            fireworks.UnLoadContent();
            towers.UnLoadContent();
            jackpotWidget.UnLoadContent();
        }

		public void StartFireworks()
		{
			fireworks.StartWin();
		}

        public void StopFireworks()
        {
            fireworks.Stop();
        }
        
        /// <summary>
        /// Returns true once win animations are ready. With waitframes at 3, calls one to three
        /// count it down to 0, call four runs LoadSlotAnimations, and later calls return true as
        /// soon as animationLoading is false, clearing animationLoadingStarted for the next spin.
        /// With win 0 nothing is queued, so the fifth call already succeeds.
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
                return false;
            }

            else
            {
                if (animationLoading)
                    return false;

                animationLoadingStarted = false;
                return true;
            }
        }

        /// <summary>
        /// Same two-phase check for feature content: the first call queues the load and returns
        /// false, later calls return false until featureLoading drops, then reset the started flag
        /// and return true.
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
                    return false;
                featureLoadingStarted = false;
                return true;
            }
        }

        protected bool CheckFeature()
        {
            return false;

        }

        private volatile bool featureLoading;
        private volatile bool featureLoadingStarted;
        private int win = 0;

        /// <summary>
        /// The state blocks are not else-chained, so Starting can become Spinning and be checked
        /// again within one call; the early return in Finished skips base.Update for that frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
        	// Keeps the towers' bet in step with the player's current stake before they update.
        	towers.Bet = Player.Logic.Einsatz;
        	towers.Update(gameTime);
	        jackpotWidget.Update(gameTime);
            foreach (var line in slotLines)
            {
                line.Update(gameTime);
            }
            
            // While the worker thread is loading win animations, the animation player and win
            // lines are not updated.
            if (!animationLoading)
            {
                aniPlayer.Update(gameTime);
                winLines.Update(gameTime);
            }

            if (slotState == SlotMachineState.Starting)
            {
                StartSlotsSpinning();
            }

            if (slotState == SlotMachineState.Spinning)
            {
                
                // The spin counts as over only when every reel reports Stopped.
                bool stillSpinning = false;
                foreach (var line in slotLines)
                {
                    if (!line.Stopped)
                    {
                        stillSpinning = true;
                        break;
                    }
                }

                if (!stillSpinning)
                {
                    // Stops the reel-run sound when the reels come to rest, at most once per spin.
                    if (!reelrunstopped)
                    {
                        StopReelRunSound(false);
                        reelrunstopped = true;
                    }

                    slotState = SlotMachineState.Finished;

                    // Direct win for the first reel's symbol at cell (0,0), asked for before the
                    // towers change for this spin.
                    int dwin = towers.DirectWin(StopValues.GetValues(0, 0));

                    if (StopValues.GetValues(0, 0) != SlotSymbol.Blank)
                    {
                        // A skull plays the reel animation without win highlight and resets the
                        // towers; any other non-blank symbol raises the wild count for a wild, or
                        // otherwise that symbol's tower level.
                        if(StopValues.GetValues(0, 0) == SlotSymbol.Skull)
                        {
                            slotLines[0].Animate(false);
                            towers.Reset();
                        }
                        else
                        {
                            if (StopValues.GetValues(0, 0) == SlotSymbol.Wild)
                                towers.IncWild();
                            else
                                towers.IncLevel(StopValues.GetValues(0, 0));

                            // Once the towers report a top win, the direct win is set to 0, so
                            // nothing is paid here and a teaser sound plays instead of directwin.
                            if (towers.TopWin)
                                dwin = 0;

                           
                            slotLines[0].Animate(dwin > 0);

                            if (dwin == 0)
                            {
                                // teaser2 plays when this symbol's tower is at its top level,
                                // otherwise teaser1.
                                if (towers.TopLevel(StopValues.GetValues(0, 0)))
                                    manager.SoundManager.PlaySoundNew("teaser2");
                                else
                                    manager.SoundManager.PlaySoundNew("teaser1");
                            }
                            else
                            {
                                manager.SoundManager.PlaySoundNew("directwin");
                            }
                        }

                    	// The jackpot display takes the towers' value and its button stays
                    	// disabled until the spin result has been handled.
                    	jackpotWidget.Jackpot = towers.Jackpot;
                    	jackpotWidget.ButtonEnabled = false;

                            // A direct win is paid at once and gets a longer 1500 ms pause before
                            // the Finished handling; otherwise the pause is 620 ms.
                            if (dwin > 0)
                                Player.ActionPunkteGewinn(dwin, false);

                        if (dwin > 0)
                            manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(1500));
                        else
                        manager.Timer.StartTimer("finished_wait",TimeSpan.FromMilliseconds(620));

                        if (stopValues.GetValues(0, 0) == SlotSymbol.Skull)
                            manager.SoundManager.PlaySoundNew("skull");
                    }
                    else
                    {
                        // A blank symbol only waits the default 320 ms.
                        manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(320));
                    }
                }
            }

            if (slotState == SlotMachineState.Finished)
            {
                // Nothing further happens until the win animations are loaded.
                if (!CheckLoadingWinAnimations())
                    return;

                if (manager.Timer.CheckTimerState("finished_wait"))
                { 
                // win comes from StartWin and is cleared by StopSlotAnimation; Start does not set
                // it.
                if (win != 0)
                {

                    DoWin();

                    slotState = SlotMachineState.Animation;
					winalert = true;

                        // The flag is set on the line above, so every nonzero win plays the win
                        // alert, starts the 2065 ms animation_wait timer and raises OnWinAlert.
                        if (winalert)
                        {
                            manager.SoundManager.PlaySound("winalert",false);
                            manager.Timer.StartTimer("animation_wait", TimeSpan.FromMilliseconds(2065));
                            DoWinAlert();
                        }

						if (OnAnimation != null)
							this.OnAnimation(this, EventArgs.Empty);
                }
                else
                {
                    // No win: raises OnFinished and returns to Ready, then enables the jackpot
                    // button unless AutoStart is on.
                    DoOnWinLinesAnimationFinished(this,EventArgs.Empty);
                        jackpotWidget.ButtonEnabled = !AutoStart;
                    }

                }
            }

            if (slotState == SlotMachineState.Animation)
            {

                // With the alert pending this waits for animation_wait to expire; animationStarted
                // limits the block below to one run per spin.
                if (!winalert || manager.Timer.CheckTimerState("animation_wait"))
                {


                    if (!animationStarted)
                    {
						Player.ActionPunkteGewinn(0, false);
						Player.ActionPunkteGewinn(win);

                        // Starts the win-line sequence and the coin, glow and firework effects,
                        // and from here on allows stopping.
                        winLines.PlayAnimation();
                        animationStarted = true;
                        animationEnabled = true;
                        winalert = true;
                        if (winalert)
                        {
                            coins.Start();
                            glows.Start();
                            fireworks.StartWin();
                        }

                        canstop = true;
                        DoOnStartWinning();
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Enters Finished directly with the given win, without spinning. The load flags are
        /// cleared so CheckLoadingWinAnimations queues a fresh load, and finished_wait is cut to 50
        /// ms. waitframes is not reset, so any countdown left over from Start still applies.
        /// </summary>
        public void StartWin(int win)
		{
		    this.win = win;
			animationLoaded = false;
			animationLoadingStarted = false;
            animationLoading = false;
            manager.Timer.StartTimer("finished_wait", TimeSpan.FromMilliseconds(50));
			slotState = SlotMachineState.Finished;

			
		}

        /// <summary>
        /// Draws in layers: background, reels, reel overlays, symbol animations, then cage, skull
        /// info and title on top, and last the towers and jackpot. Each Begin is paired with End in
        /// a finally block, so a draw call that throws cannot leave the batch open.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
			// Background
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				spriteBatch.Draw(sheetMain.Texture, manager.ScreenRect, sheetMain.SourceRectangle((int)SheetType.Background), this.FadeColor);
			}
			finally
			{
				spriteBatch.End();
			}

			// slot lines
			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				foreach (SlotLine line in slotLines)
				{
					line.Draw(spriteBatch);
				}
			}
			finally
			{
				spriteBatch.End();
			}

			foreach (SlotLine line in slotLines)
			{
				line.DrawOverlay(spriteBatch);
			}

            slotAnimations.Draw(spriteBatch);

			slotAnimations.DrawOverlay(spriteBatch);

			SpriteBatchExtension.Begin(spriteBatch);
			try
			{
				spriteBatch.Draw(sheetMain.Texture, new Vector2(118, 343), sheetMain.SourceRectangle((int)SheetType.ReelCage), this.FadeColor);
				spriteBatch.Draw(sheetMain.Texture, new Vector2(215, 160), sheetMain.SourceRectangle((int)SheetType.Skull_Info), FadeColor);
				spriteBatch.Draw(sheetMain.Texture, new Vector2(170, 20), sheetMain.SourceRectangle((int)SheetType.Titel), this.FadeColor);
			}
			finally
			{
				spriteBatch.End();
			}

			towers.Draw(spriteBatch);
			jackpotWidget.Draw(spriteBatch);
        }

        /// <summary>
        /// Touch goes to the jackpot widget first, then to the base widget.
        /// </summary>
        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            jackpotWidget.HandleInput(touchState, gestures);
            base.HandleInput(touchState, gestures);
        }

        /// <summary>
        /// Fades go to the reels, towers and jackpot explicitly before the base transition runs.
        /// </summary>
        public override void FadeInTransition(TimeSpan time)
		{
			foreach (SlotLine line in slotLines)
			{
				line.FadeInTransition(time);
			}
			towers.FadeInTransition(time);
			jackpotWidget.FadeInTransition(time);
			base.FadeInTransition(time);
		}

		public override void FadeOutTransition(TimeSpan time)
		{
			foreach (SlotLine line in slotLines)
			{
				line.FadeOutTransition(time);
			}
			towers.FadeOutTransition(time);
			jackpotWidget.FadeOutTransition(time);
			base.FadeOutTransition(time);
		}

        protected override void DoInitWidget()
        {
            base.DoInitWidget();
        }

		/// <summary>
		/// The loop runs once, so slotLines gets a single hidden reel at (158, 384) plus the reel
		/// offset; posX steps by the reel width plus an 8-pixel gap per iteration.
		/// </summary>
		protected void InitLines()
		{
            int posY = 384;
			int posX = 158;
			for (int i = 0; i < 1; i++)
			{
				var line = new SlotLine(manager, this, i);
				line.Position = new Vector2(posX, posY) + ReelInfo.ReelOffset;
                line.Visible = false;
				line.OnStop += DoOnSlotStop;
                slotLines.Add(line);
				posX += ReelInfo.Width + 8;
			}
        }

		/// <summary>
		/// Acts only after a completed load: stops win lines and effects, unloads the whole
		/// winanimation content manager, and forces a garbage collection so the freed assets are
		/// released.
		/// </summary>
		protected void UnloadWinAnimations()
		{
            if (animationLoaded)
            {
                winLines.StopAnimation();
                StopSlotAnimation();
                manager.ContentByName("winanimation").Unload();
                GC.Collect();
            }

		}

        /// <summary>
        /// Marks the feature load as in flight before queuing the worker, so CheckLoadingFeature
        /// sees featureLoading true on its next call.
        /// </summary>
        protected void LoadFeatureContent()
        {
            featureLoadingStarted = true;
            featureLoading = true;
            manager.InGameLoading = true;
            ThreadPool.QueueUserWorkItem(new WaitCallback(LoadFeatureContentThread));
        }

       

        /// <summary>
        /// Runs on a thread-pool thread; clearing featureLoading here is what lets
        /// CheckLoadingFeature return true.
        /// </summary>
        protected void LoadFeatureContentThread(object state)
        {
            manager.InGameLoading = false;
            featureLoading = false;
        }

        /// <summary>
        /// Does nothing unless the machine is Ready, so a call during a spin or a win animation is
        /// ignored. It saves the previous stops, draws new ones, prices a copy through the pay
        /// lines, adds the result to totalWin, builds the slot map and moves to Starting for Update
        /// to spin.
        /// </summary>
        public void Start()
        {
            canstop = false;
            if (slotState == SlotMachineState.Ready)
            {
                payLines.Einsatz = Player.Logic.Einsatz;

                // Frames to wait in Finished before the win-animation load is queued.
                waitframes = 3;

                stopValues.CopyTo(oldStopValues);

                stopValues.Generate(PARSheet);

                // stopValues stays the matrix the reels spin to; the pay lines work on a separate
                // copy.
                SlotMatrix dummyStops = new SlotMatrix();
                stopValues.CopyTo(dummyStops);

                payLines.Einsatz = Player.Logic.Einsatz;
                payLines.CalculateWinning(dummyStops);
                totalWin += payLines.CalcTotalWin();

                payLines.ToSlotMap(ref animationMap);
                slotState = SlotMachineState.Starting;
                animationStarted = false;
                stopped = false;

                reelrunstopped = false;

				jackpotWidget.ButtonEnabled = false;
            }
        }

		/// <summary>
		/// Acts only while Spinning and once per spin: stops every reel and the reel-run sound and
		/// plays reelstop; Update then sees the reels stopped and moves to Finished.
		/// </summary>
		public void Stop()
		{
            if (slotState == SlotMachineState.Spinning && !stopped)
            {

                foreach (SlotLine s in slotLines)
                {
                    s.Stop();
                }
                
				stopped = true;

				StopReelRunSound(true);

                manager.SoundManager.PlaySound("reelstop", false);
            }
		}

		/// <summary>
		/// Each reel gets a run time one step longer than the one before it, so three reels would
		/// receive 1, 2 and 3, and the single reel here receives 1. Afterwards the state becomes
		/// Spinning and the reel-run sound starts.
		/// </summary>
		protected void StartSlotsSpinning()
		{
		    int runTime = 1;

                for (int i = 0; i < SlotLines.Count; i++)
                {
                    slotLines[i].Spin(stopValues, runTime);
                    if (i < slotLines.Count - 1)
                        runTime++;
                }

            slotState = SlotMachineState.Spinning;

			PlaySoundReelRun();
		}

    
    /// <summary>
    /// Marks the load as started in every case but queues ThreadLoadContent only for a positive
    /// win; with win 0, animationLoading stays false and the next check passes at once.
    /// </summary>
    public void LoadSlotAnimations()
    {
            animationLoadingStarted = true;
            if (win > 0)
            {
				
                animationLoaded = false;
            animationLoading = true;
            manager.InGameLoading = true;
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadLoadContent));
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It loads coins and glows from the winanimation content
        /// manager and starts win-line loading, then sets animationLoaded before it clears
        /// animationLoading, so a reader that sees loading finished also sees the loaded flag.
        /// </summary>
        protected void ThreadLoadContent(Object stateInfo)
        {
            coins.ManualLoadContent(manager.ContentByName("winanimation"));
            glows.ManualLoadContent(manager.ContentByName("winanimation"));
            winLines.StartLoading();

            animationLoaded = true;
            animationLoading = false;
            manager.InGameLoading = false;
        }
		
        /// <summary>
        /// Builds a fresh 5x3 map from the pay lines. For each nonzero cell whose stop symbol has
        /// an animation type, it animates that cell and marks it on its reel; a diamond animates
        /// all three rows of its column. The last Animate argument is true when the cell's map
        /// value is above 1.
        /// </summary>
        public void StartSlotAnimationByMap()
        {
            int[,] animationMap = new int[5, 3];

            payLines.ToAnimationMap(ref animationMap);

            for (int i = animationMap.GetLowerBound(0); i <= animationMap.GetUpperBound(0); i++)
            {
                for (int j = animationMap.GetLowerBound(1); j <= animationMap.GetUpperBound(1); j++)
                {
                    if (animationMap[i, j] != 0)
                    {
                        SlotAnimationType res = AnimationHelper.WinPatternToType(stopValues.GetValues(i, j));
                        
                        if (res != SlotAnimationType.None)
                        {
                            slotAnimations.Animate(i, j, res, false, animationMap[i, j] > 1);
                            slotLines[i].SetAnimation(j, true);

							if (res == SlotAnimationType.Diamond)
							{
								slotAnimations.Animate(i, 0, res, false, animationMap[i, j] > 1);
								slotLines[i].SetAnimation(0, true);

                                slotAnimations.Animate(i, 1, res, false, animationMap[i, j] > 1);
                                slotLines[i].SetAnimation(1, true);

                                slotAnimations.Animate(i, 2, res, false, animationMap[i, j] > 1);
                                slotLines[i].SetAnimation(2, true);
							}
                        }
                    }
                }
            }

            slotAnimations.Enabled = true;
            animationEnabled = true;
        }

        /// <summary>
        /// Lights exactly the cells that lie on a winning pay line; columns are limited to existing
        /// reels and rows run through the map's three rows.
        /// </summary>
        public void SwitchLightByMap()
        {
            int[,] animationMap = new int[5, 3];

            payLines.ToAnimationMap(ref animationMap);

            for (int i = animationMap.GetLowerBound(0); i < slotLines.Count; i++)
            {
                for (int j = animationMap.GetLowerBound(1); j <= animationMap.GetUpperBound(1); j++)
                {
                    slotLines[i].SwitchLight(j, animationMap[i, j] != 0);
                }
            }
        }

        /// <summary>
        /// With reset, every cell is set to whether it lies on this line; without it, the line's
        /// cells are switched on and the rest keep their state, so several lines can be lit one
        /// after another.
        /// </summary>
        public void SwitchLightByLine(PayLine line, bool reset)
        {
            int[,] animationMap = new int[5, 3];

            line.ToAnimationMap(ref animationMap,true);

            for (int i = animationMap.GetLowerBound(0); i < slotLines.Count; i++)
            {
                for (int j = animationMap.GetLowerBound(1); j <= animationMap.GetUpperBound(1); j++)
                {
                    if(reset)
                        slotLines[i].SwitchLight(j, animationMap[i, j] != 0);
                    else
                        if(animationMap[i, j] != 0)
                            slotLines[i].SwitchLight(j, true);
                }
            }
        }


		public void StopWinLineAnimation()
		{
			winLines.StopAnimation();
		}

		/// <summary>
		/// If any pay line wins, raises OnWin, starts the symbol animations and enters Animation;
		/// otherwise ends the spin the same way as Update's no-win path.
		/// </summary>
		public void StartWinning()
        {

			if (payLines.WinCount != 0)
            {
                DoWin();

                StartSlotAnimationByMap();
                this.slotState = SlotMachineState.Animation;
            }
            else
            {
                DoOnWinLinesAnimationFinished(this, EventArgs.Empty);
            }
            
        }

        /// <summary>
        /// Tears down win effects only while they are enabled: disables and resets symbol
        /// animations, unloads the animation player and win-line content, stops and unloads coins
        /// and glows, raises OnStopAnimation and clears win, so a later Finished check sees no win
        /// until StartWin sets one.
        /// </summary>
        public void StopSlotAnimation()
        {
            if (animationEnabled)
            {
                this.slotAnimations.Enabled = false;
                slotAnimations.Reset();

                aniPlayer.UnloadAnimations();
                winLines.UnLoadContent();

                coins.Stop();
                glows.Stop();
                fireworks.Stop();

                coins.UnLoadContent();
                glows.UnLoadContent();

                if (OnStopAnimation != null)
                    OnStopAnimation(this, EventArgs.Empty);

                animationEnabled = false;
                
                win = 0;
            }
        }
        
        /// <summary>
        /// Sets all three rows on every reel to the same light state.
        /// </summary>
        public void SwitchLight(bool value)
        {
            foreach (SlotLine line in SlotLines)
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
        /// Ignored while Finished; in any other state the win lines are told to abort, with
        /// AutoStart passed along.
        /// </summary>
        public void AbortWinAnimation()
        {
			if (slotState != SlotMachineState.Finished)
            {
                winLines.AbortAnimation(AutoStart);
            }
        }

		public void ResetTowers()
		{
			towers.Reset();
        	jackpotWidget.Jackpot = 0;
		}

		public void CollectJackpot()
		{
			jackpotWidget.StartBlinkAnimation();
			manager.SoundManager.PlayMusicNew("jackpotcollect");
		}

        /// <summary>
        /// Treats the point as a 4x4 box that starts one pixel up and left: (10, 20) becomes the
        /// rectangle at (9, 19) of size 4 by 4, tested against bounds.
        /// </summary>
        protected bool IntersectWith(Vector2 position, Rectangle bounds)
        {
            Rectangle size = new Rectangle(((int)position.X - 1), ((int)position.Y - 1), 4, 4);
            return bounds.Intersects(size);
        }

        protected void PlaySoundReelRun()
        {
            manager.SoundManager.PlayMusic(reelrunAsset,false);
        }

        internal void StopReelRunSound(bool force)
        {
            manager.SoundManager.StopMusic(reelrunAsset);
        }

        protected void DoOnWinLineAnimation(object sender, WinLineEventArgs args)
        {
            DoLineWin(args);
        }

        /// <summary>
        /// Raises OnFinished before it sets Ready, so handlers still see the previous state and a
        /// Start called from a handler is ignored.
        /// </summary>
        protected void DoOnWinLinesAnimationFinished(object sender, EventArgs args)
        {
		    if (this.OnFinished != null)
		    {
		        this.OnFinished(this, EventArgs.Empty);
		    }

            slotState = SlotMachineState.Ready;
        }

		protected void DoOnWinLinesAnimationLoopStart(object sender, EventArgs args)
		{
			if (AfterWin != null)
				AfterWin(this, EventArgs.Empty);
		}

        protected void DoWin()
        {
            if (this.OnWin != null)
            {
                this.OnWin(this, EventArgs.Empty);
            }
        }

        protected void DoOnStartWinning()
        {
            if (OnStartWinning != null)
                OnStartWinning(this, EventArgs.Empty);
        }

        protected void DoOnSlotStop(object sender, EventArgs args)
        {
            
        }

        protected void DoLineWin(WinLineEventArgs args)
        {
            if (this.OnLineWin != null)
            {
                this.OnLineWin(this, args);
            }
        }

        protected void DoWinAlert()
        {
            if (OnWinAlert != null)
                OnWinAlert(this, EventArgs.Empty);
        }


	}
}
