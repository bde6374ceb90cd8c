/*
 * Base class for a game that runs inside an XNA Game. StartGame builds a widget manager from the
 * subclass's ContentName, lets the subclass set up languages, its initial state and a hidden game
 * screen, and then registers the manager as a game component. When loading completes, the screen
 * fades in and OnStartGame is raised. When the screen exits, the game is marked as needing release
 * and OnExitGame is raised. Release undoes the subscriptions and registrations made in StartGame,
 * so it must come after StartGame and runs only once, because it dereferences and then nulls
 * widgetManager and gameScreen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Localization;
using RENNONEX.Core.Logic;

namespace RENNONEX.Games
{
    /// <summary>
    /// GameBase pseudo-Monogame "Spel".
    /// Innehåller widgetmanager för att kunna ta emot och skicka input samt rita ut det som 
    /// ska ritas ut indirekt till spelet och dess widgets.
    /// </summary>
    abstract class MultiGame
    {
        // Game1 referens
        Game game;
        // Game Widget
        internal Widget gameScreen;
        // WidgetManager
        internal IWidgetManager widgetManager;
        // Release
        bool _release = false;

        // Contentname abstract
        protected abstract string ContentName { get; }
        public virtual string GameID() { return ""; }

        // WidgetManager för att lägga till gamewidget temporärt
        public IWidgetManager Manager { get { return widgetManager; } }

        // Bool för att se om spelet ska releaseas
        public bool NeedRelease { get { return _release; } }

        // Startar spelet.
        // Ska skapa en widgetmanger med contentname och gamescreen
        public void StartGame(Game game)
        {
            this.game = game;
            // Languages are set up before the widget manager is created, and Release undoes this
            // with UnInitialize.
            RENNONEX.Core.Localization.MultiLanguageSupport.Initialize();
            DoInitializeMultiLanguageSupport();

            // The manager is created from the subclass's ContentName, so ContentName must already
            // be valid at this point.
            widgetManager = WidgetManager.CreateInstance(game, ContentName);

            // onfinish load.
            widgetManager.OnLoadingComplete += DoWidgetManagerLoadingComplete;
            
            widgetManager.SoundManager.OnLoading += SoundManagerLoading;

            // DoInit runs before CreateGameScreen, so the screen can use anything the subclass
            // sets up here.
            DoInit();

            gameScreen = CreateGameScreen();
            // The screen stays hidden until loading completes, when DoWidgetManagerLoadingComplete
            // fades it in.
            gameScreen.Visible = false;
            gameScreen.OnExitWidget += DoExitGameScreen;

            widgetManager.AddWidget(gameScreen);
            widgetManager.FocusWidget(gameScreen);

            // As a game component, the manager is updated and drawn by the Game loop. It is
            // removed from the component list again in Release.
            game.Components.Add(widgetManager);

            // This is a static event, so the subscription must be removed in Release or this
            // instance would keep receiving state updates.
            PlayerAccount.OnUpdateState += PlayerAccount_OnUpdateState;
        }

        void SoundManagerLoading(object sender, Core.Interfaces.SoundManagerLoadingArgs e)
        {
            // The intro music always comes from the "default" content, whatever ContentName the
            // subclass gives; subclasses can add more sounds in DoSoundManagerLoading.
            var content = widgetManager.ContentByName("default");

            e.SoundManager.LoadMusic(content, "Menu/Sounds/intro");
            DoSoundManagerLoading(sender, e);
        }

        protected virtual void DoSoundManagerLoading(object sender, Core.Interfaces.SoundManagerLoadingArgs e)
        {
            
        }
        protected virtual void DoInitializeMultiLanguageSupport()
        {

        }

        protected virtual Widget CreateGameScreen()
        {
            // StartGame sets Visible on the returned widget, so a subclass must override this and
            // return a widget.
            return null;
        }

        protected virtual void DoInit()
        {
        }

        protected virtual void DoSaveState()
        {
        }
        // Startmetod
        public event EventHandler OnStartGame;
        protected void DoOnStartGame()
        {
            // The null check covers the case where nobody has subscribed.
            if (OnStartGame != null)
                OnStartGame(this, EventArgs.Empty);
        }

        // avslutametod
        public event EventHandler OnExitGame;
        protected void DoOnExitGame()
        {
            if (OnExitGame != null)
                OnExitGame(this, EventArgs.Empty);

        }

        // widget manager klar
        protected void DoWidgetManagerLoadingComplete(object sender, EventArgs e)
        {
            // A 10 ms fade makes the screen appear almost at once after loading.
            gameScreen.FadeInTransition(TimeSpan.FromMilliseconds(10));
            DoOnStartGame();
        }

        // Release game
        public void Release()
        {
            // NeedRelease goes back to false so the owner does not call Release again.
            _release = false;
            widgetManager.OnLoadingComplete -= DoWidgetManagerLoadingComplete;
            widgetManager.SoundManager.OnLoading -= SoundManagerLoading;
            // The component is removed before Dispose so the Game no longer updates or draws the
            // disposed manager.
            game.Components.Remove(widgetManager);

            gameScreen.OnExitWidget -= DoExitGameScreen;
            gameScreen = null;

            widgetManager.Dispose();
            widgetManager = null;
            RENNONEX.Core.Localization.MultiLanguageSupport.UnInitialize();
            game = null;

            PlayerAccount.OnUpdateState -= PlayerAccount_OnUpdateState;

            // A full collection is forced here so the content dropped by the released manager is
            // reclaimed right away.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }

        // gamescreen exitevent
        protected void DoExitGameScreen(object sender, EventArgs e)
        {
            // The game is only flagged here; the owner that polls NeedRelease is expected to call
            // Release.
            _release = true;
            DoOnExitGame();
        }

        private void PlayerAccount_OnUpdateState(object sender, EventArgs e)
        {
            // State is saved each time PlayerAccount reports an update.
            DoSaveState();
        }
    }
}
