/*
 * Tests the widget framework's rules by driving widgets directly with simulated frames and touch
 * input, without a running game. Run feeds an update method frames of simulated time, so a timer
 * or transition ends after a known span. FrameworkTests needs no content. WidgetContentTests and
 * VirtualScreenTests use the ContentFixture device to load placeholder assets, render them to an
 * off-screen target and read back the pixels. Touch positions are written in virtual screen units
 * and turned into window pixels by dividing by SpriteBatchExtension.Transform(Vector2.One).
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using PowerDiamonds.GameScreens;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Timer;
using RENNONEX.Core.UI;
using RENNONEX.Core.Widgets;
using RENNONEX.Menu;
using RENNONEX.UI;
using Xunit;

namespace PowerDiamonds.Tests
{
    /// <summary>
    /// The rules of the widget framework: timers, Widget2 transitions and children, the bar's count-up.
    /// In the GraphicsDevice collection as SpriteBatchExtension keeps the device it last drew with.
    /// </summary>
    [Collection("GraphicsDevice")]
    public class FrameworkTests
    {
        /// <summary>
        /// One frame at 60 frames a second, about 16.7 ms.
        /// </summary>
        static readonly TimeSpan Frame = TimeSpan.FromMilliseconds(1000.0 / 60);

        static void Run(Action<GameTime> update, TimeSpan time)
        {
            // The total time grows by one Frame from zero and stays below time, and every call
            // reports one Frame as elapsed.
            for (TimeSpan t = TimeSpan.Zero; t < time; t += Frame)
                update(new GameTime(t, Frame));
        }

        [Fact]
        public void TimerChecksTrueOnceItsTimeHasElapsed()
        {
            var timers = new TimerController();
            timers.AddTimer("Refill", TimeSpan.FromSeconds(0.5));
            timers.StartTimer("Refill");

            Run(timers.Update, TimeSpan.FromSeconds(0.4));
            Assert.False(timers.CheckTimer("Refill"));
            Assert.False(timers.CheckTimerState("Refill"));

            // The second Run starts its total time from zero again and stays near 0.2 s, so this
            // passes only if the timer adds up elapsed time rather than reading total time.
            Run(timers.Update, TimeSpan.FromSeconds(0.2));
            Assert.True(timers.CheckTimer("Refill"));
            Assert.True(timers.CheckTimerState("Refill"));
        }

        [Fact]
        public void TimerNeverStartedChecksTrueButHasNotRunOut()
        {
            // WinLines waits on "abort_wait" (only started on abort) and on the state of "winline_finished"
            var timers = new TimerController();
            timers.AddTimer("abort_wait", TimeSpan.FromMilliseconds(400));

            // The timer was added but never started: CheckTimer answers true while CheckTimerState
            // answers false.
            Assert.True(timers.CheckTimer("abort_wait"));
            Assert.False(timers.CheckTimerState("abort_wait"));
        }

        [Fact]
        public void SlideTransitionEndsInThenOut()
        {
            var widget = new MenuLight(null, null);
            widget.Height = 800;
            // Placed one full screen height of 800 above, so the slide travels the whole height;
            // the out transition is expected to end back here.
            widget.TopLeft = new Vector2(0, -800);
            var slide = new Widget2VertSlideTransition();
            slide.Widget = widget;
            slide.TransitionTime = TimeSpan.FromMilliseconds(300);
            bool wasIn = false, wasOut = false;
            widget.AfterInTransition += (s, e) => wasIn = true;
            widget.AfterOutTransition += (s, e) => wasOut = true;

            widget.ExecuteInTransition(slide);
            // InTransition turns true at once, before any update runs.
            Assert.True(widget.InTransition);
            // 400 ms of frames is more than the 300 ms transition, so it has ended by the check.
            Run(widget.Update, TimeSpan.FromMilliseconds(400));
            Assert.True(wasIn);
            Assert.False(widget.InTransition);
            Assert.True(widget.Visible);
            Assert.Equal(Vector2.Zero, widget.TopLeft);

            widget.ExecuteOutTransition(slide);
            Run(widget.Update, TimeSpan.FromMilliseconds(400));
            Assert.True(wasOut);
            Assert.False(widget.Visible);
            Assert.Equal(new Vector2(0, -800), widget.TopLeft);
        }

        [Fact]
        public void ChildButtonIsTappedAtItsPlaceInTheParent()
        {
            var dialog = new MenuLight(null, null);
            dialog.TopLeft = new Vector2(0, 100);
            var button = new RENNONEX.Core.UI2.Button(null, dialog, "", false);
            // TopLeft is relative to the dialog, which sits at (0, 100), so on screen the button
            // covers y from 348 to 412.
            button.TopLeft = new Vector2(1300, 248);
            button.Width = 64;
            button.Height = 64;
            int clicks = 0;
            button.OnClick += (s, e) => clicks++;

            // The virtual size of one window pixel; dividing a virtual point by it gives the
            // window point that gestures carry.
            Vector2 perPixel = SpriteBatchExtension.Transform(Vector2.One);
            Action<Vector2> tap = virtualPoint => dialog.HandleInput(new TouchCollection(new TouchLocation[0]),
                new List<GestureSample> { new GestureSample(GestureType.Tap, TimeSpan.Zero, virtualPoint / perPixel, Vector2.Zero, Vector2.Zero, Vector2.Zero) });

            // At the button's own coordinates, the tap lands 100 above where the button is on
            // screen, so it misses.
            tap(new Vector2(1310, 258));
            Assert.Equal(0, clicks);
            // The same tap moved 100 down, by the dialog's offset, hits the button once.
            tap(new Vector2(1310, 358));
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void BarCountUpBooksTheCredits()
        {
            var bar = new SlotGameBar3(null, null);
            bar.Punktespeicher = 100;

            // The 50 is booked at once, taking the value from 100 to 150; only the count-up shown
            // on the bar runs over the 500 ms.
            bar.AddPunktespeicher(50, TimeSpan.FromMilliseconds(500));
            Assert.Equal(150, bar.Punktespeicher);
            Assert.True(bar.InAnimation);

            Run(bar.Update, TimeSpan.FromMilliseconds(600));
            Assert.False(bar.InAnimation);
            // After the animation the value is still 150, not 200, so the count-up does not book
            // the credits a second time.
            Assert.Equal(150, bar.Punktespeicher);
        }

        [Fact]
        public void ExitWithoutFadeIsHandledOnce()
        {
            var widget = new SpriteText(null, null, "");
            int exits = 0;
            widget.OnExitWidget += (s, e) => exits++;

            // With no fade, the exit event must fire exactly once, not again on each of the
            // following updates.
            widget.ExitWidget(false, false, TimeSpan.Zero);
            Run(widget.Update, TimeSpan.FromMilliseconds(100));
            Assert.Equal(1, exits);
        }
    }

    /// <summary>
    /// Buttons, texts and the manager on loaded placeholder content.
    /// </summary>
    [Collection("GraphicsDevice")]
    public class WidgetContentTests : IClassFixture<ContentFixture>
    {
        Game game;
        ContentManager content;

        public WidgetContentTests(ContentFixture fixture)
        {
            game = fixture.Game;
            // Each test gets its own ContentManager, since xUnit builds a new instance per test.
            content = new ContentManager(game.Services, "Content");
        }

        [Fact]
        public void SheetButtonLetGoWithoutATapIsNormalAgain()
        {
            var button = new SimpleSheetButton(null, null, "Menu/menu_base", 1);
            button.LoadContent(content);
            button.X = 100;
            button.Y = 100;
            // (120, 120) lies inside the button placed at (100, 100); it is turned from virtual
            // units into window pixels.
            Vector2 point = new Vector2(120, 120) / SpriteBatchExtension.Transform(Vector2.One);
            var none = new List<GestureSample>();

            button.HandleInput(new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Pressed, point) }), none);
            Assert.Equal(SimpleButtonState.Pressed, button.ButtonState);
            // Released 500 to the right, off the button, with no tap gesture: the button must not
            // stay pressed.
            button.HandleInput(new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Released, point + new Vector2(500, 0)) }), none);
            Assert.Equal(SimpleButtonState.Normal, button.ButtonState);
        }

        [Fact]
        public void PatternedLabelFadesToAShorterText()
        {
            var label = new SpriteFontText(null, new MenuLight(null, null), "Gamebar/fontScore");
            label.LoadContent(content);
            label.UseFade = true;
            label.TextPattern = "Win {0}";
            label.Text = "1000";
            // The text shrinks from four digits to two while a fade is on; the test passes if the
            // following Draw does not throw.
            label.Text = "20";

            using (var batch = new SpriteBatch(game.GraphicsDevice))
                label.Draw(batch);
        }

        [Fact]
        public void SpacedDigitsAreCentredOnTheirPosition()
        {
            var digits = new SpriteText(null, null, "Menu/tournament_0");   // 400 wide: digits 40 wide
            digits.LoadContent(content);
            digits.Text = "11";
            digits.Spacing = 20;
            digits.Position = new Vector2(200, 0);

            int[] row = PaintedRow(400, batch => digits.Draw(batch));
            // Two 40-wide digits with a spacing of 20 span 100, centred on x = 200: from 150 up to
            // 250, so the last painted pixel is 249.
            Assert.Equal(new[] { 150, 249 }, row);
        }

        [Fact]
        public void ScaledSheetButtonIsDrawnOnItsBounds()
        {
            var button = new SimpleSheetButton(null, null, "Menu/menu_base", 1);   // 300 wide
            button.LoadContent(content);
            // With BatchDraw off, the button draws into the batch that is begun and ended around
            // it here.
            button.BatchDraw = false;
            // Scale 2 makes the 300-wide button 600 wide, hence the 700-wide target; painting must
            // reach exactly the last pixel of Bounds, so Bounds must scale too.
            button.Scale = 2;

            int[] row = PaintedRow(700, batch => { batch.Begin(); button.Draw(batch); batch.End(); });
            Assert.Equal(new[] { 0, button.Bounds.Right - 1 }, row);
        }

        [Fact]
        public void LinesMeasureTheWidestAndAllHeights()
        {
            SpriteFont font = content.Load<SpriteFont>("Gamebar/fontScore");
            Vector2 line = font.MeasureString("WWW");

            Vector2 size = TextHelper.MeasureString(new[] { "W", "WWW" }, 0, font);
            Assert.Equal(line.X, size.X);
            // Two lines, "W" and "WWW": the width is that of the widest line, and the height is
            // both line heights added.
            Assert.Equal(2 * line.Y, size.Y);
        }

        [Fact]
        public void IgnoreLowMemoryHolds()
        {
            var manager = new WidgetManager(game, "Content");
            var loaded = new ManualResetEventSlim();
            manager.OnLoadingComplete += (s, e) => loaded.Set();
            // Set before Initialize so the device is not classed as low on memory; loading ends on
            // another thread, hence the event and the 10-second wait.
            manager.IgnoreLowMemory = true;

            manager.Initialize();
            Assert.True(loaded.Wait(TimeSpan.FromSeconds(10)));
            Assert.False(manager.IsLowMemoryDevice);
        }

        /// <summary>The first and last painted pixel of the top row drawn by draw.</summary>
        int[] PaintedRow(int width, Action<SpriteBatch> draw)
        {
            // The whole target is read back, although only the top row is searched.
            var painted = new Color[width * 300];
            using (var target = new RenderTarget2D(game.GraphicsDevice, width, 300))
            using (var batch = new SpriteBatch(game.GraphicsDevice))
            {
                game.GraphicsDevice.SetRenderTarget(target);
                // Clearing to transparent makes any pixel with alpha above zero count as painted.
                game.GraphicsDevice.Clear(Color.Transparent);
                draw(batch);
                game.GraphicsDevice.SetRenderTarget(null);
                target.GetData(painted);
            }
            // FindIndex scans indices 0 to width - 1 forward; FindLastIndex starts at width - 1
            // and goes back width elements, so both see only the top row. Either value is -1 if
            // nothing was painted there.
            return new[] { Array.FindIndex(painted, 0, width, c => c.A > 0), Array.FindLastIndex(painted, width - 1, width, c => c.A > 0) };
        }
    }

    [Collection("GraphicsDevice")]
    public class VirtualScreenTests : IClassFixture<ContentFixture>
    {
        Game game;

        public VirtualScreenTests(ContentFixture fixture)
        {
            game = fixture.Game;
        }

        [Fact]
        public void TouchPointIsMappedOntoTheVirtualScreen()
        {
            PresentationParameters pp = game.GraphicsDevice.PresentationParameters;
            // The back buffer's width differs from the virtual screen's, so the mapping is a real
            // scale and not the identity.
            Assert.NotEqual(SpriteBatchExtension.ScreenRect.Width, pp.BackBufferWidth);
            using (var batch = new SpriteBatch(game.GraphicsDevice))
            {
                // Drawing once through SpriteBatchExtension.Begin records this device, which
                // Transform then uses.
                SpriteBatchExtension.Begin(batch);
                batch.End();
            }

            // The centre of the back buffer must map to (711, 400) in virtual units, within three
            // decimal places.
            Vector2 center = SpriteBatchExtension.Transform(new Vector2(pp.BackBufferWidth, pp.BackBufferHeight) / 2);

            Assert.Equal(711f, center.X, 3);
            Assert.Equal(400f, center.Y, 3);
        }
    }
}
