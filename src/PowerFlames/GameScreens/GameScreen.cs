using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using RENNONEX.Core.Interfaces;

using RENNONEX.Core.Objects;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Helper;
using RENNONEX.Core.Localization;
using RENNONEX.Core.Store;
#if DEBUG
using RENNONEX.DebugUtils;
#endif

using RENNONEX.Core.AdNetworks.AdMob;

using RENNONEX.Core.Widgets;

using RENNONEX.Core.Animations;
using RENNONEX.UI;
using Microsoft.Xna.Framework.Media;
using RENNONEX.Menu;
using PowerFlames.Logic;
using PowerFlames.Objects;

namespace PowerFlames.GameScreens
{
    internal class GameScreen : Widget
    {
        private Reels.Slotmachine slotMachine;
        private RENNONEX.Objects.Player player;
        private Ladder ladder;
        private GameState gameState;
        private GameState oldGameState;
        private PayTableScreen payTableScreen;
        private SlotGameBar3 playerUI;
        private Notifier playerNotifier;
        private MenuButton btnSettings;
        private BackgroundLight bkLight;
        private BackgroundLight bkLightWheel;
        bool gameStarted;
        bool autoStart;
        bool collecting;
        MainMenuDialog menuDialog;
        DialogBox dialogbox;
        private TextureWidget commercialWidget;

        public GameScreen(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            player = new RENNONEX.Objects.Player(manager, this);
            slotMachine = new Reels.Slotmachine(manager, this);
            slotMachine.Visible = false;
            slotMachine.Player = player;
            slotMachine.OnPlayLineFinal += this.SlotMachine_OnPlayLineFinal;
            slotMachine.OnFinished += this.DoOnSlotmachineFinished;
            slotMachine.OnWin += this.DoOnSlotMachineWin;
            slotMachine.AfterWin += this.DoAfterSlotMachineWin;
            slotMachine.OnStartWinning += this.DoOnSlotMachineStartWinning;
            slotMachine.OnLineWin += slotMachine_OnLineWin;
            slotMachine.OnWinAlert += slotMachine_OnWinAlert;
            slotMachine.OnStopAnimation += slotMachine_OnStopAnimation;
            slotMachine.OnAnimation += SlotMachine_OnAnimation;
            slotMachine.OnFeature += SlotMachine_OnFeature;

            ladder = new Ladder(manager, this, MultiLanguageSupport.FormatLocalizedTexture("Core/Textures/ladder", "ladder"));
            ladder.Visible = false;
            ladder.OnLoose += this.DoCardGameLoose;
            ladder.AfterLoose += this.DoCardGameAfterLoose;
            ladder.OnClickCollect += this.ladder_OnClickCollect;
            ladder.OnClickGamble += this.ladder_OnClickGamble;
            payTableScreen = new PayTableScreen(manager, this, player.Logic);
            payTableScreen.Visible = false;

            payTableScreen.AfterInTransition += payTableScreen_AfterInTransition;
            payTableScreen.AfterOutTransition += payTableScreen_AfterOutTransition;

            playerUI = new SlotGameBar3(manager, this);
            playerUI.BlinkButton(SlotGameBarButton.Start, true);
            playerUI.OnButtonClick += playerUI_OnButtonClick;
            playerUI.Visible = false;
            playerUI.StatusText = "";
            playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
            playerNotifier = new Notifier(manager, this);
            playerNotifier.Visible = false;

            menuDialog = new MainMenuDialog(manager, this);
            menuDialog.Visible = false;
            menuDialog.OnHide += this.menuDialog_OnHide;
            menuDialog.OnCloseMenu += menuDialog_OnExitGame;
            menuDialog.OnNewGame += this.menuDialog_OnNewGame;

            btnSettings = new MenuButton(manager, this, "Menu/btnMenuSettings");
            btnSettings.TopLeft = new Vector2(1332, 8);
            btnSettings.Visible = false;
            btnSettings.OnClick += this.btnSettings_OnClick;

            bkLight = new BackgroundLight(manager, this);
            bkLight.Visible = false;
            bkLightWheel = new BackgroundLight(manager, this);
            bkLightWheel.Opacity = 0.85f;
            bkLightWheel.Visible = false;

            dialogbox = new DialogBox(manager, this);
            dialogbox.Visible = false;

            commercialWidget = new TextureWidget(manager, this);
            commercialWidget.TextureName = "Core/Textures/pause";
            commercialWidget.Position = new Vector2(296, 156);
            commercialWidget.Visible = false;

            manager.Timer.AddTimer("timer_menu", TimeSpan.FromMilliseconds(600));
            manager.Timer.AddTimer("AutoStart", TimeSpan.FromMilliseconds(500));
            manager.Timer.AddTimer("Refill", TimeSpan.FromSeconds(0.5));
            manager.Timer.AddTimer("respin", TimeSpan.FromMilliseconds(300));
            manager.Timer.AddTimer("commercial_wait", TimeSpan.FromSeconds(3));
            StoreManager.OnPurchased += this.StoreManager_OnPurchased;
            AdMobInterstitial.OnAdClosed += this.AdMobInterstitial_OnAdClosed;
        }

