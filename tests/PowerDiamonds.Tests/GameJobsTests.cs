/*
 * Drives the real Game1 through its screen's jobs by feeding it taps and frames and reading
 * private state by reflection. GameFixture owns one worker thread that runs queued actions in
 * order. Building the game, every Step and every tap go through Invoke, so all window and content
 * work happens on that thread, which MonoGame is told is its main thread. Tests share the one
 * game, so each begins with NewGame to bring the screen back to a settled normal state with known
 * credits. Waits use Until, which steps frames against a real-time deadline.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using PowerDiamonds.GameScreens;
using PowerDiamonds.Logic;
using PowerDiamonds.Objects;
using PowerDiamonds.Reels;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Objects;
using RENNONEX.Core.Sound;
using RENNONEX.Core.Widgets;
using RENNONEX.Logic;
using RENNONEX.Menu;
using RENNONEX.Objects;
using RENNONEX.UI;
using Xunit;

namespace PowerDiamonds.Tests
{
    /// <summary>
    /// The game as the program starts it (Game1 under xvfb-run), its widget manager updated frame by frame (and drawn twice
    /// a second) on one thread that owns the window, as the game loop does (the content loaded on pool threads is created on it).
    /// No server answers, so the login fails and unlocks the game. Runs alone: it holds the window and the account.
    /// </summary>
    public class GameFixture : IDisposable
    {
        /// <summary>
        /// One 60 Hz frame; Step advances the simulated clock by this much per frame.
        /// </summary>
        static readonly TimeSpan Frame = TimeSpan.FromMilliseconds(1000.0 / 60);
        /// <summary>
        /// MonoGame's internal Threading class, reached by reflection for its main-thread id and
        /// for Run, which executes actions queued for the main thread.
        /// </summary>
        static readonly Type Threading = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading");
        /// <summary>
        /// The simulated total time and the frame counter are touched only inside Step, on the
        /// worker thread, so they carry over between calls.
        /// </summary>
        TimeSpan time = TimeSpan.Zero;
        int frame;
        /// <summary>
        /// The worker thread drains this queue; CompleteAdding in Dispose ends its loop.
        /// </summary>
        BlockingCollection<Action> work = new BlockingCollection<Action>();
        Thread thread;

        public Game1 Game;
        public WidgetManager Manager;
        internal GameScreen Screen;

        public GameFixture()
        {
            // Runs queued actions one at a time until the queue is completed; as a background
            // thread, it does not keep the process alive if an action never returns.
            thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
            thread.IsBackground = true;
            thread.Start();
            Invoke(() =>
            {
                // Registers the worker as MonoGame's main thread, so the Threading.Run call in
                // Step executes on it what pool threads have queued.
                Threading.GetField("_mainThreadId", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Thread.CurrentThread.ManagedThreadId);
                // Set before the account exists, so its login goes to an address where nothing
                // answers.
                GameSettings.ServerAddress = ServerFixture.FreeAddress();
                // Replaces any account an earlier test left in the process.
                PlayerAccount.ReleaseInstance();
                StartSound();
                Game = new Game1();
                // One frame of the game's own loop runs its start-up, so its components, among
                // them the single WidgetManager, exist.
                Game.RunOneFrame();
                Manager = Game.Components.OfType<WidgetManager>().Single();
                // The widget focused after start-up is cast to GameScreen; the cast throws if it
                // is anything else.
                Screen = (GameScreen)Manager.FocusedWidget;
                // songs off: MonoGame 3.8.3 seeks a song played from a position (the win lines' sound) on this thread while
                // its streaming thread may be reading it, and NVorbis 0.10.4 can then read for ever
                ((SoundManager)Manager.SoundManager).SwitchMusic(false);
            });
            // Waits for the unlocked account, the active screen and the end of in-game loading; on
            // timeout the message reports all three.
            Assert.True(Until(() => PlayerAccount.Instance.Enabled && Screen.IsActive && !Manager.InGameLoading),
                "enabled " + PlayerAccount.Instance.Enabled + ", screen " + Screen.State + ", loading " + Manager.InGameLoading);
            Step(30); // a drawn frame: SpriteBatchExtension maps the taps with the device it last drew with
        }

        /// <summary>
        /// A Game disposed by an earlier test has shut OpenAL down and SoundEffect.Initialize() won't start it again
        /// </summary>
        public static void StartSound()
        {
            typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Audio.OpenALSoundController")
                .GetMethod("EnsureInitialized", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
        }

        /// <summary>
        /// Queues the action, blocks until the worker has run it, and rethrows any exception on the
        /// caller's thread with its original stack, so an assertion failing inside still fails the
        /// test. It must not be called from the worker itself, which would then wait on an action
        /// queued behind the one it is running.
        /// </summary>
        public void Invoke(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public void Step(int frames = 1)
        {
            Invoke(() =>
            {
                for (int i = 0; i < frames; i++)
                {
                    time += Frame;
                    Manager.Update(new GameTime(time, Frame));
                    // The frame count spans all Step calls, so the every-30th draw keeps its
                    // rhythm across calls.
                    if (++frame % 30 == 0)
                        Manager.Draw(new GameTime(time, Frame));
                    // Lets MonoGame's audio and media update as its game loop would, then runs the
                    // actions queued for the main thread.
                    FrameworkDispatcher.Update();
                    Threading.GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, null);
                }
            });
        }

        /// <summary>
        /// Steps until done (loading runs on pool threads, so real time passes too)
        /// </summary>
        public bool Until(Func<bool> done, int seconds = 60)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                // Gives up with false once the deadline in real seconds has passed.
                if (watch.Elapsed.TotalSeconds > seconds)
                    return false;
                Step();
                // Each pass steps one frame and then sleeps 1 ms, so pool threads get real time
                // while simulated time moves on.
                Thread.Sleep(1);
            }
            return true;
        }

        public void Dispose()
        {
            // SDL now and then never returns from closing the window under Xvfb: the test run ends without waiting for it
            Task.Run(() => Invoke(() => Game.Dispose())).Wait(TimeSpan.FromSeconds(10));
            // Ends the worker's loop; if the dispose hangs, that background thread stays blocked
            // and the process still exits.
            work.CompleteAdding();
        }
    }

    /// <summary>
    /// No other collection runs alongside this one, so no other test can replace the account or use
    /// the window while the game holds them.
    /// </summary>
    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>
    /// One test per job of the game screen: spin, bet, stop, autospin, pay table, collect, ladder gamble, refill, diamond feature.
    /// </summary>
    [Collection("Game")]
    public class GameJobsTests
    {
        GameFixture game;

        public GameJobsTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Reads a private instance field by name; if no such field exists, GetField returns null
        /// and the call throws.
        /// </summary>
        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// These read the screen's fields afresh on each use, so they always follow the objects it
        /// currently holds.
        /// </summary>
        GameState State { get { return Field<GameState>(game.Screen, "gameState"); } }
        Player Player { get { return Field<Player>(game.Screen, "player"); } }
        PlayerLogic Logic { get { return Player.Logic; } }
        SlotGameBar3 Bar { get { return Field<SlotGameBar3>(game.Screen, "playerUI"); } }
        Slotmachine Slot { get { return Field<Slotmachine>(game.Screen, "slotMachine"); } }
        Ladder Ladder { get { return Field<Ladder>(game.Screen, "ladder"); } }

        UISlotGameBarButton3 Button(SlotGameBarButton button)
        {
            // The bar keeps its buttons in an array indexed by the SlotGameBarButton value.
            return Field<UISlotGameBarButton3[]>(Bar, "buttons")[(int)button];
        }

        /// <summary>
        /// A tap at this position, given to the widget as the widget manager gives it input from the mouse:
        /// pressed on one frame, released with the tap on the next (on the game's thread, where a click may load content)
        /// </summary>
        void TapAt(IWidget widget, Vector2 position)
        {
            game.Invoke(() =>
            {
                // Press and release are two HandleInput calls with no frame stepped between them;
                // only the release carries the Tap gesture.
                widget.HandleInput(new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Pressed, position) }), new List<GestureSample>());
                widget.HandleInput(new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Released, position) }), new List<GestureSample> {
                    new GestureSample(GestureType.Tap, TimeSpan.Zero, position, Vector2.Zero, Vector2.Zero, Vector2.Zero) });
            });
        }

        /// <summary>
        /// A click on the bar, a tap at the button's centre: only a shown and enabled button takes it
        /// </summary>
        void Click(SlotGameBarButton button)
        {
            // Fails with the button's name instead of sending a tap that a hidden or disabled
            // button would silently ignore.
            Assert.True(Button(button).Visible && Button(button).Enabled, button + " cannot be clicked");
            TapAt(Bar, Button(button).Bounds.Center.ToVector2());
        }

        /// <summary>
        /// A tap on one of the ladder's own buttons, given to the ladder as the widget manager gives it input
        /// </summary>
        void Tap(string ladderButton)
        {
            LadderButton button = Field<LadderButton>(Ladder, ladderButton);
            // Waits until the button accepts input and the ladder has finished its transition.
            Assert.True(game.Until(() => button.Enabled && Ladder.IsActive && !Ladder.InTransition));
            TapAt(Ladder, button.Bounds.Center.ToVector2());
            // A second of frames lets the ladder act on the tap before the next check.
            game.Step(60);
        }

        bool Settled
        {
            get
            {
                // Choose counts as settled because the win is waiting for collect or gamble.
                // Normal counts only once no game is running, no collect is running and the
                // player's count-up is done.
                return State == GameState.Choose ||
                    (State == GameState.Normal && !Field<bool>(game.Screen, "gameStarted") && !Field<bool>(game.Screen, "collecting") && Player.CollectingDone);
            }
        }

        /// <summary>
        /// Waits for the end of the game (or the wait for collect or gamble) and the frame that switches the buttons
        /// </summary>
        void WaitSettled()
        {
            Assert.True(game.Until(() => Settled));
            // The extra Step is the frame on which the bar switches its buttons, so a Click right
            // after finds them enabled.
            game.Step();
        }

        /// <summary>
        /// Brings the screen back to a new game with these credits
        /// </summary>
        void NewGame(int credits = 2500)
        {
            // A running ladder is left by collecting; once its game is over, it closes without a
            // tap.
            if (State == GameState.GambleCards && !Ladder.GameOver)
                Tap("btnCollect");
            WaitSettled();
            // A pending win is collected so that the new game starts from Normal.
            if (State == GameState.Choose)
                Click(SlotGameBarButton.Collect);
            Assert.True(game.Until(() => Settled && State == GameState.Normal));
            // Credits are set only once the screen is settled; for example, NewGame(Logic.minBet)
            // leaves exactly the minimum bet.
            Player.UpdatePunkteKonto(credits);
            game.Step();
        }

        /// <summary>
        /// Plays games until the reels bring a win that waits for collect or gamble
        /// </summary>
        void SpinToWin()
        {
            // At most 100 games; the assertion below fails if none of them brought a win.
            for (int i = 0; i < 100 && State != GameState.Choose; i++)
            {
                Click(SlotGameBarButton.Start);
                WaitSettled();
            }
            Assert.Equal(GameState.Choose, State);
        }

        [Fact]
        public void StartTakesTheBetAndTheReelsBookTheirWin()
        {
            NewGame();

            for (int i = 0; i < 100 && State != GameState.Choose; i++)
            {
                int credits = Logic.PunkteKonto;
                Click(SlotGameBarButton.Start);
                // The bet leaves the credits at the click, in the logic and on the bar, before the
                // reels stop.
                Assert.Equal(credits - Logic.Einsatz, Logic.PunkteKonto);
                Assert.Equal(credits - Logic.Einsatz, Bar.Punktespeicher);
                WaitSettled();
            }

            Assert.Equal(GameState.Choose, State);
            Assert.True(Slot.TotalWin > 0);
            // The reels' total win becomes the win held for collect or gamble, both in the logic
            // and on the bar.
            Assert.Equal(Slot.TotalWin, Logic.PunkteGewinn);
            Assert.Equal(Slot.TotalWin, Bar.Punktegewinn);
        }

        /// <summary>
        /// Direct calls into the SDL2 library, loaded by its Linux file name, to create and press a
        /// virtual joystick.
        /// </summary>
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport("libSDL2-2.0.so.0")] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("libSDL2-2.0.so.0")] static extern void SDL_JoystickUpdate();
        /// <summary>
        /// Created on the first press and kept for every later test in the process.
        /// </summary>
        static IntPtr pad;

        /// <summary>
        /// The Back button of a game controller (a virtual one, as SDL makes it) held for one frame
        /// </summary>
        void PressBack()
        {
            if (pad == IntPtr.Zero)
            {
                // Besides the type, the arguments ask for 6 axes, 15 buttons and no hats; the
                // result is the new device's joystick index.
                int index = SDL_JoystickAttachVirtual(1, 6, 15, 0); // a game controller: its button 4 is Back
                // Registers the device with MonoGame's GamePad through its private AddDevice, so
                // GetState can see it.
                typeof(GamePad).GetMethod("AddDevice", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { index });
                pad = SDL_JoystickOpen(index);
            }
            SDL_JoystickSetVirtualButton(pad, 4, 1);
            SDL_JoystickUpdate();
            // Checks that the press reached MonoGame before the frame that reacts to it.
            Assert.Equal(ButtonState.Pressed, GamePad.GetState(PlayerIndex.One).Buttons.Back);
            game.Step();
            // Held for exactly one Step and then released, so the next press counts as a new one.
            SDL_JoystickSetVirtualButton(pad, 4, 0);
            SDL_JoystickUpdate();
        }

        [Fact]
        public void BackWhileTheReelsSpinLeavesTheGameToEnd()
        {
            NewGame();
            Click(SlotGameBarButton.Start);
            Assert.True(game.Until(() => Slot.SlotState == SlotMachineState.Spinning));

            PressBack();

            // Back during a spin leaves the state at Normal, and the game runs on to its end.
            Assert.Equal(GameState.Normal, State);
            WaitSettled();
        }

        [Fact]
        public void ATournamentWonWithTheMenuOpenIsShownAfterTheMenuAndTheNextGame()
        {
            NewGame();
            MainMenuDialog menu = Field<MainMenuDialog>(game.Screen, "menuDialog");
            PressBack();
            Assert.True(game.Until(() => State == GameState.Menu && menu.IsActive && !menu.InAnimation));

            // Raises the tournament win through its private handler while the menu is open.
            typeof(GameScreen).GetMethod("Tournament_OnWinTournament", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game.Screen, new object[] { null, EventArgs.Empty });
            game.Step(60);
            // A second Back closes the menu.
            PressBack();

            Assert.True(game.Until(() => State == GameState.Normal && !menu.Visible, 5), State + " " + menu.Visible);
            MenuManager menus = Field<MenuManager>(game.Screen, "menu");
            MenuButton2 button = Field<MenuButton2>(Field<MenuDialogTournament>(menus, "dlgTournament"), "btnBack");
            // Sets the win to zero at the end of each line, so the next game ends with no win to
            // hold; the tournament dialog is expected after it.
            EventHandler lost = (sender, e) => Logic.UpdatePunkteGewinn(0);
            Slot.OnPlayLineFinal += lost;
            try
            {
                Click(SlotGameBarButton.Start);
                Assert.True(game.Until(() => button.Visible && button.Enabled));
            }
            finally
            {
                // Removed in finally, so later tests get their real wins again.
                Slot.OnPlayLineFinal -= lost;
            }
            game.Step(60);
            // The dialog's back button is tapped through the MenuManager, which holds the dialog.
            TapAt(menus, button.Bounds.Center.ToVector2());
            Assert.True(game.Until(() => game.Manager.FocusedWidget == game.Screen));
            WaitSettled();
            // One more game shows that the screen still plays after the dialog.
            Click(SlotGameBarButton.Start);
            WaitSettled();
        }

        [Fact]
        public void AnUpdatedWinIsShownAsItIsHeld()
        {
            NewGame();
            Player.ActionPunkteGewinn(100, false);

            // A win of 100 is updated to 300 with a 100 ms count; the logic and the bar must show
            // 300 at once, and the win is cleared at the end.
            Player.ActionUpdatePunkteGewinn(300, TimeSpan.FromMilliseconds(100));

            Assert.Equal(300, Logic.PunkteGewinn);
            Assert.Equal(300, Bar.Punktegewinn);
            Assert.True(game.Until(() => Player.CollectingDone));
            Player.ActionPunkteGewinn(0, false);
        }

        [Fact]
        public void BetStepsDownToTheMinimumAndUpToTheMaximum()
        {
            NewGame();

            // At most 20 steps; the loop ends once the button disables itself at the minimum.
            for (int i = 0; i < 20 && Button(SlotGameBarButton.BetDec).Enabled; i++)
            {
                int bet = Logic.Einsatz;
                Click(SlotGameBarButton.BetDec);
                Assert.True(Logic.Einsatz < bet);
                // A frame between clicks lets the bar update whether its buttons are enabled.
                game.Step();
            }
            Assert.Equal(Logic.minBet, Logic.Einsatz);

            for (int i = 0; i < 20 && Button(SlotGameBarButton.BetInc).Enabled; i++)
            {
                int bet = Logic.Einsatz;
                Click(SlotGameBarButton.BetInc);
                Assert.True(Logic.Einsatz > bet);
                game.Step();
            }
            Assert.Equal(Logic.MaxBet, Logic.Einsatz);
            Assert.Equal(Logic.MaxBet, Bar.Einsatz);
        }

        [Fact]
        public void SkipStopsTheSpinningReels()
        {
            NewGame();
            Click(SlotGameBarButton.Start);
            Assert.True(game.Until(() => Slot.SlotState == SlotMachineState.Spinning));
            // One more frame before Skip is clicked, so the bar has updated its buttons.
            game.Step();

            Click(SlotGameBarButton.Skip);

            // The reels must be stopped right after the tap, before any further frame.
            Assert.True(Slot.Stopped);
            WaitSettled();
        }

        [Fact]
        public void AutospinPlaysOnItsOwnUntilSwitchedOff()
        {
            NewGame();
            Notifier notifier = Field<Notifier>(game.Screen, "playerNotifier");

            Click(SlotGameBarButton.Autostart);
            // The notifier's private text shows that the switch took effect.
            Assert.Equal("AUTOSPIN ACTIVATED", Field<string>(notifier, "text"));
            Assert.True(notifier.Visible);
            Assert.True(game.Until(() => Slot.SlotState == SlotMachineState.Spinning));
            Assert.True(game.Until(() => Slot.SlotState != SlotMachineState.Spinning));
            // the next game starts by itself, unless the diamond feature has switched autospin off
            Assert.True(game.Until(() => Slot.SlotState == SlotMachineState.Spinning || !Field<bool>(game.Screen, "autoStart")));

            // Stop is clicked only while autospin is still on, since the diamond feature may
            // already have switched it off.
            if (Field<bool>(game.Screen, "autoStart"))
            {
                Click(SlotGameBarButton.Stop);
                Assert.Equal("AUTOSPIN DEACTIVATED", Field<string>(notifier, "text"));
            }
            NewGame();
            // Two seconds of frames with no game started and the reels Ready show that autospin is
            // really off.
            game.Step(120);
            Assert.False(Field<bool>(game.Screen, "gameStarted"));
            Assert.Equal(SlotMachineState.Ready, Slot.SlotState);
        }

        [Fact]
        public void AReelLineCopiedFromAMatrixShowsItsSymbols()
        {
            NewGame();
            SlotLine line = Slot.SlotLines[0];
            var shown = new SlotMatrix();
            line.CopyTo(shown);
            var saved = new SlotMatrix();
            // Each of the three rows of column 0 gets a symbol other than the one shown: Bell
            // becomes Plum, anything else becomes Bell. That way every row must change when the
            // matrix is copied back.
            for (int row = 0; row < 3; row++)
                saved.SetValues(0, row, shown.GetValues(0, row) == SlotSymbol.Bell ? SlotSymbol.Plum : SlotSymbol.Bell);

            line.CopyFrom(saved);

            line.CopyTo(shown);
            for (int row = 0; row < 3; row++)
                Assert.Equal(saved.GetValues(0, row), shown.GetValues(0, row));
        }

        [Fact]
        public void PayTableOpensAndCloses()
        {
            NewGame();
            PayTableScreen table = Field<PayTableScreen>(game.Screen, "payTableScreen");

            Click(SlotGameBarButton.Paytable);
            // Waits for the table's transition to end before the second click.
            Assert.True(game.Until(() => State == GameState.PayTable && !table.InTransition));
            Assert.True(table.Visible);
            game.Step();

            Click(SlotGameBarButton.Paytable);
            Assert.True(game.Until(() => !table.Visible));
            Assert.Equal(GameState.Normal, State);
        }

        [Fact]
        public void CollectCountsTheWinUpIntoTheCredits()
        {
            NewGame();
            SpinToWin();
            int credits = Logic.PunkteKonto;
            int win = Logic.PunkteGewinn;

            Click(SlotGameBarButton.Collect);
            // The collect is still counting right after the click.
            Assert.False(Player.CollectingDone);
            Assert.True(game.Until(() => Settled));

            Assert.Equal(GameState.Normal, State);
            // After the count, the win has moved into the credits: credits plus win, and a win of
            // 0, both in the logic and on the bar.
            Assert.Equal(credits + win, Logic.PunkteKonto);
            Assert.Equal(0, Logic.PunkteGewinn);
            Assert.Equal(credits + win, Bar.Punktespeicher);
            Assert.Equal(0, Bar.Punktegewinn);
        }

        /// <summary>
        /// Starts the ladder with the win, every push of gamble going the way given
        /// </summary>
        int StartLadder(int chance)
        {
            NewGame();
            SpinToWin();
            Click(SlotGameBarButton.Gamble);
            Assert.True(game.Until(() => State == GameState.GambleCards && Ladder.IsActive));
            List<int> chances = Field<List<int>>(Ladder, "chanceList");
            // Overwrites every entry of the ladder's private chance list; the tests pass 1 to win
            // every gamble and 0 to lose every one.
            for (int i = 0; i < chances.Count; i++)
                chances[i] = chance;
            // Credits after the bet and before the ladder, kept for the final checks.
            return Logic.PunkteKonto;
        }

        [Fact]
        public void LadderWonStepsUpAndIsCollected()
        {
            int credits = StartLadder(1);
            int start = Ladder.Punkte;

            // Taps gamble until the ladder's points rise, at most 10 times.
            for (int i = 0; i < 10 && Ladder.Punkte <= start; i++)
                Tap("btnGamble");
            int won = Ladder.Punkte;
            Assert.True(won > start);
            // The ladder's points are held as the win.
            Assert.Equal(won, Logic.PunkteGewinn);

            Tap("btnCollect");
            Assert.True(game.Until(() => Settled && !Ladder.Visible));

            Assert.Equal(GameState.Normal, State);
            Assert.Equal(credits + won, Logic.PunkteKonto);
        }

        [Fact]
        public void LadderLostTakesTheWin()
        {
            int credits = StartLadder(0);

            // With every chance at 0, the ladder is expected to be over within 15 taps.
            for (int i = 0; i < 15 && !Ladder.GameOver; i++)
                Tap("btnGamble");
            Assert.True(Ladder.GameOver);
            Assert.Equal(0, Logic.PunkteGewinn);

            Assert.True(game.Until(() => Settled && !Ladder.Visible));
            Assert.Equal(GameState.Normal, State);
            // The lost win never reaches the credits, which stay as they were before the ladder.
            Assert.Equal(credits, Logic.PunkteKonto);
        }

        [Fact]
        public void CreditsUnderTheMinimumBetAreRefilled()
        {
            NewGame(Logic.minBet);
            // Exactly the minimum bet is not refilled, even after 120 frames.
            game.Step(120);
            Assert.Equal(Logic.minBet, Logic.PunkteKonto);

            // One below the minimum starts the Refilling state, which adds 2500: minBet - 1 +
            // 2500.
            Player.UpdatePunkteKonto(Logic.minBet - 1);
            Assert.True(game.Until(() => State == GameState.Refilling));
            Assert.True(game.Until(() => Settled));

            Assert.Equal(Logic.minBet - 1 + 2500, Logic.PunkteKonto);
            Assert.Equal(Logic.minBet - 1 + 2500, Bar.Punktespeicher);
        }

        [Fact]
        public void AWinAtTheLaddersTopIsCollectedWithoutTheLadder()
        {
            NewGame();
            bool won = false;
            // Sets a win of 12000 at the end of the lines; it is expected to go straight into the
            // credits without the ladder ever being shown.
            EventHandler top = (sender, e) => { won = true; Logic.UpdatePunkteGewinn(12000); };
            Slot.OnPlayLineFinal += top;
            try
            {
                int credits = 0;
                for (int i = 0; i < 100 && !won; i++)
                {
                    // Credits after this game's bet, the base to which the 12000 is added.
                    credits = Logic.PunkteKonto - Logic.Einsatz;
                    Click(SlotGameBarButton.Start);
                    WaitSettled();
                }
                Assert.True(won);
                Assert.Equal(GameState.Normal, State);
                Assert.Equal(credits + 12000, Logic.PunkteKonto);
                Assert.False(Ladder.Visible);
            }
            finally
            {
                Slot.OnPlayLineFinal -= top;
            }
        }

        /// <summary>
        /// Plays games until the reels bring the diamond feature and its dialog is due
        /// </summary>
        void SpinToRespinDialog()
        {
            // Each of up to 150 tries starts a fresh game, and a try ends when the screen settles
            // or the respin dialog is due.
            for (int i = 0; i < 150 && State != GameState.RespinDialog; i++)
            {
                NewGame();
                Click(SlotGameBarButton.Start);
                Assert.True(game.Until(() => Settled || State == GameState.RespinDialog));
            }
            Assert.Equal(GameState.RespinDialog, State);
        }

        [Fact]
        public void TheDiamondFeatureShowsItsDialogAndRespinsFree()
        {
            DialogBox dialog = Field<DialogBox>(game.Screen, "dialogbox");
            SpinToRespinDialog();
            int credits = Logic.PunkteKonto;

            Assert.True(game.Until(() => dialog.Visible));
            // The dialog is shown and closed, and then the free respin runs: the reels are not
            // Ready and the credits are unchanged.
            Assert.True(game.Until(() => State == GameState.Normal));

            Assert.NotEqual(SlotMachineState.Ready, Slot.SlotState);
            Assert.Equal(credits, Logic.PunkteKonto);
            WaitSettled();
        }

        [Fact]
        public void TheRespinIsPlayedWithCreditsUnderTheBet()
        {
            SpinToRespinDialog();
            // The respin must still spin with only 10 credits and take none of them.
            Player.UpdatePunkteKonto(10);

            Assert.True(game.Until(() => Slot.SlotState == SlotMachineState.Spinning));
            Assert.Equal(10, Logic.PunkteKonto);
            WaitSettled();
            // The Respin flag is cleared once the free game is over.
            Assert.False(Slot.Respin);
        }
    }
}
