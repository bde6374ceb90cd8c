/*
 * Runs one slot-machine game screen: it builds and wires the reels, the ladder gamble, the pay
 * table, the menu dialog, the tournament widget and the button bar, and moves play through a
 * GameState machine. Button clicks reach playerUI_OnButtonClick, which starts, stops or skips
 * spins, changes bets, collects, gambles or toggles autostart. When the slot machine raises
 * OnFinished, DoOnSlotmachineFinished decides between a respin, an immediate collect, the Choose
 * state or a plain loss. Update then polls loading flags, named timers and player.CollectingDone
 * to finish each step. The fields gameState, oldGameState, gameStarted, autoStart, collecting,
 * tournamentWin and slotFinished are shared by all of these paths, and the timers must be
 * registered before Update checks them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Store;
using RENNONEX.Core.Tournament;
using PowerDiamonds.Reels;
using PowerDiamonds.Logic;
using PowerDiamonds.Objects;
using RENNONEX.Core.Localization;
using RENNONEX.Core.Objects;
using RENNONEX.Core.AdNetworks.AdMob;
using RENNONEX.Menu;

namespace PowerDiamonds.GameScreens
{
	/// <summary>
	/// Top-level widget of the game; its child widgets are created here but only join the widget
	/// manager in AddedToManager.
	/// </summary>
	class GameScreen : Widget
	{
		/// <summary>
		/// Creates every child widget hidden except the menu manager and subscribes to their
		/// events. It also registers the named timers that Update and CheckTournament later start
		/// and check, so it must run before any of them.
		/// </summary>
		public GameScreen(IWidgetManager manager, IWidget parent) : base(manager, parent)
		{
			player = new RENNONEX.Objects.Player(manager, this);
			slotMachine = new Slotmachine(manager, this);
			slotMachine.Visible = false;
			slotMachine.Player = player;
			slotMachine.OnPlayLineFinal += new EventHandler(SlotMachine_OnPlayLineFinal);
			slotMachine.OnFinished += new EventHandler(DoOnSlotmachineFinished);
			slotMachine.OnWin += new EventHandler(DoOnSlotMachineWin);
			slotMachine.AfterWin += new EventHandler(DoAfterSlotMachineWin);
			slotMachine.OnStartWinning += new EventHandler(DoOnSlotMachineStartWinning);
			slotMachine.OnLineWin += new EventHandler<WinLineEventArgs>(slotMachine_OnLineWin);
			slotMachine.OnWinAlert += new EventHandler(slotMachine_OnWinAlert);
			slotMachine.OnStopAnimation += new EventHandler(slotMachine_OnStopAnimation);
			slotMachine.OnAnimation += new EventHandler(SlotMachine_OnAnimation);
			slotMachine.OnFeature += new EventHandler(SlotMachine_OnFeature);
			
			ladder = new Ladder(manager, this, MultiLanguageSupport.FormatLocalizedTexture("Core/Textures/ladder", "ladder"));
			ladder.Visible = false;
			ladder.OnLoose += new EventHandler(DoCardGameLoose);
			ladder.AfterLoose += new EventHandler(DoCardGameAfterLoose);
			ladder.OnClickCollect += new EventHandler(ladder_OnClickCollect);
			ladder.OnClickGamble += new EventHandler(ladder_OnClickGamble);

			payTableScreen = new PayTableScreen(manager, this, player.Logic);
			payTableScreen.Visible = false;
			payTableScreen.AfterInTransition += new EventHandler(payTableScreen_AfterInTransition);
			payTableScreen.AfterOutTransition += new EventHandler(payTableScreen_AfterOutTransition);

			// The Start button blinks from the outset to invite the first spin.
			playerUI = new RENNONEX.UI.SlotGameBar3(manager, this);
			playerUI.BlinkButton(RENNONEX.UI.SlotGameBarButton.Start, true);
			playerUI.OnButtonClick += new EventHandler<RENNONEX.UI.SlotGameBarEventArgs>(playerUI_OnButtonClick);
			playerUI.Visible = false;
			playerUI.StatusText = "";
			playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
						
			playerNotifier = new RENNONEX.UI.Notifier(manager, this);
			playerNotifier.Visible = false;

			menuDialog = new MainMenuDialog(manager, this);
			menuDialog.Visible = false;
      menuDialog.OnHide += new EventHandler(menuDialog_OnHide);
      menuDialog.OnCloseMenu += new EventHandler(menuDialog_OnExitGame);
      menuDialog.OnNewGame += new EventHandler(menuDialog_OnNewGame);

			btnSettings = new MenuButton(manager, this, "Menu/btnMenuSettings");
			btnSettings.TopLeft = new Vector2(1000 + 332, 8);
			btnSettings.Visible = false;
			btnSettings.OnClick += new EventHandler(btnSettings_OnClick);

			bkLight = new BackgroundLight(manager, this);
			bkLight.Visible = false;
			bkLightWheel = new BackgroundLight(manager, this);
			bkLightWheel.Opacity = 0.85f;
			bkLightWheel.Visible = false;

			dialogbox = new DialogBox(manager, this);
			dialogbox.Visible = false;

			menu = new MenuManager(manager, this);
			menu.Visible = true;
      menu.OnTournamentClose += new EventHandler(menu_OnTournamentClose);
						
			tournament = new TournamentWidget(manager, this);
			tournament.Position = new Vector2(8, 8);
			tournament.Visible = false;
      tournament.OnWinTournament += new EventHandler(Tournament_OnWinTournament);
			
			// AutoStart spaces autostarted spins, Refill delays the refill after the balance runs
			// out, respin delays the respin start, and tournament delays opening the tournament
			// view.
			manager.Timer.AddTimer("timer_menu", TimeSpan.FromMilliseconds(600));
			manager.Timer.AddTimer("AutoStart", TimeSpan.FromMilliseconds(500));
			manager.Timer.AddTimer("Refill", TimeSpan.FromSeconds(0.5f));
			manager.Timer.AddTimer("respin", TimeSpan.FromMilliseconds(300));			
			manager.Timer.AddTimer("tournament", TimeSpan.FromMilliseconds(600));

			// Any store purchase re-evaluates the button enable states, because a purchase can
			// change whether the player can play.
			StoreManager.OnPurchased += new EventHandler<PurchasedEventArgs>(StoreManager_OnPurchased);

		}

		/// <summary>
		/// Credits the tournament prize to PunkteKonto over 550 ms. It also clears gameStarted,
		/// which CheckTournament set to true so that refill and autostart stayed blocked while the
		/// tournament view was open.
		/// </summary>
		private void menu_OnTournamentClose(object sender, EventArgs e)
    {
      // gewinn gutschreiben, weil eingezogen
      player.UpdatePunkteKonto(TournamentManager.Instance.Prize, TimeSpan.FromMilliseconds(550));
			manager.SoundManager.PlaySound("cash", false);

      gameStarted = false;
      SwitchButtons();
    }

    /// <summary>
    /// Only records the win. It is shown at once when the screen is idle (no spin, no respin, no
    /// pay table or menu). Otherwise the pending flag is picked up by the CheckTournament calls
    /// made after a loss or after a collect finishes.
    /// </summary>
    private void Tournament_OnWinTournament(object sender, EventArgs e)
    {
      tournamentWin = true;
      if (!gameStarted && slotMachine.SlotState == SlotMachineState.Ready && !slotMachine.Respin && !GameStateIs( GameState.PayTable) && !GameStateIs( GameState.PayTableLoading ) && !GameStateIs( GameState.Menu ) && !GameStateIs( GameState.MenuLoading ))
      {
        CheckTournament();
      }
    }

		/// <summary>
		/// Passes the total of all winning lines and the length of their win animation to the
		/// player, so the win counter runs for as long as the animation.
		/// </summary>
		void SlotMachine_OnPlayLineFinal(object sender, EventArgs e)
		{
			player.ActionPunkteGewinn(slotMachine.PayLines.CalcTotalWin(), WinLineHelper.WinAnimationDuration(slotMachine.PayLines) ); 			
		}

    private Slotmachine slotMachine;
    private RENNONEX.Objects.Player player;
    private Ladder ladder;
    /// <summary>
    /// Drives the switch in Update; oldGameState holds the state to return to after the pay table
    /// or the tournament view closes.
    /// </summary>
    private GameState gameState;
    private GameState oldGameState;
    private PayTableScreen payTableScreen;
    private RENNONEX.UI.SlotGameBar3 playerUI;
    private RENNONEX.UI.Notifier playerNotifier;
		private MenuButton btnSettings;
		private BackgroundLight bkLight;
		private BackgroundLight bkLightWheel;
    /// <summary>
    /// True from the start of a spin until the result is collected or lost. While it is true, the
    /// refill check and autostart are skipped. CheckTournament also sets it while the tournament
    /// view is pending.
    /// </summary>
    private bool gameStarted = false;
    private bool autoStart = false;
    /// <summary>
    /// Set by PerformCollect and cleared in Update once the player has finished booking the win, or
    /// early by AbortGewinnbuchung.
    /// </summary>
    private bool collecting = false;
    private bool tournamentWin = false;
		private RENNONEX.Menu.MainMenuDialog menuDialog;
		private DialogBox dialogbox;
		private TournamentWidget tournament;
    private MenuManager menu;

    /// <summary>
    /// A feature turns autostart off silently and without a notifier message. It checks autoStart
    /// first because AutoStartButtonClick toggles the flag.
    /// </summary>
    void SlotMachine_OnFeature(object sender, EventArgs e)
    {
      if (autoStart)
      {
        AutoStartButtonClick(false, true);
      }
    }

    /// <summary>
    /// While the win animation plays, autostart cannot be toggled, and SwitchButtons can replace
    /// Start with Skip.
    /// </summary>
    void SlotMachine_OnAnimation(object sender, EventArgs e)
    {
      playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Autostart, false);
      SwitchButtons();
    }

    void StoreManager_OnPurchased(object sender, PurchasedEventArgs e)
    {
      UpdateButtons();
    }
		
    /// <summary>
    /// Opens the menu when the account reports that an internet connection is needed. It is called
    /// on activation and on widget initialisation.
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
		  manager.SoundManager.PlaySound("click", false);
		  ShowMenu();
		}
		

		public void DoActivated()
		{
			CheckTrialExpired();
		}

		/// <summary>
		/// Persists the game when the app is deactivated. It writes the logic's values to the
		/// account, saves the account to isolated storage and pushes the credits online before
		/// forcing a garbage collection.
		/// </summary>
		public void DoDeactivated()
		{
			player.Logic.SyncToAccount();
			PlayerAccount.Instance.SaveToIsolatedStorage();
			PlayerAccount.Instance.Net_UpdateCredits(true);

			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
		}

    /// <summary>
    /// The win-line info, hidden when a spin starts, becomes visible again only after the screen's
    /// fade-in has completed.
    /// </summary>
    protected override void DoAfterInTransition()
    {
      slotMachine.WinLineInfoVisible = true;
      base.DoAfterInTransition();
    }
    
    public void SaveState()
    {
      player.Logic.SyncToAccount();
    }


    void menu_OnReturnToLobby(object sender, EventArgs e)
    {
      ExitGame();
    }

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

    void slotMachine_OnLineWin(object sender, WinLineEventArgs e)
    {
      playerUI.UpdateLinePays(e.Line.Line, e.Line.LinePayout, false); 
    }

    void slotMachine_OnStopAnimation(object sender, EventArgs e)
    {
      playerUI.UpdateGamePays(0);
      playerUI.UpdateLinePays(0, 0, false);
    }
		
		/// <summary>
		/// Sets Exiting first so that Update only keeps the controls disabled from now on. Then it
		/// saves and pushes the account state before asking the game to exit.
		/// </summary>
		private void ExitGame()
    {
      gameState = GameState.Exiting;
      DisableControlsFull();
      // bereinigen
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

    protected void payTableScreen_AfterOutTransition(object sender, EventArgs e)
    {
      playerUI.DownButton(RENNONEX.UI.SlotGameBarButton.Paytable, false);
    }

    /// <summary>
    /// Keeps the Paytable button pressed while the pay table is shown; the out-transition handler
    /// releases it.
    /// </summary>
    protected void payTableScreen_AfterInTransition(object sender, EventArgs e)
    {
      playerUI.DownButton(RENNONEX.UI.SlotGameBarButton.Paytable, true);
    }

    void slotMachine_OnWinAlert(object sender, EventArgs e)
    {
      playerUI.UpdateGamePays(slotMachine.PayLines.CalcTotalWin());
    }
    		
    /// <summary>
    /// Stops any win animation before fading the whole widget out over 500 ms.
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
		/// During tournament states all input is swallowed, and base.HandleInput is skipped too.
		/// </summary>
		public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
		{
			switch (gameState)
			{
				case GameState.Tournament:
				case GameState.TournamentLoading:
					return;
			}

      // The Back button is handled by priority. In order it closes the pay table, turns autostart
      // off, collects in Choose, or leaves the ladder, each returning at once. After that it
      // closes or exits from the menu, or opens the menu when idle in Normal.
      if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)										
			{ 
				if (payTableScreen.Visible)
				{
					ShowPayTable(false);
					return;
				}
				else if (autoStart)
				{
					AutoStartButtonClick(true, false);
					return;
				}
        else if (GameStateIs(GameState.Choose))
        {
          CollectButtonClick();
          return;
        }
				else if ( GameStateIs( GameState.GambleCards ) )
				{
					ExitLadderGame();
					return;
				}
				else if (gameState == GameState.Menu && !menuDialog.InAnimation)
				{
					// CanClose decides whether Back just hides the dialog or leaves the game.
					if (menuDialog.CanClose)
					{						
						HideMenu();
					}
					else 
					{
						ExitGame();
					}
				}
				else if (!gameStarted && GameStateIs(GameState.Normal))
				{ 
          ShowMenu();
				}
			}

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
    /// Per-frame order: refill check, collect completion, autostart trigger, state machine, then
    /// base.Update. While the account is disabled nothing but disabling the controls happens.
    /// Several states also return early and skip base.Update.
    /// </summary>
    public override void Update(GameTime gameTime)
    {

			if (!PlayerAccount.Instance.Enabled)
			{
				DisableControlsFull();
				return;
			}

      
      #region Refill

      // Refill runs only between spins with no pending win. Example: PunkteKonto 5, minBet 10,
      // PunkteGewinn 0, state Normal. Autostart is switched off, the state becomes RefillStarted
      // and the 0.5 s Refill timer starts. The RefillStarted case then grants 2500.
      if (!this.gameStarted)
      {
        if ( this.gameState != GameState.Refilling )
        {
          // The first check only stops autostart when the balance cannot cover the minimum bet,
          // even outside Normal.
          if (GameState.RefillStarted != this.gameState && this.player.Logic.PunkteGewinn == 0)
          {              
            if (this.player.Logic.PunkteKonto == 0 || this.player.Logic.PunkteKonto < this.player.Logic.minBet)
            {
              if (this.autoStart)
              {
                this.AutoStartButtonClick(false, false);
              }
            }
          }

          // The refill itself also requires no pending respin and the Normal state, so it cannot
          // interrupt a gamble, the menu or the pay table.
          if (GameState.RefillStarted != this.gameState && !this.slotMachine.Respin && this.player.Logic.PunkteGewinn == 0)
          {
            if (this.player.Logic.PunkteKonto == 0 || this.player.Logic.PunkteKonto < this.player.Logic.minBet)
            {
              if (gameState == GameState.Normal)
              {
                this.gameState = GameState.RefillStarted;

                if (this.autoStart)
                {
                  this.AutoStartButtonClick(false, false);
                }

                manager.Timer.StartTimer("Refill");
              }
            }
          }
        }

        UpdateButtons();
      }

      #endregion
      
      #region Collecting
      // Completes a collect once the player's booking animation is done. It clears the shown win,
      // pushes credits and restores the status text, and then any pending tournament win can take
      // over.
      if (this.collecting && player.CollectingDone)
      {
        this.collecting = false;
        player.ActionPunkteGewinn(0, false);
        PlayerAccount.Instance.Net_UpdateCredits(false);
        playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");

        CheckTournament();
      }
			#endregion
      
      #region Autostart

      // The next autostarted spin fires only when idle in Normal, with booking finished, once
      // CheckTimer("AutoStart") returns true.
      if (!this.gameStarted && GameState.Normal == this.gameState && this.autoStart &&
         this.player.CollectingDone && manager.Timer.CheckTimer("AutoStart"))
      {         
        this.StartButtonClick();
      }
      #endregion

      #region Game state machine
      switch (gameState)
      {
        case GameState.Choose:
          // Collect stays disabled while the ladder is still loading.
          this.playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Collect, !Ladder.IsLoading);
          this.playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Gamble, true);
          this.btnSettings.Enabled = false;
          break;
        // While the ladder game is running, the player's PunkteGewinn is updated every frame to
        // mirror ladder.Punkte.
        case GameState.GambleCards:
          this.DisableControlsFull();
          {
            if (!this.ladder.GameOver)
            {
              this.player.ActionPunkteGewinn(this.ladder.Punkte, false);
            }
          }
          break;
        // Waits, returning early, until the ladder has loaded. It then starts the ladder with the
        // current win and switches to GambleCards.
        case GameState.GambleCardsLoading:
          DisableControls();
          if (Ladder.IsLoading)
          {
            return;
          }
          bkLightWheel.FadeInTransition(TimeSpan.FromMilliseconds(200));
          this.ladder.Start(this.player.Logic.PunkteGewinn);
          this.gameState = GameState.GambleCards;
          SwitchButtons();  
          break;
				// ShowPayTable(true) sets the state to PayTable, so this case runs its show step
				// once.
				case GameState.PayTableLoading:
					DisableControlsFull();
					if (PayTableScreen.IsLoading) { return; }
					ShowPayTable(true);
					break;
        case GameState.Exiting:
					DisableControls();
					break;
        // Returns early until the Refill timer has elapsed, then grants 2500 and waits in
        // Refilling.
        case GameState.RefillStarted:
          if (!manager.Timer.CheckTimer("Refill"))
            return;

          this.player.ActionRefill(2500);
          this.gameState = GameState.Refilling;
          manager.SoundManager.PlaySound("cash", false);
          break;
        // Play resumes when the refill booking is done; trial accounts also get an interstitial ad
        // at this point.
        case GameState.Refilling:
          DisableControlsFull();

          if (player.CollectingDone)
          {
            this.gameState = GameState.Normal;
            this.playerUI.BlinkButton(RENNONEX.UI.SlotGameBarButton.Start, true);
            if (PlayerAccount.Instance.Trial)
            {
              AdMobInterstitial.ShowAd();
            }
          }
          break;
				// The menu fades in only after its content has loaded; until then all controls
				// stay off.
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
        // Entered from DoOnSlotmachineFinished when a respin follows. It is a one-frame step that
        // stops the win animation and starts loading the dialog box.
        case GameState.RespinStart:
          DisableControlsFull();
          this.slotMachine.StopWinAnimation();
          this.dialogbox.BeginLoading();
          this.gameState = GameState.RespinDialog;
          break;
        case GameState.RespinDialog:
					DisableControlsFull();
          if (!dialogbox.IsLoaded)
          {
            return;
          }

          // Example: RespinCount 2 picks the Carnival box and RespinCount 1 the Bonusgame box. The
          // state moves to Respin only in a frame where ShowMessageBox returns false and
          // EndMessageBox(false) returns true; otherwise this case is polled again.
          DialogBoxType boxType = (this.slotMachine.RespinCount > 1) ? DialogBoxType.Carnival : DialogBoxType.Bonusgame;
          if (!dialogbox.ShowMessageBox(boxType, TimeSpan.FromMilliseconds(2000)))
          {
            if (dialogbox.EndMessageBox(false))
            {
              this.gameState = GameState.Respin;
              this.slotMachine.ShowRespin(true);
              manager.Timer.StartTimer("respin");
            }
          }
          break;
        // After the respin timer, gameStarted is reset and the state set to Normal so that
        // StartButtonClick's Ready guard passes. The spin then starts because slotMachine.Respin
        // is true, even if player.CanPlay is false.
        case GameState.Respin:
					DisableControlsFull();

          if ( manager.Timer.CheckTimer("respin"))          
          {
            player.ActionUpdateFeature(true);
            this.gameState = GameState.Normal;
            this.gameStarted = false;
            this.StartButtonClick();           
          }
          break;
        // After the tournament timer the tournament view opens and the state saved by
        // CheckTournament comes back. gameStarted stays true until menu_OnTournamentClose.
        case GameState.WinTournament:
          DisableControlsFull();
          if (manager.Timer.CheckTimer("tournament"))
          {
            menu.ShowTournament();
            gameState = oldGameState;
          }
          break;
      }  
      #endregion

      base.Update(gameTime);
    }

    /// <summary>
    /// Recomputes enable states each frame between spins. extraCheck requires finished booking, no
    /// pay table transition or loading, and a player who can play.
    /// </summary>
    protected void UpdateButtons()
    {
			bool extraCheck = player.CollectingDone && !payTableScreen.InTransition && player.CanPlay && !GameStateIs(GameState.PayTableLoading);
			// && binds tighter than ||, so Start is enabled in the Animation state even when the
			// other conditions fail; that lets the animation be skipped.
			this.playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Start,
        this.player.CanPlay && extraCheck && !autoStart ||
        this.slotMachine.SlotState == SlotMachineState.Animation);
      this.playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.BetInc,
        extraCheck && this.player.Logic.PunkteKonto > 0 && !autoStart && player.Logic.CanIncBet());
      this.playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.BetDec,
        extraCheck && this.player.Logic.PunkteKonto > 0 && !autoStart && player.Logic.CanDecBet());
      this.playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Paytable,
        extraCheck && !autoStart && !payTableScreen.InTransition);
			this.playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Autostart, !payTableScreen.InTransition);
      this.playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Gamble,
        this.GameStateIs( GameState.Choose));
			// Skip copies Start's state, so it must be set after Start.
			this.playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Skip,
						this.playerUI.ButtonIsEnabled(RENNONEX.UI.SlotGameBarButton.Start));
			btnSettings.Enabled = !gameStarted && extraCheck && !GameStateIs(GameState.MenuLoading) && !GameStateIs(GameState.Menu) && !GameStateIs(GameState.PayTable);
      // This last step overrides the earlier Autostart setting while a win is still being booked.
      if (!player.CollectingDone)
      {
        playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Autostart, false);
      }
    }

    /// <summary>
    /// Unlike DisableControlsFull, this leaves Autostart enabled, so autostart can still be toggled
    /// in GambleCardsLoading and Exiting.
    /// </summary>
    protected void DisableControls()
    {
      playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Start, false);
      playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.BetInc, false);
      playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.BetDec, false);
      playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Gamble, false);
			playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Paytable, false);
      playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Collect, false);
			playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Skip, false);
    }

    protected void DisableControlsFull()
    {
      playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Start, false);
      playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.BetInc, false);
      playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.BetDec, false);
      playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Gamble, false);
      playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Paytable, false);
      playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Collect, false);
      playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Autostart, false);
			playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Skip, false);
    }

    /// <summary>
    /// Ignored while a transition is running. Hiding restores oldGameState, which only
    /// PayTableButtonClick saves, so showing must go through that method first.
    /// </summary>
    protected void ShowPayTable(bool value)
    {
			
			if (payTableScreen.InTransition) { return; }
    
      if (value)
      {
        playerUI.StatusText = "";
        gameState = GameState.PayTable;
        SwitchButtons();
        
        payTableScreen.ShowPayTable();
      }
      else
      {
        playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
        payTableScreen.HidePaytable();
        gameState = oldGameState;
        SwitchButtons();
      }
      playerUI.DownButton(RENNONEX.UI.SlotGameBarButton.Paytable, value);

    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      base.Draw(spriteBatch);
    }

    /// <summary>
    /// Registers the child widgets with the manager, including the slot machine's glow, coin and
    /// firework widgets; RemovedFromManager removes the same set.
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
      manager.AddWidget(tournament);
      manager.AddWidget(playerNotifier);
			manager.AddWidget(bkLight);
			manager.AddWidget(menuDialog);      
      manager.AddWidget(menu);
      
      base.AddedToManager();
    }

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
      manager.RemoveWidget(menu);
      manager.RemoveWidget(tournament);
      base.RemovedFromManager();
    }

    /// <summary>
    /// Loads the account values into the logic and hands the button bar to the player before
    /// refreshing the bet display, then runs the trial check.
    /// </summary>
    protected override void DoInitWidget()
    {
      base.DoInitWidget();
      player.Logic.SyncWithAccount();
      player.PlayerUI = this.playerUI;
      player.ActionUpdateEinsatz();
      CheckTrialExpired();
    }   

		/// <summary>
		/// Fades only the reels, player, button bar, settings button and tournament widget; dialogs
		/// and lights keep their own visibility.
		/// </summary>
		public override void FadeInTransition(TimeSpan time)
		{
			slotMachine.FadeInTransition(time);
      player.FadeInTransition(time);
			playerUI.FadeInTransition(time);
			btnSettings.FadeInTransition(time);
      tournament.FadeInTransition(time);
			base.FadeInTransition(time);
		}

		public override void FadeOutTransition(TimeSpan time)
		{
			slotMachine.FadeOutTransition(time);
			player.FadeOutTransition(time);
			playerUI.FadeOutTransition(time);
			btnSettings.FadeOutTransition(time);
      tournament.FadeOutTransition(time);
			base.FadeOutTransition(time);
		}

    /// <summary>
    /// Sets the button layout for Normal, GambleCards, Choose and PayTable only; other states keep
    /// the current layout.
    /// </summary>
    protected void SwitchButtons()
    {
			switch (gameState)
			{
				case GameState.Normal:
				case GameState.GambleCards:
					// Skip replaces Start while a spin is starting or spinning or the win
					// animation runs and booking is done. Under autostart only the animation shows
					// Skip. Example: autoStart true and Spinning shows Start, Animation shows
					// Skip.
					bool stopButton = player.CollectingDone && (slotMachine.SlotState == SlotMachineState.Spinning || slotMachine.SlotState == SlotMachineState.Starting || slotMachine.SlotState == SlotMachineState.Animation) && !GameStateIs(GameState.Respin);
					if (stopButton)
					{
						stopButton = !autoStart || slotMachine.SlotState == SlotMachineState.Animation;
					}

					playerUI.SwitchButton(new RENNONEX.UI.SlotGameBarButton[] { stopButton ? RENNONEX.UI.SlotGameBarButton.Skip : RENNONEX.UI.SlotGameBarButton.Start, RENNONEX.UI.SlotGameBarButton.BetInc, RENNONEX.UI.SlotGameBarButton.BetDec, RENNONEX.UI.SlotGameBarButton.Paytable, autoStart ? RENNONEX.UI.SlotGameBarButton.Stop : RENNONEX.UI.SlotGameBarButton.Autostart });
					break;
				case GameState.Choose:
					playerUI.SwitchButton(new RENNONEX.UI.SlotGameBarButton[] { RENNONEX.UI.SlotGameBarButton.Collect, RENNONEX.UI.SlotGameBarButton.Gamble, RENNONEX.UI.SlotGameBarButton.BetInc, RENNONEX.UI.SlotGameBarButton.BetDec, RENNONEX.UI.SlotGameBarButton.Paytable });
					break;
				case GameState.PayTable:
					playerUI.SwitchButton(new RENNONEX.UI.SlotGameBarButton[] { RENNONEX.UI.SlotGameBarButton.BetInc, RENNONEX.UI.SlotGameBarButton.BetDec, RENNONEX.UI.SlotGameBarButton.Paytable, RENNONEX.UI.SlotGameBarButton.Start, autoStart ? RENNONEX.UI.SlotGameBarButton.Stop : RENNONEX.UI.SlotGameBarButton.Autostart });
					break;
			}

			switch (gameState)
			{
				case GameState.Choose:
					playerUI.BlinkButton(RENNONEX.UI.SlotGameBarButton.Collect, true);
					playerUI.BlinkButton(RENNONEX.UI.SlotGameBarButton.Gamble, true);
					break;
				case GameState.GambleCards:
					playerUI.BlinkButton(RENNONEX.UI.SlotGameBarButton.Collect, true);
					playerUI.BlinkButton(RENNONEX.UI.SlotGameBarButton.Gamble, true);
					break;
			}
    }

    protected bool GameStateIs( GameState state )
    {
      return ( gameState == state ); 
    }

    #region button action methods
    protected void AbortWinAnimation()
    {
      playerUI.AbortAnimation();
      slotMachine.AbortWinAnimation();
    }

    /// <summary>
    /// Cancels a win that is still being booked, so that a new spin or bet change does not wait for
    /// the counter.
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
    /// Acts on the reel state: Animation aborts the win animation if allowed, Spinning stops the
    /// reels, Ready starts a new spin. Other states do nothing.
    /// </summary>
    protected void StartButtonClick()
    {
      switch (slotMachine.SlotState)
      {
        case SlotMachineState.Animation:
          if (slotMachine.CanStop)
          {
            AbortWinAnimation();
            playerUI.EnableButton( RENNONEX.UI.SlotGameBarButton.Start, false );
          }
          break;

        case SlotMachineState.Spinning:
          slotMachine.Stop();         
          break;

        case SlotMachineState.Ready:
          // wenn Paytable angezeigt wird, dann diese ausblenden
					if (GameStateIs( GameState.PayTable ) )
          {
            ShowPayTable(false);
          }

          AbortGewinnbuchung();
          

          // A spin starts only when idle in Normal and the player can pay or a respin is due;
          // gameStarted then blocks a second start until the result is handled.
          if (!gameStarted && (this.player.CanPlay || this.slotMachine.Respin) && GameStateIs(GameState.Normal))
          {
            this.slotMachine.StopWinAnimation();
            this.player.ActionStartGame(this.slotMachine.Respin);
            slotMachine.Start();
            SwitchButtons();
            this.playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.BetInc, false);
            this.playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.BetDec, false);
            this.playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Paytable, false);
            this.playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Gamble, false);
            gameStarted = true;
            slotMachine.WinLineInfoVisible = false;
            slotFinished = false;
            this.btnSettings.Enabled = false;
          }
          // The status text changes in Ready even when the guard rejects the start.
          playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_luck");
          break;
      }
    }

    /// <summary>
    /// Changing the bet first cancels any running win booking. The bet itself changes only in
    /// Normal or PayTable, and in PayTable the table is redrawn for the new bet.
    /// </summary>
    protected void BetButtonClick(bool increase)
    {
      AbortGewinnbuchung();

      if (GameStateIs( GameState.Normal) || GameStateIs( GameState.PayTable ))
      {
        player.ActionBetUpdate(increase);
        slotMachine.StopWinAnimation();

        slotMachine.WinLineInfoVisible = !GameStateIs( GameState.PayTable );

        manager.SoundManager.PlaySoundNew("changebet");
        slotMachine.PayLines.Reset();
      }

			if ( GameStateIs( GameState.PayTable ) )
      {
        payTableScreen.UpdatePayTable();
      }
    }

    protected void CollectButtonClick()
    {
			if ( GameStateIs( GameState.PayTable ) )
        ShowPayTable(false);

      Collect(false);
    }

    /// <summary>
    /// In GambleCards the ladder's current Punkte become the final win before booking. Booking
    /// starts in PerformCollect and Update finishes it when CollectingDone, while the state returns
    /// to Normal at once.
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
      
      this.gameState = GameState.Normal;
			this.gameStarted = false;
      SwitchButtons();
      playerUI.BlinkButton(RENNONEX.UI.SlotGameBarButton.Start, true);
    }

    /// <summary>
    /// A second Gamble press inside the ladder game is passed to the ladder. Otherwise the ladder
    /// starts loading and Update enters GambleCards once it has loaded.
    /// </summary>
    protected void GambleCardsButtonClick()
    {
      if (GameStateIs(GameState.GambleCards))
      {
        this.ladder.Push();
      }
      else
      {
				if (GameStateIs(GameState.PayTable))
        {
          ShowPayTable(false);
        }
				slotMachine.StopWinAnimation();
        manager.SoundManager.StopMusic("musicloopwait");
        DisableControls();
        this.gameState = GameState.GambleCardsLoading;
        this.ladder.BeginLoading();
      }
    }

    /// <summary>
    /// Toggles autostart, so callers that only want to turn it off must check autoStart first.
    /// showmessage shows a one-second notifier and silent suppresses the sound.
    /// </summary>
    protected void AutoStartButtonClick( bool showmessage, bool silent )
    {
      autoStart = !autoStart;
      this.playerUI.DownButton(RENNONEX.UI.SlotGameBarButton.Autostart, autoStart);
      if (autoStart)
      {
        if (GameStateIs(GameState.PayTable))
        {
          ShowPayTable(false);
        }

				if (!silent) { manager.SoundManager.PlaySound("buttonAutoPlayOn", false); }
        // When switched on after a spin has finished, the AutoStart timer starts and any pending
        // win is collected so that the next spin is not blocked.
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
        if (!silent) { manager.SoundManager.PlaySound("buttonAutoPlayOff", false); }
        if (!gameStarted)
        {
          playerUI.SwitchButton(RENNONEX.UI.SlotGameBarButton.Stop, false);
          playerUI.SwitchButton(RENNONEX.UI.SlotGameBarButton.Autostart, true);
        }
      }

      // The slot machine keeps its own copy of the flag, which must follow every toggle.
      slotMachine.AutoStart = autoStart;

      if (autoStart)
      {
        playerUI.SwitchButton(RENNONEX.UI.SlotGameBarButton.Autostart, false);
        playerUI.SwitchButton(RENNONEX.UI.SlotGameBarButton.Stop, true);
        playerUI.DownButton(RENNONEX.UI.SlotGameBarButton.Stop, true);
        playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Stop, true);
      }
      else if (gameStarted)
      {
        playerUI.EnableButton(RENNONEX.UI.SlotGameBarButton.Stop, false);
      }

      slotMachine.WinLineInfoVisible = false;

      if (showmessage)
      {
				playerNotifier.Show(MultiLanguageSupport.GetLocalizedString(autoStart ? "autostart_on" : "autostart_off"), TimeSpan.FromMilliseconds(1000));
      }
    }

    /// <summary>
    /// Saves the current state before loading so that ShowPayTable(false) can return to it. When
    /// the pay table is already shown, the else branch calls ShowPayTable(false).
    /// </summary>
    protected void PayTableButtonClick( object sender, EventArgs e)
    {
	    manager.SoundManager.PlaySoundNew("click");
	    if ( !GameStateIs( GameState.PayTable ) )
      {
        slotMachine.StopWinAnimation();
        oldGameState = gameState;
				gameState = GameState.PayTableLoading;
        payTableScreen.StartLoading();
      }
      else
        ShowPayTable(!GameStateIs(GameState.PayTable));
    }
    #endregion

    #region events
    /// <summary>
    /// True until the first spin; cleared when a spin starts and set again in
    /// DoOnSlotmachineFinished.
    /// </summary>
    private bool slotFinished = true;
    /// <summary>
    /// Start and Skip share one handler, which acts on the reel state; Autostart and Stop both
    /// toggle autostart.
    /// </summary>
    void playerUI_OnButtonClick( object sender, RENNONEX.UI.SlotGameBarEventArgs e )
    {
      switch( e.Button )
      {
        case RENNONEX.UI.SlotGameBarButton.Start:
				case RENNONEX.UI.SlotGameBarButton.Skip:
          StartButtonClick();
          break;

        case RENNONEX.UI.SlotGameBarButton.BetInc:
          BetButtonClick(true);  
          break;

        case RENNONEX.UI.SlotGameBarButton.BetDec:
          BetButtonClick(false);
          break;

        case RENNONEX.UI.SlotGameBarButton.Collect:        
          CollectButtonClick();
          break;

        case RENNONEX.UI.SlotGameBarButton.Gamble:
          GambleCardsButtonClick();
          break;

        case RENNONEX.UI.SlotGameBarButton.Paytable:
          PayTableButtonClick(this, EventArgs.Empty);
          break;

        case RENNONEX.UI.SlotGameBarButton.Autostart:
        case RENNONEX.UI.SlotGameBarButton.Stop:
          AutoStartButtonClick(true, false);
          break;
      }
    }

    /// <summary>
    /// Shows the total win, and in Normal enables Start and Skip so the win animation can be
    /// skipped.
    /// </summary>
    protected void DoOnSlotMachineStartWinning(object sender, EventArgs args)
    {
      playerUI.UpdateGamePays( slotMachine.PayLines.CalcTotalWin() );
      if( GameStateIs( GameState.Normal ) )
      {
        playerUI.EnableButton( RENNONEX.UI.SlotGameBarButton.Start, true);
        playerUI.EnableButton( RENNONEX.UI.SlotGameBarButton.Skip, true);
      }
    }

    /// <summary>
    /// Decides what follows a spin. A respin goes to RespinStart for Update to run. Otherwise a win
    /// is either collected at once or offered for gambling in Choose, and a loss ends the game and
    /// checks for a tournament win.
    /// </summary>
    protected void DoOnSlotmachineFinished(object sender, EventArgs args)
    {     
      if (slotMachine.Respin)
      {
        gameState = GameState.RespinStart;
      }
      else
      {
        if (!autoStart && GameStateIs(GameState.Normal))
        {
          playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
        }

        if (player.Logic.PunkteGewinn == 0)
        {
          CheckTournament();
        }
      }

      SwitchButtons();
      switch (gameState)
      {
        case GameState.Normal:
          if (player.Logic.PunkteGewinn > 0)
          {              
            // Autostart, or a win of 12000 or more, collects at once without the gamble choice.
            // Example: 15000 collects, while 500 without autostart enters Choose with the waiting
            // music.
            if (autoStart || player.Logic.PunkteGewinn >= 12000)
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
          else
          {
						// No win: the balance display is updated and gameStarted is cleared so
						// that the next spin or refill can begin.
						player.ActionUpdatePunkteKonto(false);
						gameStarted = false;
            
            if (!autoStart)
            {
              playerUI.BlinkButton(RENNONEX.UI.SlotGameBarButton.Start, true);
            }
          
            CheckTournament();
          }
          if (gameState != GameState.Choose)
          {
            this.playerUI.SwitchButton(RENNONEX.UI.SlotGameBarButton.Stop, autoStart);
            this.playerUI.SwitchButton(RENNONEX.UI.SlotGameBarButton.Autostart, !autoStart);
          }
          break;
				// A spin that ends while the state is Choose or PayTable keeps the waiting music
				// playing.
				case GameState.Choose:
				case GameState.PayTable:
          manager.SoundManager.PlayMusic("musicloopwait", true);
          break;
      }

      slotFinished = true;

      // The feature flag is cleared only when no respin follows; the Respin case in Update sets it
      // for the respin.
      if (!slotMachine.Respin)
      {
        player.ActionUpdateFeature(false);
      }
    }

    protected void DoOnSlotMachineWin(object sender, EventArgs args)
    {
      playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_win");
    }

    protected void DoAfterSlotMachineWin(object sender, EventArgs args)
    {
    	
    }

    /// <summary>
    /// Losing the gamble zeroes the win and refreshes the bet display; the state reset waits for
    /// AfterLoose.
    /// </summary>
    protected void DoCardGameLoose(object sender, EventArgs args)
    {
      this.player.ActionPunkteGewinn(0, false);
      this.player.ActionUpdateEinsatz();
      this.playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
    }

    protected void DoCardGameAfterLoose(object sender, EventArgs args)
    {
      ladder.Stop();
      gameStarted = false;
      gameState = GameState.Normal;
      SwitchButtons();
      playerUI.BlinkButton(RENNONEX.UI.SlotGameBarButton.Start, true);
      bkLightWheel.FadeOutTransition(TimeSpan.FromMilliseconds(200));
    }
    
    /// <summary>
    /// Collects when the ladder allows it; otherwise it only blinks Start, and gameState is not
    /// changed by this method.
    /// </summary>
    protected void ExitLadderGame()
    {
      if (ladder.CanCollect)
      {
        this.CollectButtonClick();
      }
      else
      {
        playerUI.BlinkButton(RENNONEX.UI.SlotGameBarButton.Start, true);
      }
      this.player.ActionUpdateEinsatz();
      bkLightWheel.FadeOutTransition(TimeSpan.FromMilliseconds(200));
      this.playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
    }
    #endregion

    /// <summary>
    /// Reports the win to the tournament before booking it. Setting collecting lets Update complete
    /// the collect.
    /// </summary>
    protected void PerformCollect()
    {
      RENNONEX.Core.Tournament.TournamentManager.Instance.UpdateTournament(player.Logic.PunkteGewinn);
      manager.SoundManager.PlaySound("collect2", false);
      player.ActionUpdatePunkteKonto(false);
      collecting = true;
    }

		protected bool CheckMenu()
		{
      return false;
		}

    /// <summary>
    /// Sets the player's balance from the account and invites a spin when the balance is positive
    /// in Normal.
    /// </summary>
    protected void menu_OnClose(object sender, EventArgs e)
    {
      player.UpdatePunkteKonto(PlayerAccount.Instance.Punktekonto);
      if (gameState == GameState.Normal && PlayerAccount.Instance.Punktekonto > 0)
      {
        playerUI.BlinkButton(RENNONEX.UI.SlotGameBarButton.Start, true);
      }
    }

		/// <summary>
		/// Only starts loading; the MenuLoading case in Update shows the dialog once it has loaded.
		/// </summary>
		protected void ShowMenu()
		{			
			menuDialog.BeginLoading();
			gameState = GameState.MenuLoading;
		}

		protected void HideMenu()
		{
      if (menuDialog.Visible)
      {
        bkLight.FadeOutTransition(TimeSpan.FromMilliseconds(200));
        menuDialog.Hide();
      }			
		}

		/// <summary>
		/// Hiding the menu always returns to Normal, whatever state was active before the menu
		/// opened.
		/// </summary>
		private void menuDialog_OnHide(object sender, EventArgs e)
		{			
			gameState = GameState.Normal;
			UpdateButtons();
		}

    private void menuDialog_OnExitGame(object sender, EventArgs e)
    {
      HideMenu();
      ExitGame();
    }

    /// <summary>
    /// Sets the balance to zero; with no pending win and the state back in Normal, the next Update
    /// can start the refill path.
    /// </summary>
    private void menuDialog_OnNewGame(object sender, EventArgs e)
    {
      player.UpdatePunkteKonto(0);
      HideMenu();
    }

    /// <summary>
    /// Does nothing during a respin. Otherwise it consumes a pending tournament win: autostart goes
    /// off silently, the current state is saved, WinTournament starts with its timer, and
    /// gameStarted blocks refill and autostart. It returns true only when it switched.
    /// </summary>
    protected bool CheckTournament()
    {
      if (slotMachine.Respin)
      {
        return false;
      }

      if ( tournamentWin)
      {      
        tournamentWin = false;

        if (autoStart)
        {
          AutoStartButtonClick(false, true);
        }

				slotMachine.StopWinAnimation();
        oldGameState = gameState;
        gameState = GameState.WinTournament;        
        gameStarted = true;
        manager.Timer.StartTimer("tournament");
        
        return true;
      }

      return false;
    }
	}
}