        private void AdMobInterstitial_OnAdClosed(object sender, EventArgs e)
        {
            bkLight.FadeOutTransition(TimeSpan.FromMilliseconds(200));
            commercialWidget.FadeOutTransition(TimeSpan.FromMilliseconds(200));
            gameState = GameState.Normal;
            SwitchButtons();
            playerUI.BlinkButton(SlotGameBarButton.Start, true);
        }

        private void SlotMachine_OnPlayLineFinal(object sender, EventArgs e)
        {
            player.ActionPunkteGewinn(slotMachine.PayLines.CalcTotalWin(), WinLineHelper.WinAnimationDuration(slotMachine.PayLines));
        }

        private void SlotMachine_OnFeature(object sender, EventArgs e)
        {
            if (autoStart)
            {
                AutoStartButtonClick(false, true);
            }
        }

        private void SlotMachine_OnAnimation(object sender, EventArgs e)
        {
            playerUI.EnableButton(SlotGameBarButton.Autostart, false);
            SwitchButtons();
        }

        private void StoreManager_OnPurchased(object sender, PurchasedEventArgs e)
        {
            UpdateButtons();
        }

        protected void CheckTrialExpired()
        {
            if (PlayerAccount.Instance.InternetIsNeeded)
            {
                ShowMenu();
            }
        }

        private void btnSettings_OnClick(object sender, EventArgs e)
        {
            manager.SoundManager.PlaySound("click", false);
            ShowMenu();
        }

        public void DoActivated()
        {
            CheckTrialExpired();
        }

        public void DoDeactivated()
        {
            player.Logic.SyncToAccount();
            PlayerAccount.Instance.SaveToIsolatedStorage();
            PlayerAccount.Instance.Net_UpdateCredits(true);

            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }

        protected override void DoAfterInTransition()
        {
            slotMachine.WinLineInfoVisible = true;
            base.DoAfterInTransition();
        }

        public void SaveState()
        {
            player.Logic.SyncToAccount();
        }

        private void menu_OnReturnToLobby(object sender, EventArgs e)
        {
            ExitGame();
        }

        private void ladder_OnClickGamble(object sender, EventArgs e)
        {
            GambleCardsButtonClick();
        }

        private void ladder_OnClickCollect(object sender, EventArgs e)
        {
            CollectButtonClick();
        }

        private void ladder_OnGameOver(object sender, System.EventArgs e)
        {
            bkLightWheel.FadeOutTransition(TimeSpan.FromMilliseconds(200));
        }

        private void slotMachine_OnLineWin(object sender, Reels.WinLineEventArgs e)
        {
            playerUI.UpdateLinePays(e.Line.Line, e.Line.LinePayout);
        }

        private void slotMachine_OnStopAnimation(object sender, System.EventArgs e)
        {
            playerUI.UpdateGamePays(0);
            playerUI.UpdateLinePays(0, 0);
        }

        private void ExitGame()
        {
            gameState = GameState.Exiting;
            DisableControlsFull();
            player.Logic.SyncToAccount();
            PlayerAccount.Instance.SaveToIsolatedStorage();
            PlayerAccount.Instance.Net_UpdateCredits(true);
            slotMachine.StopWinAnimation();
            manager.Game.Exit();
            (Microsoft.Xna.Framework.Game.Activity as Android.App.Activity).Finish();
        }

        private void Instance_OnShow(object sender, System.EventArgs e)
        {
            menu_OnExitGame(this, System.EventArgs.Empty);
        }

