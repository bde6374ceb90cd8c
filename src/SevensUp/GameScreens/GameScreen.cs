/*
 * Runs one slot game screen as a state machine over the gameState field. The constructor builds
 * the slot machine, player, gamble ladder, bonus wheel, menu and button bar as hidden child
 * widgets, wires their events to handlers here, and registers the named timers that later states
 * poll. Button clicks and child events set gameState, and Update reads it every frame to drive
 * multi-step sequences: refilling an empty balance, loading the ladder or menu, the top-win wheel
 * followed by jackpot collection, and the ad break. The flags gameStarted, autoStart, collecting
 * and slotFinished, with player.Logic's PunkteGewinn, PunkteKonto and Einsatz, decide which
 * buttons UpdateButtons and SwitchButtons enable.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;

using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Graphics.Screens;
using RENNONEX.Core.Localization;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Logic.Bookkeeper;
using RENNONEX.Core.Sound;
using RENNONEX.SlotLib.Provider;
using RENNONEX.SlotLib.Content;
using RENNONEX.SlotLib.Script;

using RENNONEX.UI;
using RENNONEX.Graphics.Screens;
using RENNONEX.Content.Info;

using RENNONEX.Core.Logic.Exceptions;

using RENNONEX.SlotLib.Common;
using SevensUp.Reels;
using SevensUp.Logic;
using SevensUp.Core.Objects;
using RENNONEX.Objects;
using RENNONEX.Core.Objects;
using SevensUp.Objects;
using SevensUp.Core.SlotLib;

using RENNONEX.Core.Logic.Author;

using RENNONEX.Core.Graphics.Rectangles;
using RENNONEX.Core.Logic.Transactions;

using RENNONEX.Core.Store;

using RENNONEX.SlotLib.Serializer;
using RENNONEX.Core.Logic.Team;
using SevensUp.Core.Particles;

using RENNONEX.Menu;
using SevensUp.Core.Logic;
using SevensUp.Video;

namespace SevensUp.GameScreens

{
    /// <summary>
    /// Screen widget that owns every game child widget, registers them with the manager in
    /// AddedToManager and removes them in RemovedFromManager.
    /// </summary>
    class GameScreen : Widget
    {
        private Slotmachine slotMachine;
        private Player player;
        private Ladder ladder;
        /// <summary>
        /// Current step of the screen's state machine. Button and event handlers write it, and
        /// Update checks it every frame to decide what to do next.
        /// </summary>
        private GameState gameState;
        private GameState oldGameState;
        private PayTableScreen payTableScreen;

        // Other
        private SlotGameBar3 playerUI;
        private Notifier playerNotifier;

        private MenuButton btnSettings;
        private BackgroundLight bkLight;
        private BackgroundLight bkLightWheel;
        /// <summary>
        /// True from the moment a spin starts until its result is collected, lost in the ladder or
        /// settled with no win. While it is set, Update skips the refill check, auto-start and
        /// UpdateButtons, and the settings button stays disabled.
        /// </summary>
        private bool gameStarted;
        /// <summary>
        /// Toggled only by AutoStartButtonClick, which also copies it to slotMachine.AutoStart.
        /// </summary>
        private bool autoStart;
        /// <summary>
        /// Set by PerformCollect while the player's balance is being updated. Update clears it and
        /// zeroes the pending win once player.CollectingDone; AbortGewinnbuchung clears it early.
        /// </summary>
        private bool collecting;

        /// <summary>
        /// Starts true so that switching auto-start on before the first spin starts the AutoStart
        /// timer at once. StartButtonClick sets it to false when a spin begins, and
        /// DoOnSlotmachineFinished sets it back to true for spins that are not top wins.
        /// </summary>
        private bool slotFinished = true;

        MainMenuDialog menuDialog;

        private DialogBox dialogbox;

        private Wheel wheel;

        /// <summary>
        /// Records that the jackpot sequence came from a top win, so JackpotFinish replays the win
        /// with slotMachine.StartWin instead of sending it through ProcessWin.
        /// </summary>
        private bool topwin;

        private ParticleEmitters emitter;

        /// <summary>
        /// Every child is created hidden. Handlers are attached before any spin can fire an event.
        /// </summary>
        public GameScreen(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            player = new Player(manager, this);

            slotMachine = new Slotmachine(manager, this);
            slotMachine.Visible = false;
            slotMachine.Player = player;

            // Reel, win and jackpot events from the slot machine are routed to this screen. The
            // handlers below change gameState and the button bar.
            slotMachine.OnPlayLineFinal += new EventHandler(SlotMachine_OnPlayLineFinal);
            slotMachine.OnFinished += new EventHandler(DoOnSlotmachineFinished);
            slotMachine.OnWin += new EventHandler(DoOnSlotMachineWin);
            slotMachine.AfterWin += new EventHandler(DoAfterSlotMachineWin);
            slotMachine.OnStartWinning += new EventHandler(DoOnSlotMachineStartWinning);
            slotMachine.OnLineWin += new EventHandler<WinLineEventArgs>(slotMachine_OnLineWin);
            slotMachine.OnWinAlert += new EventHandler(slotMachine_OnWinAlert);
            slotMachine.OnStopAnimation += new EventHandler(slotMachine_OnStopAnimation);
            slotMachine.OnAnimation += new EventHandler(SlotMachine_OnAnimation);
            slotMachine.OnClaimJackpot += new EventHandler(SlotMachine_OnClaimJackpot);

            ladder = new Ladder(manager, this, MultiLanguageSupport.FormatLocalizedTexture("Core/Textures/ladder", "ladder"));
            ladder.Visible = false;

            // Losing in the ladder arrives in two steps: OnLoose clears the win, and AfterLoose
            // tears the ladder down and returns to Normal.
            ladder.OnLoose += DoCardGameLoose;
            ladder.AfterLoose += DoCardGameAfterLoose;
            ladder.OnClickCollect += new EventHandler(ladder_OnClickCollect);
            ladder.OnClickGamble += new EventHandler(ladder_OnClickGamble);

            // The paytable is handed the same player.Logic instance that the player widget uses.
            payTableScreen = new PayTableScreen(manager, this, player.Logic);
            payTableScreen.Visible = false;
            payTableScreen.AfterInTransition += new EventHandler(payTableScreen_AfterInTransition);
            payTableScreen.AfterOutTransition += new EventHandler(payTableScreen_AfterOutTransition);

            playerUI = new SlotGameBar3(manager, this);

            // Start blinks from the outset to invite the first spin.
            playerUI.BlinkButton(SlotGameBarButton.Start, true);
            playerUI.OnButtonClick += new EventHandler<SlotGameBarEventArgs>(playerUI_OnButtonClick);
            playerUI.Visible = false;

            playerUI.StatusText = "";
            playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");

            // Addons
            playerNotifier = new Notifier(manager, this);
            playerNotifier.Visible = false;

            menuDialog = new MainMenuDialog(manager, this);
            menuDialog.Visible = false;

            menuDialog.OnHide += menuDialog_OnHide;
            menuDialog.OnCloseMenu += menuDialog_OnExitGame;
            menuDialog.OnNewGame +=menuDialog_OnNewGame;


            // Menu button placed at fixed screen coordinates in the top-right area.
            btnSettings = new MenuButton(manager, this, "Menu/btnMenuSettings");
            btnSettings.TopLeft = new Vector2(1830, 8);
            btnSettings.Visible = false;
            btnSettings.OnClick += new EventHandler(btnSettings_OnClick);

            bkLight = new BackgroundLight(manager, this);
            bkLight.Visible = false;

            bkLightWheel = new BackgroundLight(manager, this);
            // The wheel and ladder backdrop uses a fixed 0.85 opacity. bkLight, used behind the
            // menu, keeps its default.
            bkLightWheel.Opacity = 0.85f;
            bkLightWheel.Visible = false;

            dialogbox = new DialogBox(manager, this);
            dialogbox.Visible = false;

            wheel = new Wheel(manager, this);
            wheel.Visible = false;

            emitter = new ParticleEmitters(manager, this, Color.Orange);
            emitter.Visible = false;

            // Timers
            manager.Timer.AddTimer("timer_menu", TimeSpan.FromMilliseconds(600)); // Timer to prevent menu from closing when pausing
            manager.Timer.AddTimer("AutoStart", TimeSpan.FromMilliseconds(500));
            manager.Timer.AddTimer("Refill", TimeSpan.FromSeconds(0.5));
            manager.Timer.AddTimer("respin", TimeSpan.FromMilliseconds(300));
            manager.Timer.AddTimer("jackpot_wait", TimeSpan.FromMilliseconds(1000));
            manager.Timer.AddTimer("topwin", TimeSpan.FromSeconds(9));
            manager.Timer.AddTimer("ad_wait", TimeSpan.FromSeconds(2));

            // Both events are static, so each GameScreen instance subscribes on its own.
            PlayerAccount.OnAdReadyToShow += new EventHandler<ShowAdEventArgs>(PlayerAccount_OnAdReadyToShow);

            StoreManager.OnPurchased += StoreManager_OnPurchased;

        }

        /// <summary>
        /// Leaves auto-play on a commercial break. Auto-start is toggled off with its sound but
        /// without the notifier message, and gameStarted is cleared. The 5-second notice and the
        /// ad_wait timer run together, and AdBreakStart in Update shows the interstitial when the
        /// timer fires.
        /// </summary>
        protected void ShowAd()
        {
            if (autoStart)
            {
                // autoStart is true here, so this toggle turns it off.
                AutoStartButtonClick(false, false);
            }

            gameStarted = false;

            playerNotifier.Show("COMMERCIAL BREAK: PLEASE WAIT...", TimeSpan.FromSeconds(5));
            manager.Timer.StartTimer("ad_wait");
            gameState = GameState.AdBreakStart;
        }

        /// <summary>
        /// Answers the account's ad request through e.CanShowAdd.
        /// </summary>
        void PlayerAccount_OnAdReadyToShow(object sender, ShowAdEventArgs e)
        {
            // Additional conditions here when showing ad is not allowed, eg: while topwin is running
            e.CanShowAdd = GameStateIs(GameState.Normal) && !slotMachine.TopWin && slotMachine.SlotState != SlotMachineState.Animation && slotMachine.SlotState != SlotMachineState.Finished;

            if (e.CanShowAdd)
            {
                ShowAd();
            }
        }

        /// <summary>
        /// Jumps straight to WheelEnd. The next Update then starts jackpot collection without
        /// running the wheel, and topwin keeps whatever value it already had.
        /// </summary>
        void SlotMachine_OnClaimJackpot(object sender, EventArgs e)
        {
            gameState = GameState.WheelEnd;
            

        }

        /// <summary>
        /// Books the total of all paying lines as the pending win, passing the animation length
        /// computed from the same pay lines.
        /// </summary>
        void SlotMachine_OnPlayLineFinal(object sender, EventArgs e)
        {
            player.ActionPunkteGewinn(slotMachine.PayLines.CalcTotalWin(), WinLineHelper.WinAnimationDuration(slotMachine.PayLines));
        }

        /// <summary>
        /// Auto-start cannot be toggled while a win animates. SwitchButtons then shows Skip in
        /// place of Start.
        /// </summary>
        void SlotMachine_OnAnimation(object sender, EventArgs e)
        {
            playerUI.EnableButton(SlotGameBarButton.Autostart, false);
            SwitchButtons();
        }

        void StoreManager_OnPurchased(object sender, PurchasedEventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// Opens the menu whenever the account reports that an internet connection is needed.
        /// Called on activation and after initialisation.
        /// </summary>
        protected void CheckTrialExpired()
        {
            if (PlayerAccount.Instance.InternetIsNeeded)
            {
                ShowMenu();
            }
        }

        void btnSettings_OnClick(object sender, EventArgs e)
        {
            // Plays the click sound, then starts loading the menu.
            manager.SoundManager.PlaySound("click", false);

            ShowMenu();
        }

        // Public
        public void DoActivated()
        {
            // Each time the app is reactivated, re-checks whether the menu must be forced open.
            CheckTrialExpired();
        }

        /// <summary>
        /// Persists the balance when the app is deactivated. The logic is synced into the account
        /// before the account is saved and its credits are sent to the network, so both receive
        /// current values. A full garbage collection follows.
        /// </summary>
        public void DoDeactivated()
        {
            player.Logic.SyncToAccount();
            PlayerAccount.Instance.SaveToIsolatedStorage();

            PlayerAccount.Instance.Net_UpdateCredits(true);
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        protected override void DoAfterInTransition()
        {
            base.DoAfterInTransition();

            
        }

        /// <summary>
        /// Only syncs the logic into the account. It neither saves to storage nor updates the
        /// network.
        /// </summary>
        public void SaveState()
        {
            
            player.Logic.SyncToAccount();

        }

        // Callbacks
        void menu_OnReturnToLobby(object sender, EventArgs e)
        {
            ExitGame();
        }

        /// <summary>
        /// The ladder's own Gamble button follows the same path as the bar's Gamble button.
        /// </summary>
        void ladder_OnClickGamble(object sender, EventArgs e)
        {
            GambleCardsButtonClick();
        }

        void ladder_OnClickCollect(object sender, EventArgs e)
        {
            CollectButtonClick();
        }

        void ladder_OnGameOver(object sender, EventArgs e)
        {
            bkLightWheel.FadeOutTransition(TimeSpan.FromMilliseconds(200));
        }

        /// <summary>
        /// Shows the number and payout of the line that just won.
        /// </summary>
        void slotMachine_OnLineWin(object sender, WinLineEventArgs e)
        {
            playerUI.UpdateLinePays(e.Line.Line, e.Line.LinePayout, false);
        }

        /// <summary>
        /// Clears both the game and line payout displays when the win animation stops.
        /// </summary>
        void slotMachine_OnStopAnimation(object sender, EventArgs e)
        {
            playerUI.UpdateGamePays(0);
            playerUI.UpdateLinePays(0, 0, false);
        }

        /// <summary>
        /// Sets Exiting first so that Update keeps the controls disabled. It then saves exactly as
        /// DoDeactivated does and stops the win animation before asking the game to exit.
        /// </summary>
        void ExitGame()
        {
            gameState = GameState.Exiting;

            DisableControlsFull();
            player.Logic.SyncToAccount();
            PlayerAccount.Instance.SaveToIsolatedStorage();
            PlayerAccount.Instance.Net_UpdateCredits(true);
            slotMachine.StopWinAnimation();

            manager.Game.Exit();
        }

        void Instance_OnShow(object sender, EventArgs e)
        {
            menu_OnExitGame(this, EventArgs.Empty);
        }

        /// <summary>
        /// The paytable button appears pressed only while the paytable screen is shown.
        /// </summary>
        protected void payTableScreen_AfterOutTransition(object sender, EventArgs e)
        {
            playerUI.DownButton(SlotGameBarButton.Paytable, false);
        }

        protected void payTableScreen_AfterInTransition(object sender, EventArgs e)
        {
            playerUI.DownButton(SlotGameBarButton.Paytable, true);
        }

        /// <summary>
        /// Shows the running total of all paying lines.
        /// </summary>
        void slotMachine_OnWinAlert(object sender, EventArgs e)
        {
            playerUI.UpdateGamePays(slotMachine.PayLines.CalcTotalWin());
        }

        /// <summary>
        /// Stops the win animation and fades the screen out over 500 ms.
        /// </summary>
        void menu_OnExitGame(object sender, EventArgs e)
        {
            slotMachine.StopWinAnimation();


            ExitWidget(false, true, TimeSpan.FromMilliseconds(500));
        }


        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void DoSetFocus()
        {
            base.DoSetFocus();
        }

        /// <summary>
        /// Back-button handling. The checks run in priority order: a running auto-play is stopped
        /// first, then the back action depends on the current state.
        /// </summary>
        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // Lock Game when GUI is used
            #region GUI

            if (gameState == GameState.GambleCardsLoading)
            {
                // While the ladder loads, all input is swallowed. base.HandleInput is skipped too,
                // so child widgets get no touches either.
                return;
            }

            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                // Back does nothing during the jackpot, wheel and menu-loading states, so those
                // sequences cannot be interrupted.
                if (GameStateIs(GameState.JackpotCollect) || GameStateIs(GameState.JackpotFinish) || GameStateIs(GameState.MenuLoading) || GameStateIs(GameState.Wheel) || GameStateIs(GameState.WheelStart) || GameStateIs(GameState.WheelLoading) || GameStateIs(GameState.WheelEnd))
                    return;

                if (autoStart)
                {
                    // Back first stops auto-play and shows the notifier message. It does nothing
                    // else on that press.
                    AutoStartButtonClick(true, false);
                }
                else
                    if (GameStateIs(GameState.Choose))
                    {
                        // When a win awaits a decision, back collects it.
                        CollectButtonClick();
                    }
                    else if (GameStateIs(GameState.GambleCards))
                    {
                        // Inside the ladder, back leaves the ladder, collecting if it can.
                        ExitLadderGame();
                    }
                    else if (gameState == GameState.Menu && !menuDialog.InAnimation)
                    {
                        // In an open menu that is not animating, back closes the menu when it can
                        // be closed, and otherwise exits the game.
                        if (menuDialog.CanClose)
                        {
                            HideMenu();
                        }
                        else
                        {
                            ExitGame();
                        }
                    }
                    else
                    {
                        // In any other state, back opens the menu.
                        ShowMenu();
                    }
            }
            #endregion
            // Touches and gestures reach child widgets only through this call.
            base.HandleInput(touchState, gestures);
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
        /// Per-frame driver. It refreshes button states between spins, finishes booking, triggers
        /// auto-spins, and then advances gameState. Some states return early, which skips
        /// base.Update for that frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Check trial state
            if (!PlayerAccount.Instance.Enabled)
            {
                // With the account disabled, every control stays off and nothing else runs, child
                // widgets included.
                DisableControlsFull();
                return;
            }

            // Calc button states
            if (!gameStarted)
            {

                // Refill check, only between spins. It fires when no win is pending and the
                // balance cannot cover the bet. For example, PunkteKonto 40 with Einsatz 50
                // qualifies, as does a balance of 0.
                if (!GameStateIs(GameState.Refilling))
                {
                    
                    // Check Refill
                    if (!GameStateIs(GameState.RefillStarted) && player.Logic.PunkteGewinn == 0)
                        if (player.Logic.PunkteKonto == 0 || player.Logic.PunkteKonto < player.Logic.Einsatz)
                            if (autoStart)
                                AutoStartButtonClick(false, false);


                    // Only in Normal does the low balance start a refill. The Refill timer delays
                    // the credit, and RefillStarted below completes it.
                    if (!GameStateIs(GameState.RefillStarted) && player.Logic.PunkteGewinn == 0)
                        if (player.Logic.PunkteKonto == 0 || player.Logic.PunkteKonto < player.Logic.Einsatz)
                            if (GameStateIs(GameState.Normal))
                            {
                                gameState = GameState.RefillStarted;

                                if (autoStart)
                                    AutoStartButtonClick(false, false);

                                manager.Timer.StartTimer("Refill");
                            }
                }

                // Button availability is recomputed every frame between spins.
                UpdateButtons();
            }

            // Check if collecting is during
            if (collecting && player.CollectingDone)
            {
                // Booking has finished, so the pending win is zeroed, the credits are pushed to
                // the network, and the status returns to game over.
                collecting = false;

                player.ActionPunkteGewinn(0, false);
                PlayerAccount.Instance.Net_UpdateCredits(false);
                playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
            }

            // Starts the next auto-spin in Normal once the previous result has been booked, the
            // player has not just collected, and CheckTimer("AutoStart") returns true.
            if (!gameStarted)
            {
                if (GameStateIs(GameState.Normal))
                    if (!player.JustCollected)
                        if (autoStart)
                            if (player.CollectingDone)
                            {
                                if (manager.Timer.CheckTimer("AutoStart"))
                                {


                                        StartButtonClick();

                                }
                            }
            }

           

            switch (gameState)
            {                
                // While a win awaits Collect or Gamble, Collect stays disabled until the ladder
                // has finished loading. The settings button is locked.
                case GameState.Choose:
                    playerUI.EnableButton(SlotGameBarButton.Collect, !Ladder.IsLoading);
                    playerUI.EnableButton(SlotGameBarButton.Gamble, true);
                    btnSettings.Enabled = false;
                    break;

                // Every frame, the ladder's current amount is copied into the pending win until
                // the ladder reports game over.
                case GameState.GambleCards:
                    
                    DisableControlsFull();
                    
                    if (!ladder.GameOver)
                    player.ActionPunkteGewinn(ladder.Punkte, false);
                    break;

                // Waits on the static Ladder.IsLoading and skips base.Update until it clears. The
                // backdrop then fades in, the ladder starts with the current pending win, and the
                // bar is switched to the ladder layout.
                case GameState.GambleCardsLoading:

                    DisableControls();

                    if (Ladder.IsLoading)
                        return;

                    bkLightWheel.FadeInTransition(TimeSpan.FromMilliseconds(200));
                    ladder.Start(player.Logic.PunkteGewinn);

                    gameState = GameState.GambleCards;
                    SwitchButtons();
                    break;
                

                case GameState.Exiting:
                    DisableControls();
                    break;

                // Waits for the Refill timer, skipping base.Update until it fires. The player then
                // gets 2500 credits, with the cash sound.
                case GameState.RefillStarted:
                    
                    if (!manager.Timer.CheckTimer("Refill"))
                        return;

                    player.ActionRefill(2500);
                    gameState = GameState.Refilling;
                    manager.SoundManager.PlaySound("cash", false);

                    break;

                // Once the refill has been booked, trial accounts go to an ad break. Other
                // accounts return to Normal with Start blinking.
                case GameState.Refilling:
                    
                    DisableControlsFull();

                    if (player.CollectingDone)
                    {
                        if (PlayerAccount.Instance.Trial)
                        {
                            ShowAd();
                        }
                        else
                        {
                            gameState = GameState.Normal;
                            playerUI.BlinkButton(SlotGameBarButton.Start, true);
                        }
                    }
                    break;

                // Waits for the menu to finish loading, then fades in its backdrop and shows it.
                case GameState.MenuLoading:

                    DisableControlsFull();

                    if (!menuDialog.IsLoading)
                    {
                        bkLight.FadeInTransition(TimeSpan.FromMilliseconds(200));
                        menuDialog.Show();
                        gameState = GameState.Menu;
                    }

                    break;

                case GameState.Menu:

                    DisableControlsFull();
                    break;

                // Lasts one frame. It starts the 9-second topwin timer and the top-win song, marks
                // topwin, and moves on to WheelStart.
                case GameState.TopWin:
                    {
                        DisableControlsFull();

                        manager.Timer.StartTimer("topwin");

                        manager.SoundManager.PlaySong("topwin", false, 0.4f);
                        topwin = true;

                        gameState = GameState.WheelStart;
                    }
                    break;

                // Keeps the fireworks running until the topwin timer fires, then begins loading
                // the wheel.
                case GameState.WheelStart:
                    DisableControlsFull();
                    if (manager.Timer.CheckTimer("topwin"))
                    {

                        wheel.BeginLoading();
                        gameState = GameState.WheelLoading;

                    
                    }
                    break;

                // Waits on the static Wheel.IsLoading. It then stops the fireworks and starts the
                // wheel with the slot machine's CashGames.
                case GameState.WheelLoading:
                    DisableControlsFull();
                    if (!Wheel.IsLoading)
                    {
                            slotMachine.StopFireworks();

                        gameState = GameState.Wheel;
                        wheel.Start(slotMachine.CashGames);
                    }
                    break;

                // When the wheel finishes, its Win becomes the pending win, and jackpot collection
                // follows.
                case GameState.Wheel:
                    DisableControlsFull();
                    if (wheel.Finished)
                    {
                        gameState = GameState.WheelEnd;
                        player.ActionPunkteGewinn(wheel.Win, false);
                    }
                    break;

                // Lasts one frame and is also reached from OnClaimJackpot. It restarts
                // jackpot_wait with 2.8 s, triggers the slot machine's jackpot collection, and
                // waits in JackpotCollect.
                case GameState.WheelEnd:
                    DisableControlsFull();
                    manager.Timer.StartTimer("jackpot_wait", TimeSpan.FromSeconds(2.8));
                    slotMachine.CollectJackpot();
                    gameState = GameState.JackpotCollect;
                    break;

                // After 2.8 s it books the jackpot as the pending win with the animated flag set
                // and resets the towers. A further 1.5 s wait follows.
                case GameState.JackpotCollect:
                    DisableControlsFull();
                    if (manager.Timer.CheckTimer("jackpot_wait"))
                    {
                        manager.SoundManager.PlaySoundNew("cashsound2");
                        player.ActionPunkteGewinn(slotMachine.Jackpot, true);
                        slotMachine.ResetTowers();
                        manager.Timer.StartTimer("jackpot_wait", TimeSpan.FromSeconds(1.5));
                        gameState = GameState.JackpotFinish;
                    }
                    break;

                // After the 1.5 s wait, a top win is replayed through StartWin with Skip enabled
                // and the state left at Normal. Any other jackpot goes through ProcessWin, which
                // collects it or offers the ladder. topwin is cleared on both paths.
                case GameState.JackpotFinish:
                    DisableControlsFull();
                    if (manager.Timer.CheckTimer("jackpot_wait"))
                    {
                        gameState = GameState.Normal;

                        int win = player.Logic.PunkteGewinn;


                        if (topwin)
                        {
                            gameState = GameState.Normal;

                            playerUI.EnableButton(SlotGameBarButton.Skip, true);

                            slotMachine.StartWin(win);
                        }
                        else
                        {
                            ProcessWin(player.Logic.PunkteGewinn);
                        }


                        topwin = false;
                    }
                    break;



                // Shows the interstitial once the 2-second ad_wait timer fires.
                case GameState.AdBreakStart:
                    DisableControlsFull();
                    if (manager.Timer.CheckTimer("ad_wait"))
                    {
                        RENNONEX.Core.AdNetworks.AdMob.AdMobInterstitial.ShowAd();

                        gameState = GameState.AdBreakShowing;
                    }
                    break;

                // Polls the interstitial until it closes, then returns to Normal and rebuilds the
                // bar.
                case GameState.AdBreakShowing:
                    DisableControlsFull();
                    if (!RENNONEX.Core.AdNetworks.AdMob.AdMobInterstitial.IsActive)
                    {
                        gameState = GameState.Normal;
                        SwitchButtons();
                        UpdateButtons();
                    }
                    break;
            }

            base.Update(gameTime);
        }

        #region Button functions
        /// <summary>
        /// Recomputes which buttons are enabled between spins. collectingDone combines finished
        /// booking, a paytable that is not transitioning, and a player who can play.
        /// </summary>
        protected void UpdateButtons()
        {
            bool collectingDone = player.CollectingDone && !payTableScreen.InTransition && player.CanPlay;

            // && binds tighter than ||, so Start is enabled either when idle without auto-play or
            // while a win animates, where it acts as skip. Skip always follows Start.
            playerUI.EnableButton(SlotGameBarButton.Start, player.CanPlay && collectingDone && !autoStart || slotMachine.SlotState == SlotMachineState.Animation);
            playerUI.EnableButton(SlotGameBarButton.Skip, playerUI.ButtonIsEnabled(SlotGameBarButton.Start));

            // Bet changes also require a positive balance and are locked while a jackpot value is
            // held.
            playerUI.EnableButton(SlotGameBarButton.BetInc, collectingDone && player.Logic.PunkteKonto > 0 && !autoStart && player.Logic.CanIncBet() && slotMachine.Jackpot == 0);
            playerUI.EnableButton(SlotGameBarButton.BetDec, collectingDone && player.Logic.PunkteKonto > 0 && !autoStart && player.Logic.CanDecBet() && slotMachine.Jackpot == 0);

            playerUI.EnableButton(SlotGameBarButton.Paytable, collectingDone && !autoStart && !payTableScreen.InTransition);

            playerUI.EnableButton(SlotGameBarButton.Autostart, !payTableScreen.InTransition);

            playerUI.EnableButton(SlotGameBarButton.Gamble, GameStateIs(GameState.Choose));

            // Tapping to collect the jackpot is allowed only while Start is enabled and auto-play
            // is off.
            slotMachine.CanCollectJackpot = playerUI.ButtonIsEnabled(SlotGameBarButton.Start) && !autoStart;
            

            btnSettings.Enabled = (!gameStarted && collectingDone && !GameStateIs(GameState.MenuLoading) && !GameStateIs(GameState.Menu));

            // Auto-start is disabled while booking runs, overriding the paytable-based value set
            // above.
            if (!player.CollectingDone)
            {
                playerUI.EnableButton(SlotGameBarButton.Autostart, false);
            }
        }

        /// <summary>
        /// Disables every gameplay button except Autostart, so auto-play can still be toggled
        /// during loading and the Exiting state.
        /// </summary>
        protected void DisableControls()
        {
            playerUI.EnableButton(SlotGameBarButton.Start, false);
            playerUI.EnableButton(SlotGameBarButton.BetInc, false);
            playerUI.EnableButton(SlotGameBarButton.BetDec, false);
            playerUI.EnableButton(SlotGameBarButton.Gamble, false);
            playerUI.EnableButton(SlotGameBarButton.Paytable, false);
            playerUI.EnableButton(SlotGameBarButton.Collect, false);

            playerUI.EnableButton(SlotGameBarButton.Skip, false);

            slotMachine.CanCollectJackpot = false;
        }

        /// <summary>
        /// Same as DisableControls but also disables Autostart. It is used by states that must not
        /// be interrupted.
        /// </summary>
        protected void DisableControlsFull()
        {
            playerUI.EnableButton(SlotGameBarButton.Start, false);
            playerUI.EnableButton(SlotGameBarButton.BetInc, false);
            playerUI.EnableButton(SlotGameBarButton.BetDec, false);
            playerUI.EnableButton(SlotGameBarButton.Gamble, false);
            playerUI.EnableButton(SlotGameBarButton.Paytable, false);
            playerUI.EnableButton(SlotGameBarButton.Collect, false);
            playerUI.EnableButton(SlotGameBarButton.Autostart, false);

            playerUI.EnableButton(SlotGameBarButton.Skip, false);

            slotMachine.CanCollectJackpot = false;
        }


        /// <summary>
        /// Only a notifier message appears. payTableScreen itself is not shown here.
        /// </summary>
        protected void ShowPayTable()
        {
            playerNotifier.Show("NO GAME INFORMATION AVAILABLE", TimeSpan.FromSeconds(2));
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Registers the children with the manager. The slot machine's glow, coin and firework
        /// layers are registered as separate widgets.
        /// </summary>
        public override void AddedToManager()
        {
            manager.AddWidget(slotMachine);
            manager.AddWidget(payTableScreen);
            manager.AddWidget(player);
            manager.AddWidget(playerUI);
            manager.AddWidget(dialogbox);


            manager.AddWidget(slotMachine.Glows);
            manager.AddWidget(slotMachine.Coins);
            manager.AddWidget(slotMachine.Fireworks);

           

            manager.AddWidget(bkLightWheel);
            manager.AddWidget(ladder);

            manager.AddWidget(btnSettings);

            manager.AddWidget(playerNotifier);

            manager.AddWidget(bkLight);
            manager.AddWidget(menuDialog);

            manager.AddWidget(wheel);

            manager.AddWidget(emitter);
            

            base.AddedToManager();
        }

        /// <summary>
        /// Removes every widget that AddedToManager registered.
        /// </summary>
        public override void RemovedFromManager()
        {
            manager.RemoveWidget(btnSettings);
            manager.RemoveWidget(ladder);

            manager.RemoveWidget(slotMachine.Glows);
            manager.RemoveWidget(slotMachine.Coins);
            manager.RemoveWidget(slotMachine.Fireworks);

            manager.RemoveWidget(bkLightWheel);

            manager.RemoveWidget(bkLight);

            manager.RemoveWidget(slotMachine);
            manager.RemoveWidget(player);
            manager.RemoveWidget(payTableScreen);
            manager.RemoveWidget(playerUI);
            manager.RemoveWidget(playerNotifier);
            manager.RemoveWidget(menuDialog);

            manager.RemoveWidget(dialogbox);

            manager.RemoveWidget(wheel);

            manager.RemoveWidget(emitter);

            
            base.RemovedFromManager();
        }

        /// <summary>
        /// Loads the player's balance from the account, links the button bar, refreshes the bet
        /// display, and then checks whether the menu must be forced open.
        /// </summary>
        protected override void DoInitWidget()
        {
            base.DoInitWidget();

            // Load player 
            player.Logic.SyncWithAccount();
            player.PlayerUI = playerUI;
            player.ActionUpdateEinsatz();

            CheckTrialExpired();
        }

        /// <summary>
        /// Fades the listed children together with the screen itself.
        /// </summary>
        public override void FadeInTransition(TimeSpan time)
        {
            wheel.FadeInTransition(time);

            slotMachine.FadeInTransition(time);
            player.FadeInTransition(time);
            playerUI.FadeInTransition(time);
            btnSettings.FadeInTransition(time);
                    

            base.FadeInTransition(time);
        }

        public override void FadeOutTransition(TimeSpan time)
        {
            slotMachine.FadeOutTransition(time);
            player.FadeOutTransition(time);
            playerUI.FadeOutTransition(time);
            btnSettings.FadeOutTransition(time);

            base.FadeOutTransition(time);
        }

        /// <summary>
        /// Picks which five buttons the bar shows for the current state. States not listed leave
        /// the bar unchanged.
        /// </summary>
        protected void SwitchButtons()
        {
            switch (gameState)
            {
                case GameState.Normal:
                case GameState.GambleCards:
                    {
                        // Skip replaces Start while the reels are starting, spinning or animating
                        // a win, provided booking has finished. Under auto-play, Skip appears only
                        // during the win animation.
                        bool spinButton = player.CollectingDone && (slotMachine.SlotState == SlotMachineState.Spinning || slotMachine.SlotState == SlotMachineState.Starting || slotMachine.SlotState == SlotMachineState.Animation);

                        if (spinButton)
                        {
                            if (autoStart)
                            {
                                spinButton = slotMachine.SlotState == SlotMachineState.Animation;
                            }
                        }

                        // Under auto-play the Stop button takes the Autostart slot.
                        playerUI.SwitchButton(
                                   spinButton ? SlotGameBarButton.Skip : SlotGameBarButton.Start,
                                   SlotGameBarButton.BetInc,
                                   SlotGameBarButton.BetDec,
                                   SlotGameBarButton.Paytable,
                                   autoStart ? SlotGameBarButton.Stop : SlotGameBarButton.Autostart);
                    }
                    break;

                // A pending win swaps in Collect and Gamble in place of the spin controls.
                case GameState.Choose:

                    playerUI.SwitchButton(
                                    SlotGameBarButton.Collect,
                                    SlotGameBarButton.Gamble,
                                    SlotGameBarButton.BetInc,
                                    SlotGameBarButton.BetDec,
                                    SlotGameBarButton.Paytable);

                    break;
            }

            // Collect and Gamble blink whenever a win can be collected or gambled further.
            switch (gameState)
            {
                case GameState.Choose:
                    playerUI.BlinkButton(SlotGameBarButton.Collect, true);
                    playerUI.BlinkButton(SlotGameBarButton.Gamble, true);
                    break;

                case GameState.GambleCards:
                    playerUI.BlinkButton(SlotGameBarButton.Collect, true);
                    playerUI.BlinkButton(SlotGameBarButton.Gamble, true);
                    break;
            }
        }

        protected bool GameStateIs(GameState state)
        {
            return gameState == state;
        }

        /// <summary>
        /// Stops the win animation on both the bar and the reels.
        /// </summary>
        protected void AbortWinAnimation()
        {
            playerUI.AbortAnimation();
            slotMachine.AbortWinAnimation();
        }

        /// <summary>
        /// Cancels a balance update in progress. Called before a new spin or a bet change so that
        /// booking does not overlap them.
        /// </summary>
        protected void AbortGewinnbuchung()
        {
            if (collecting)
            {
                collecting = false;
                player.ActionAbortUpdatePunkteKonto();
            }
        }

        /// <summary>
        /// The Start and Skip buttons act according to the reel state: skip a win animation, stop
        /// spinning reels, ignore Starting and Finished, or begin a new spin from Ready.
        /// </summary>
        protected void StartButtonClick()
        {
            switch (slotMachine.SlotState)
            {
                case SlotMachineState.Animation:

                    // The animation is aborted only when the slot machine reports that it can be
                    // stopped. Start is then disabled until the bar is refreshed.
                    if (slotMachine.CanStop)
                    {
                        AbortWinAnimation();

                        playerUI.EnableButton(SlotGameBarButton.Start, false);



                    }

                    break;

                case SlotMachineState.Spinning:
                    slotMachine.Stop();

                        break;

                case SlotMachineState.Starting:
                case SlotMachineState.Finished:
                        break;

                // A spin starts only between games, when the player can play and the state is
                // Normal. The bet, paytable and gamble buttons are locked, and both gameStarted
                // and slotFinished are updated.
                case SlotMachineState.Ready:
                    AbortGewinnbuchung();

                    if (!gameStarted)
                        if (player.CanPlay)
                            if (GameStateIs(GameState.Normal))
                            {
                                slotMachine.StopWinAnimation();
                                player.ActionStartGame(false);
                                
                                slotMachine.Start();

                                SwitchButtons();

                                playerUI.EnableButton(SlotGameBarButton.BetInc, false);
                                playerUI.EnableButton(SlotGameBarButton.BetDec, false);
                                playerUI.EnableButton(SlotGameBarButton.Paytable, false);
                                playerUI.EnableButton(SlotGameBarButton.Gamble, false);

                                gameStarted = true;
                                slotFinished = false;

                                btnSettings.Enabled = false;
                                    

                            }

                        // The luck status is set on every Ready press, even when no spin starts.
                        playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_luck");

                    break;
            }

        }

        /// <summary>
        /// Changes the bet only in Normal. It stops the win animation and resets the pay lines so
        /// that previous wins are no longer shown.
        /// </summary>
        protected void BetButtonClick(bool increase)
        {
            

            AbortGewinnbuchung();

            if (GameStateIs(GameState.Normal))
            {
                player.ActionBetUpdate(increase);
                slotMachine.StopWinAnimation();
                manager.SoundManager.PlaySoundNew("changebet");

                slotMachine.PayLines.Reset();
            }
        }

        protected void CollectButtonClick()
        {
            Collect(false);

        }

        /// <summary>
        /// In Choose, the waiting music stops. In GambleCards, the ladder's amount becomes the
        /// pending win and the backdrop fades out. Both paths then start booking, return to Normal
        /// and blink Start.
        /// </summary>
        protected void Collect(bool delayed)
        {
            switch (gameState)
            {
                case GameState.Choose:
                    manager.SoundManager.StopMusic("musicloopwait");
                    break;

                case GameState.GambleCards:
                    player.ActionPunkteGewinn(ladder.Punkte, false);
                    bkLightWheel.FadeOutTransition(TimeSpan.FromMilliseconds(200));
                    break;
            }

            
            PerformCollect();
            gameState = GameState.Normal;

            gameStarted = false;
            SwitchButtons();
            playerUI.BlinkButton(SlotGameBarButton.Start, true);
        }

        /// <summary>
        /// Inside the ladder, Gamble pushes the ladder. Otherwise it stops the win and the waiting
        /// music and begins loading the ladder, which Update starts once it has loaded.
        /// </summary>
        protected void GambleCardsButtonClick()
        {
            
            if (GameStateIs(GameState.GambleCards))
            {
                
                ladder.Push();
                return;
            }

            slotMachine.StopWinAnimation();
            manager.SoundManager.StopMusic("musicloopwait");
            DisableControls();

            gameState = GameState.GambleCardsLoading;
            ladder.BeginLoading();
        }

        /// <summary>
        /// Toggles auto-play. showmessage shows the on or off notice, and silent suppresses the
        /// toggle sound.
        /// </summary>
        protected void AutoStartButtonClick(bool showmessage, bool silent)
        {
            autoStart = !autoStart;

            playerUI.DownButton(SlotGameBarButton.Autostart, autoStart);

            if (autoStart)
            {
                if (!silent) manager.SoundManager.PlaySound("buttonAutoPlayOn", false);

                // Turned on between spins, it starts the AutoStart timer and collects any pending
                // win so that the next auto-spin can begin.
                if (slotFinished)
                {
                    manager.Timer.StartTimer("AutoStart");

                    if (player.Logic.PunkteGewinn > 0)
                    {
                        CollectButtonClick();
                    }

                }


            }
            else
            {
                if (!silent) manager.SoundManager.PlaySound("buttonAutoPlayOff", false);

                // Turned off between spins, it swaps Stop back to Autostart at once. During a
                // spin, Stop is disabled instead, and DoOnSlotmachineFinished swaps the buttons
                // later.
                if (!gameStarted)
                {
                    playerUI.SwitchButton(SlotGameBarButton.Stop, false);
                    playerUI.SwitchButton(SlotGameBarButton.Autostart, true);
                }
                
            }

            // The slot machine keeps its own copy of the flag, set after every toggle.
            slotMachine.AutoStart = autoStart;

            if (autoStart)
            {

                playerUI.SwitchButton(SlotGameBarButton.Autostart, false);
                playerUI.SwitchButton(SlotGameBarButton.Stop, true);
                playerUI.DownButton(SlotGameBarButton.Stop, true);

                playerUI.EnableButton(SlotGameBarButton.Stop, true);
            }
            else
                if (gameStarted)
                {
                    playerUI.EnableButton(SlotGameBarButton.Stop, false);
                }
                



            if (showmessage)
                playerNotifier.Show(MultiLanguageSupport.GetLocalizedString(autoStart ? "autostart_on" : "autostart_off"), TimeSpan.FromMilliseconds(1000));

        }

        protected void PayTableButtonClick(object sender, EventArgs e)
        {
            manager.SoundManager.PlaySoundNew("click");

                ShowPayTable();
            
        }

        /// <summary>
        /// Dispatches bar clicks. Start and Skip share one handler, as do Stop and Autostart, which
        /// differ only in which button is visible.
        /// </summary>
        void playerUI_OnButtonClick(object sender, SlotGameBarEventArgs e)
        {
            switch (e.Button)
            {
                case SlotGameBarButton.Start:
                case SlotGameBarButton.Skip:
                    StartButtonClick();
                    break;

                case SlotGameBarButton.Stop:
                    AutoStartButtonClick(true, false);
                    break;

                case SlotGameBarButton.BetInc:
                    BetButtonClick(true);
                    break;

                case SlotGameBarButton.BetDec:
                    BetButtonClick(false);
                    break;

                case SlotGameBarButton.Autostart:
                    AutoStartButtonClick(true, false);
                    break;

                case SlotGameBarButton.Collect:
                    CollectButtonClick();
                    break;

                case SlotGameBarButton.Gamble:
                    GambleCardsButtonClick();
                    break;

                case SlotGameBarButton.Paytable:
                    PayTableButtonClick(this, EventArgs.Empty);
                    break;
            }
        }

        /// <summary>
        /// Shows the total win and, in Normal, enables Start and Skip so the player can skip the
        /// win animation.
        /// </summary>
        protected void DoOnSlotMachineStartWinning(object sender, EventArgs args)
        {
            playerUI.UpdateGamePays(slotMachine.PayLines.CalcTotalWin());

            if (GameStateIs(GameState.Normal))
            {
                playerUI.EnableButton(SlotGameBarButton.Start, true);
                playerUI.EnableButton(SlotGameBarButton.Skip, true);
            }

          }
        /// <summary>
        /// Runs when the reels finish. A top win leaves the normal path for the TopWin sequence.
        /// Otherwise the result is either handed to ProcessWin or booked as a loss.
        /// </summary>
        protected void DoOnSlotmachineFinished(object sender, EventArgs args)
        {
            // Check topwin

            if (slotMachine.TopWin)
            {
                // Auto-play is switched off silently before the top-win sequence starts.
                if (autoStart)
                    AutoStartButtonClick(false, true);

                gameState = GameState.TopWin;
                playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_topwin");

                slotMachine.StartFireworks();

                emitter.Enabled = true;

                // Returning here leaves slotFinished false and the bar unchanged until the jackpot
                // sequence ends.
                return;
            }


            if (!autoStart)
                if (GameStateIs(GameState.Normal))
                    playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");

            SwitchButtons();

            switch (gameState)
            {
                case GameState.Normal:
                    {
                        // With a pending win, ProcessWin decides whether to collect or gamble.
                        // Without one, the balance update is started and the game ends at once.
                        if (player.Logic.PunkteGewinn > 0)
                        {
                            ProcessWin(player.Logic.PunkteGewinn);
                        }
                        else
                        {
                            player.ActionUpdatePunkteKonto(false);
                            gameStarted = false;

                            if (!autoStart)
                                playerUI.BlinkButton(SlotGameBarButton.Start, true);
                        }

                        
                        // ProcessWin may have moved the state to Choose. Only when it has not is
                        // the Stop or Autostart button restored.
                        if (gameState != GameState.Choose)
                        {
                            playerUI.SwitchButton(SlotGameBarButton.Stop, autoStart);
                            playerUI.SwitchButton(SlotGameBarButton.Autostart, !autoStart);
                        }
                    }
                    break;

                case GameState.Choose:
                    manager.SoundManager.PlayMusic("musicloopwait", true);
                    break;
            }

            slotFinished = true;
        }

        /// <summary>
        /// Under auto-play, or when the win exceeds 12000, the win is collected at once. For
        /// example, 15000 is collected, while 8000 without auto-play waits in Choose for Collect or
        /// Gamble, with the waiting music looping.
        /// </summary>
        protected void ProcessWin(int win)
        {
            if (autoStart || win > 12000)
            {
                gameState = GameState.Normal;
                Collect(autoStart);
            }
            else
            {
                manager.SoundManager.PlayMusic("musicloopwait", true);
                gameState = GameState.Choose;
                playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gamble");
            }

            SwitchButtons();
        }

        protected void DoOnSlotMachineWin(object sender, EventArgs args)
        {
            playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_win");
        }

        protected void DoAfterSlotMachineWin(object sender, EventArgs args)
        {
            
        }

        /// <summary>
        /// Losing the ladder discards the pending win and refreshes the bet display.
        /// </summary>
        protected void DoCardGameLoose(object sender, EventArgs args)
        {
            player.ActionPunkteGewinn(0, false);
            player.ActionUpdateEinsatz();
            playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
        }

        /// <summary>
        /// Closes the ladder and returns to Normal with Start blinking, ready for a new spin.
        /// </summary>
        protected void DoCardGameAfterLoose(object sender, EventArgs args)
        {
            ladder.Stop();
            gameStarted = false;
            gameState = GameState.Normal;
            SwitchButtons();
            playerUI.BlinkButton(SlotGameBarButton.Start, true);

            bkLightWheel.FadeOutTransition(TimeSpan.FromMilliseconds(200));
        }

        /// <summary>
        /// Back-button exit from the ladder. It collects when the ladder allows it, and otherwise
        /// only blinks Start.
        /// </summary>
        protected void ExitLadderGame()
        {
            if (ladder.CanCollect)
            {
                CollectButtonClick();
            }
            else
            {
                playerUI.BlinkButton(SlotGameBarButton.Start, true);
            }

            player.ActionUpdateEinsatz();
            bkLightWheel.FadeOutTransition(TimeSpan.FromMilliseconds(200));            
            playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
        }

        /// <summary>
        /// Starts the player's balance update. The collecting flag lets Update zero the pending win
        /// and sync credits once player.CollectingDone.
        /// </summary>
        protected void PerformCollect()
        {
            manager.SoundManager.PlaySound("collect2", false);

            player.ActionUpdatePunkteKonto(false);
            
            collecting = true;
            
        }

        // Helper
        protected bool CheckMenu()
        {
            return false;
        }


        protected void menu_OnClose(object sender, EventArgs e)
        {
            player.UpdatePunkteKonto(PlayerAccount.Instance.Punktekonto);
            if (GameStateIs(GameState.Normal) && PlayerAccount.Instance.Punktekonto > 0)
                playerUI.BlinkButton(SlotGameBarButton.Start, true);
        }

        // New Menu

        protected void ShowMenu()
        {
            // Only begins loading the menu. Update shows it in MenuLoading once loading has
            // finished.
            menuDialog.BeginLoading();
            gameState = GameState.MenuLoading;
        }

        protected void HideMenu()
        {
            // Hiding fades out the backdrop. The state returns to Normal in menuDialog_OnHide.
            if (menuDialog.Visible)
            {
                bkLight.FadeOutTransition(TimeSpan.FromMilliseconds(200));
                menuDialog.Hide();
            }
        }

        void menuDialog_OnHide(object sender, EventArgs e)
        {
            // Back in Normal, the next Update between spins resumes refill checks and button
            // updates.
            gameState = GameState.Normal;
            UpdateButtons();
        }

        /// <summary>
        /// Closes the menu and exits the game.
        /// </summary>
        void menuDialog_OnExitGame(object sender, EventArgs e)
        {
            HideMenu();
            ExitGame();
        }

        void menuDialog_OnNewGame(object sender, EventArgs e)
        {
            // Sets the balance to 0 before closing the menu. Once OnHide restores Normal, Update
            // sees PunkteKonto 0 with no pending win and starts a refill of 2500.
            player.UpdatePunkteKonto(0);
            HideMenu();
        }
        #endregion


    }


}
