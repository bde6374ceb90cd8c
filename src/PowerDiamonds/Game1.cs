/*
 * Runs the game in a 1422x800 window and turns the left mouse button into touch point 1.
 * Initialize loads the player's account, builds and starts PowerDiamondsGame, forwards window
 * activation and deactivation to the current screen, and then logs in. Update ends the program
 * once the game asks to be released, and otherwise feeds the mouse in before the game's own
 * update.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Logic;
using RENNONEX.Core.AdNetworks.AdMob;
using RENNONEX.Games;
using PowerDiamonds.GameScreens;

namespace PowerDiamonds
{
    /// <summary>
    /// The desktop host of the game: the window, the mouse as touch input and the game's life cycle.
    /// </summary>
    public class Game1 : Game
    {
        // DesktopGL does not feed the mouse into the TouchPanel: the host hands it on (TouchPanel.AddEvent is internal)
        static MethodInfo addTouchEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic, null,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) }, null);

        GraphicsDeviceManager graphics;
        PowerDiamondsGame game;
        /// <summary>
        /// Whether the left button counted as down in the previous Update. Together with the
        /// current state it picks Pressed, Moved or Released.
        /// </summary>
        bool mouseDown;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            // This size equals SpriteBatchExtension's virtual screen, so its scale is 1 on both
            // axes here.
            graphics.PreferredBackBufferWidth = 1422;
            graphics.PreferredBackBufferHeight = 800;
            IsMouseVisible = true;
            TouchPanel.EnableMouseTouchPoint = true;
            TouchPanel.EnableMouseGestures = true;
        }

        protected override void Initialize()
        {
            TouchPanel.EnabledGestures = GestureType.Tap;
            PlayerAccount.Instance.LoadFromIsolatedStorage();
            AdMobInterstitial.Initialize(new Android.Content.Context(), "");

            game = new PowerDiamondsGame();
            game.StartGame(this);

            Activated += (s, e) => Screen?.DoActivated();
            Deactivated += (s, e) => Screen?.DoDeactivated();

            PlayerAccount.Instance.Net_Login();
            base.Initialize();
        }

        /// <summary>
        /// Null when the game's current screen is not a GameScreen, which is why the handlers use
        /// null checks.
        /// </summary>
        GameScreen Screen { get { return game.gameScreen as GameScreen; } }

        protected override void Update(GameTime gameTime)
        {
            // The return skips input and base.Update for this last frame.
            if (game.NeedRelease)
            {
                game.Release();
                Exit();
                return;
            }
            MouseState mouse = Mouse.GetState();
            // A button held while the window is inactive counts as up, so losing focus ends the
            // touch with Released.
            bool down = mouse.LeftButton == ButtonState.Pressed && IsActive;
            // A press gives Pressed, a second held frame gives Moved, the first frame up gives
            // Released, and a second frame up sends nothing.
            if (down || mouseDown)
                addTouchEvent.Invoke(null, new object[] { 1, down ? (mouseDown ? TouchLocationState.Moved : TouchLocationState.Pressed) : TouchLocationState.Released, mouse.Position.ToVector2(), true });
            mouseDown = down;
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            // The screen gets the same call as when the window loses focus.
            Screen?.DoDeactivated();
            base.OnExiting(sender, args);
        }
    }
}