        protected void payTableScreen_AfterOutTransition(object sender, System.EventArgs e)
        {
            playerUI.DownButton(SlotGameBarButton.Paytable, false);
        }

        protected void payTableScreen_AfterInTransition(object sender, System.EventArgs e)
        {
            playerUI.DownButton(SlotGameBarButton.Paytable, true);
        }

        private void slotMachine_OnWinAlert(object sender, System.EventArgs e)
        {
            playerUI.UpdateGamePays(slotMachine.PayLines.CalcTotalWin());
        }

        private void menu_OnExitGame(object sender, System.EventArgs e)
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

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            switch (gameState)
            {
                case GameState.MenuLoading:
                    return;
                case GameState.Menu:
                    if (GamePad.GetState(PlayerIndex.One).Buttons.Back != ButtonState.Pressed)
                        return;
                    break;
            }

            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                if (payTableScreen.Visible)
                {
                    ShowPayTable(false);
                    return;
                }

                if (autoStart)
                {
                    AutoStartButtonClick(true, false);
                    return;
                }

                if (GameStateIs(GameState.Choose))
                {
                    CollectButtonClick();
                    return;
                }

                if (GameStateIs(GameState.GambleCards))
                {
                    ExitLadderGame();
                    return;
                }

                if (gameState == GameState.Menu && !menuDialog.InAnimation)
                {
                    if (menuDialog.CanClose)
                    {
                        HideMenu();
                    }
                    else {
                        ExitGame();
                    }
                }
                else {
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

        public override void Update(GameTime gameTime)
        {
            if (!PlayerAccount.Instance.Enabled)
            {
                DisableControlsFull();
                return;
            }

            if (!gameStarted && !GameStateIs(GameState.Respin) && !GameStateIs(GameState.RespinDialog) && !GameStateIs(GameState.RespinStart))
            {
                if (!GameStateIs(GameState.Refilling))
                {
                    if (!GameStateIs(GameState.RefillStarted) && player.Logic.PunkteGewinn == 0)
                    {
                        if (player.Logic.PunkteKonto == 0 || player.Logic.PunkteKonto < player.Logic.minBet)
                        {
                            if (autoStart)
                            {
                                AutoStartButtonClick(false, false);
                            }
                        }
                    }

                    if (!GameStateIs(GameState.RefillStarted) && player.Logic.PunkteGewinn == 0)
                    {
                        if (player.Logic.PunkteKonto == 0 || player.Logic.PunkteKonto < player.Logic.minBet)
                        {
                            if (gameState == GameState.Normal)
                            {
                                gameState = GameState.RefillStarted;

                                if (autoStart)
                                {
                                    AutoStartButtonClick(false, false);
                                }

                                manager.Timer.StartTimer("Refill");
                            }
                        }
                    }
                }

                UpdateButtons();
            }

            if (collecting && player.CollectingDone)
            {
                collecting = false;
                player.ActionPunkteGewinn(0, false);
                PlayerAccount.Instance.Net_UpdateCredits(false);
                playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
            }

            if (!gameStarted && gameState == GameState.Normal && autoStart)
            {
                if (player.CollectingDone && manager.Timer.CheckTimer("AutoStart"))
                {
                    StartButtonClick();
                }
            }

            switch (gameState)
            {
                case GameState.Choose:
                    playerUI.EnableButton(SlotGameBarButton.Collect, !Ladder.IsLoading);
                    playerUI.EnableButton(SlotGameBarButton.Gamble, true);
                    btnSettings.Enabled = false;
                    break;
                case GameState.GambleCards:
                    DisableControlsFull();
                    if (!ladder.GameOver)
                    {
                        player.ActionPunkteGewinn(ladder.Punkte);
                    }
                    break;
                case GameState.GambleCardsLoading:
                    DisableControls();
                    if (Ladder.IsLoading)
                    {
                        return;
                    }
                    bkLightWheel.FadeInTransition(TimeSpan.FromMilliseconds(200));
                    ladder.Start(player.Logic.PunkteGewinn);
                    gameState = GameState.GambleCards;
                    SwitchButtons();
                    break;
                case GameState.PayTableLoading:
                    DisableControlsFull();
                    if (PayTableScreen.IsLoading)
                    {
                        return;
                    }
                    ShowPayTable(true);
                    break;
                case GameState.Exiting:
                    DisableControls();
                    break;
                case GameState.RefillStarted:
                    if (!manager.Timer.CheckTimer("Refill")) return;

                    player.ActionRefill(2500);
                    gameState = GameState.Refilling;
                    manager.SoundManager.PlaySound("cash");
                    break;
                case GameState.Refilling:
                    DisableControlsFull();
                    if (player.CollectingDone)
                    {
                        gameState = GameState.Normal;
                        playerUI.BlinkButton(SlotGameBarButton.Start, true);

                        if (PlayerAccount.Instance.Trial)
                        {
                            manager.Timer.StartTimer("commercial_wait");
                            gameState = GameState.StartCommercial;
                            bkLight.FadeInTransition(TimeSpan.FromMilliseconds(200));
                            commercialWidget.FadeInTransition(TimeSpan.FromMilliseconds(200));
                        }

                    }
                    break;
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
                case GameState.RespinStart:
                    DisableControlsFull();
                    slotMachine.StopWinAnimation();
                    dialogbox.BeginLoading();
                    gameState = GameState.RespinDialog;
                    break;
                case GameState.RespinDialog:
                    DisableControlsFull();
                    if (!dialogbox.IsLoaded)
                    {
                        return;
                    }
                    DialogBoxType type = DialogBoxType.BigWin;
                    if (slotMachine.RespinCount > 1)
                    {
                        type = DialogBoxType.BigWonderWin;
                    }
                    if (!dialogbox.ShowMessageBox(type, TimeSpan.FromMilliseconds(2000)))
                    {
                        if (dialogbox.EndMessageBox(false))
                        {
                            gameState = GameState.Respin;
                            slotMachine.ShowRespin(true);
                            manager.Timer.StartTimer("respin");
                        }
                    }

                    break;
                case GameState.Respin:
                    DisableControlsFull();
                    if (manager.Timer.CheckTimer("respin"))
                    {
                        player.ActionUpdateFeature(true);
                        gameState = GameState.Normal;
                        gameStarted = false;
                        StartButtonClick();
                    }
                    break;
                case GameState.StartCommercial:
                    DisableControlsFull();
                    if (manager.Timer.CheckTimer("commercial_wait"))
                    {
                        gameState = GameState.Commercial;
                        AdMobInterstitial.ShowAd();
                    }
                    break;
                case GameState.Commercial:
                    DisableControlsFull();
                    break;
            }

            base.Update(gameTime);
        }


        protected void UpdateButtons()
        {
            bool enabled = player.CollectingDone && !payTableScreen.InTransition && player.CanPlay && !GameStateIs(GameState.PayTableLoading);
            playerUI.EnableButton(SlotGameBarButton.Start, (player.CanPlay && enabled && !autoStart) || slotMachine.SlotState == Reels.SlotMachineState.Animation);
            playerUI.EnableButton(SlotGameBarButton.Skip, playerUI.ButtonIsEnabled(SlotGameBarButton.Start));
            playerUI.EnableButton(SlotGameBarButton.BetInc, enabled && player.Logic.PunkteKonto > 0 && !autoStart && player.Logic.CanIncBet());
            playerUI.EnableButton(SlotGameBarButton.BetDec, enabled && player.Logic.PunkteKonto > 0 && !autoStart && player.Logic.CanDecBet());
            playerUI.EnableButton(SlotGameBarButton.Paytable, enabled && !autoStart && !payTableScreen.InTransition);
            playerUI.EnableButton(SlotGameBarButton.Autostart, !payTableScreen.InTransition);
            if (!player.CollectingDone)
            {
                playerUI.EnableButton(SlotGameBarButton.Autostart, false);
            }

            playerUI.EnableButton(SlotGameBarButton.Gamble, GameStateIs(GameState.Choose));
            btnSettings.Enabled = !gameStarted && enabled && !GameStateIs(GameState.MenuLoading) && !GameStateIs(GameState.Menu) && !GameStateIs(GameState.PayTable);
        }

        protected void DisableControls()
        {
            playerUI.EnableButton(SlotGameBarButton.Start, false);
            playerUI.EnableButton(SlotGameBarButton.BetInc, false);
            playerUI.EnableButton(SlotGameBarButton.BetDec, false);
            playerUI.EnableButton(SlotGameBarButton.Gamble, false);
            playerUI.EnableButton(SlotGameBarButton.Paytable, false);
            playerUI.EnableButton(SlotGameBarButton.Collect, false);
            playerUI.EnableButton(SlotGameBarButton.Skip, false);
        }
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
        }

        protected void ShowPayTable(bool value)
        {
            if (payTableScreen.InTransition)
            {
                return;
            }
            if (value)
            {

                playerUI.StatusText = "";
                gameState = GameState.PayTable;
                SwitchButtons();
                payTableScreen.ShowPayTable();
            }
            else {
                playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
                payTableScreen.HidePaytable();
                gameState = oldGameState;
                SwitchButtons();
            }
            playerUI.DownButton(SlotGameBarButton.Paytable, value);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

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
            manager.AddWidget(commercialWidget);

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
            manager.RemoveWidget(commercialWidget);

            base.RemovedFromManager();
        }

        protected override void DoInitWidget()
        {
            base.DoInitWidget();
            player.Logic.SyncWithAccount();
            player.PlayerUI = playerUI;
            player.ActionUpdateEinsatz();

            CheckTrialExpired();
        }

        public override void FadeInTransition(TimeSpan time)
        {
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

        protected void SwitchButtons()
        {
            switch (gameState)
            {
                case GameState.Normal:
                case GameState.GambleCards:

                    bool spinButton = player.CollectingDone && (slotMachine.SlotState == Reels.SlotMachineState.Spinning || slotMachine.SlotState == Reels.SlotMachineState.Starting || slotMachine.SlotState == Reels.SlotMachineState.Animation) && !GameStateIs(GameState.Respin);
                    if (spinButton)
                    {
                        spinButton = !autoStart || slotMachine.SlotState == Reels.SlotMachineState.Animation;
                    }
                    playerUI.SwitchButton(spinButton ? SlotGameBarButton.Skip : SlotGameBarButton.Start,
                                          SlotGameBarButton.BetInc, SlotGameBarButton.BetDec, SlotGameBarButton.Paytable, autoStart ? SlotGameBarButton.Stop : SlotGameBarButton.Autostart);
                    break;
                case GameState.Choose:
                    playerUI.SwitchButton(SlotGameBarButton.Collect, SlotGameBarButton.Gamble, SlotGameBarButton.BetInc, SlotGameBarButton.BetDec, SlotGameBarButton.Paytable);
                    break;
                case GameState.PayTable:
                    playerUI.SwitchButton(SlotGameBarButton.BetInc, SlotGameBarButton.BetDec, SlotGameBarButton.Paytable, SlotGameBarButton.Start, autoStart ? SlotGameBarButton.Stop : SlotGameBarButton.Autostart);
                    break;
            }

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

        protected void AbortWinAnimation()
        {
            playerUI.AbortAnimation();
            slotMachine.AbortWinAnimation();
        }

        protected void AbortGewinnbuchung()
        {
            if (collecting)
            {
                collecting = false;
                player.ActionAbortUpdatePunkteKonto();
            }
        }

        protected void StartButtonClick()
        {
            switch (slotMachine.SlotState)
            {
                case Reels.SlotMachineState.Animation:
                    if (slotMachine.CanStop)
                    {
                        AbortWinAnimation();
                        playerUI.EnableButton(SlotGameBarButton.Start, false);
                    }
                    return;
                case Reels.SlotMachineState.Spinning:
                    slotMachine.Stop();
                    break;
                case Reels.SlotMachineState.Starting:
                case Reels.SlotMachineState.Finished:
                    return;

                case Reels.SlotMachineState.Ready:
                    if (GameStateIs(GameState.PayTable))
                    {
                        ShowPayTable(false);
                    }
                    AbortGewinnbuchung();
                    if (!gameStarted && player.CanPlay)
                    {
                        if (GameStateIs(GameState.Normal))
                        {
                            slotMachine.StopWinAnimation();
                            player.ActionStartGame(slotMachine.Respin);
                            slotMachine.Start();
                            SwitchButtons();
                            playerUI.EnableButton(SlotGameBarButton.BetInc, false);
                            playerUI.EnableButton(SlotGameBarButton.BetDec, false);
                            playerUI.EnableButton(SlotGameBarButton.Paytable, false);
                            playerUI.EnableButton(SlotGameBarButton.Gamble, false);
                            gameStarted = true;
                            slotMachine.WinLineInfoVisible = false;
                            slotFinished = false;
                            btnSettings.Enabled = false;
                        }
                    }
                    playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_luck");
                    break;
            }
        }

        protected void BetButtonClick(bool increase)
        {
            AbortGewinnbuchung();

            if (GameStateIs(GameState.Normal) || GameStateIs(GameState.PayTable))
            {
                player.ActionBetUpdate(increase);
                slotMachine.StopWinAnimation();
                slotMachine.WinLineInfoVisible = !GameStateIs(GameState.PayTable);
                manager.SoundManager.PlaySoundNew("changebet");

                slotMachine.PayLines.Reset();
            }

            if (GameStateIs(GameState.PayTable))
            {
                payTableScreen.UpdatePayTable();
            }
        }

        protected void CollectButtonClick()
        {
            if (GameStateIs(GameState.PayTable))
            {
                ShowPayTable(false);
            }
            Collect(false);
        }

        protected void Collect(bool delayed)
        {
            switch (gameState)
            {
                case GameState.Choose:
                    manager.SoundManager.StopMusic("musicloopwait");
                    break;
                case GameState.GambleCards:
                    player.ActionPunkteGewinn(ladder.Punkte);
                    bkLightWheel.FadeOutTransition(TimeSpan.FromMilliseconds(200));
                    break;
            }
            PerformCollect();
            gameState = GameState.Normal;
            gameStarted = false;
            SwitchButtons();
            playerUI.BlinkButton(SlotGameBarButton.Start, true);
        }

        protected void GambleCardsButtonClick()
        {
            if (GameStateIs(GameState.GambleCards))
            {
                ladder.Push();
                return;
            }
            if (GameStateIs(GameState.PayTable))
            {
                ShowPayTable(false);
            }
            slotMachine.StopWinAnimation();
            manager.SoundManager.StopMusic("musicloopwait");
            DisableControls();
            gameState = GameState.GambleCardsLoading;
            ladder.BeginLoading();
        }

        protected void AutoStartButtonClick(bool showmessage, bool silent)
        {
            autoStart = !autoStart;
            playerUI.DownButton(SlotGameBarButton.Autostart, autoStart);
            if (autoStart)
            {
                if (GameStateIs(GameState.PayTable))
                {
                    ShowPayTable(false);
                }
                if (!silent)
                {
                    manager.SoundManager.PlaySound("buttonAutoPlayOn");
                }
                if (slotFinished)
                {
                    manager.Timer.StartTimer("AutoStart");
                    if (player.Logic.PunkteGewinn > 0)
                    {
                        CollectButtonClick();
                    }
                }
            }
            else {
                if (!silent)
                {
                    manager.SoundManager.PlaySound("buttonAutoPlayOff");
                }
                if (!gameStarted)
                {
                    playerUI.SwitchButton(SlotGameBarButton.Stop, false);
                    playerUI.SwitchButton(SlotGameBarButton.Autostart, true);
                }
            }
            slotMachine.AutoStart = autoStart;
            if (autoStart)
            {
                playerUI.SwitchButton(SlotGameBarButton.Autostart, false);
                playerUI.SwitchButton(SlotGameBarButton.Stop, true);
                playerUI.DownButton(SlotGameBarButton.Stop, true);
                playerUI.EnableButton(SlotGameBarButton.Stop, true);
            }
            else if (gameStarted)
            {
                playerUI.EnableButton(SlotGameBarButton.Stop, false);
            }
            slotMachine.WinLineInfoVisible = false;
            if (showmessage)
            {
                playerNotifier.Show(MultiLanguageSupport.GetLocalizedString(autoStart ? "autostart_on" : "autostart_off"), TimeSpan.FromMilliseconds(1000));
            }
        }

        protected void PayTableButtonClick(object sender, EventArgs e)
        {
            manager.SoundManager.PlaySoundNew("click");
            if (!GameStateIs(GameState.PayTable))
            {
                slotMachine.StopWinAnimation();
                oldGameState = gameState;
                gameState = GameState.PayTableLoading;
                payTableScreen.StartLoading();
            }
            else {
                ShowPayTable(!GameStateIs(GameState.PayTable));
            }
        }

        #region playerevents

        private void playerUI_OnButtonClick(object sender, SlotGameBarEventArgs e)
        {
            switch (e.Button)
            {
                case SlotGameBarButton.Start:
                    StartButtonClick();
                    break;
                case SlotGameBarButton.Skip:
                    StartButtonClick();
                    break;
                case SlotGameBarButton.BetInc:
                    BetButtonClick(true);
                    break;
                case SlotGameBarButton.BetDec:
                    BetButtonClick(false);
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
                case SlotGameBarButton.Autostart:
                case SlotGameBarButton.Stop:
                    AutoStartButtonClick(true, false);
                    break;
            }
        }

        #endregion

        #region slotmachine events

        protected void DoOnSlotMachineStartWinning(object sender, EventArgs args)
        {
            playerUI.UpdateGamePays(slotMachine.PayLines.CalcTotalWin());
            if (GameStateIs(GameState.Normal))
            {
                playerUI.EnableButton(SlotGameBarButton.Start, true);
                playerUI.EnableButton(SlotGameBarButton.Skip, true);
            }
        }

        protected void DoOnSlotmachineFinished(object sender, EventArgs args)
        {
            if (slotMachine.Respin)
            {
                gameState = GameState.RespinStart;
            }
            else {
                if (!autoStart)
                {
                    if (gameState == GameState.Normal)
                    {
                        playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
                    }
                }
            }
            SwitchButtons();

            switch (gameState)
            {
                case GameState.Normal:
                    if (player.Logic.PunkteGewinn > 0)
                    {
                        bool collectDirectly = autoStart || player.Logic.PunkteGewinn > 12000;

                        if (!collectDirectly)
                        {
                            manager.SoundManager.PlayMusic("musicloopwait", true);
                            gameState = GameState.Choose;
                            playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gamble");
                        }
                        else {
                            gameState = GameState.Normal;
                            Collect(autoStart);
                        }
                        SwitchButtons();
                    }
                    else {
                        player.ActionUpdatePunkteKonto(false);
                        gameStarted = false;
                        if (!autoStart)
                        {
                            playerUI.BlinkButton(SlotGameBarButton.Start, true);
                        }
                    }
                    if (gameState != GameState.Choose)
                    {
                        playerUI.SwitchButton(SlotGameBarButton.Stop, autoStart);
                        playerUI.SwitchButton(SlotGameBarButton.Autostart, !autoStart);
                    }
                    break;
                case GameState.Choose:
                case GameState.PayTable:
                    manager.SoundManager.PlayMusic("musicloopwait", true);
                    break;
            }
            slotFinished = true;
            if (!slotMachine.Respin)
            {
                player.ActionUpdateFeature(false);
            }
        }

        bool slotFinished = true;

        protected void DoOnSlotMachineWin(object sender, EventArgs args)
        {
            playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_win");
        }

        protected void DoAfterSlotMachineWin(object sender, EventArgs args)
        {
        }

        #endregion

        #region ladder events

        protected void DoCardGameLoose(object sender, EventArgs args)
        {
            player.ActionPunkteGewinn(0);
            player.ActionUpdateEinsatz();
            playerUI.StatusText = MultiLanguageSupport.GetLocalizedString("status_gameover");
        }

        protected void DoCardGameAfterLoose(object sender, EventArgs args)
        {
            ladder.Stop();
            gameStarted = false;
            gameState = GameState.Normal;
            SwitchButtons();
            playerUI.BlinkButton(SlotGameBarButton.Start, true);

            bkLightWheel.FadeOutTransition(TimeSpan.FromMilliseconds(200));
        }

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

        #endregion

        #region collecting

        protected void PerformCollect()
        {
            manager.SoundManager.PlaySound("collect2");
            player.ActionUpdatePunkteKonto(false);
            collecting = true;
        }

        #endregion

        #region menu

        protected bool CheckMenu()
        {
            return false;
        }

        protected void menu_OnClose(object sender, EventArgs e)
        {
            player.UpdatePunkteKonto(PlayerAccount.Instance.Punktekonto);
            if (GameStateIs(GameState.Normal) && PlayerAccount.Instance.Punktekonto > 0)
            {
                playerUI.BlinkButton(SlotGameBarButton.Start, true);
            }
        }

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

        private void menuDialog_OnNewGame(object sender, EventArgs e)
        {
            player.UpdatePunkteKonto(0);
            HideMenu();
        }
        #endregion

    }
}
