/*
 * Runs the widget set as a game component: it owns the widget list, named content managers, a
 * timer controller, a sound manager and a shared blink state. LoadContent loads sounds and widgets
 * that don't ask for threaded loading at once, then queues the rest on the thread pool while
 * InGameLoading blocks input. Each Update advances timers, sounds and blinking, hands touch input
 * to focused widgets, updates widgets that need it and raises AfterUpdate. Draw makes two passes
 * over visible widgets, PostRender first and Draw second.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Interfaces;
using System.Threading;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Info;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI;
using RENNONEX.Core.Sound;
using RENNONEX.Core.Logic;
using SpriteSheetRuntime;
#endregion

namespace RENNONEX.Core.Widgets
{
    /// <summary>
    /// The WidgetManager manages widgets by updating and drawing them.
    /// It also provides helper methods to navigate through the widget tree
    /// and offers basic input handling.
    /// </summary>
    public class WidgetManager : DrawableGameComponent, IWidgetManager
    {
        /// <summary>
        /// The focused widget
        /// </summary>
        IWidget focusedWidget = null;
        /// <summary>
        /// Filled by HandleInput once per frame and handed to every widget that takes input, so all
        /// of them see the same touches and gestures.
        /// </summary>
        TouchCollection touchState;
        List<GestureSample> gestures = new List<GestureSample>();
        TimerController timerController = new TimerController();
        SoundManager soundManager = new SoundManager();
        BlinkState blinkState;

        SpriteBatch spriteBatch;

        int loadingProgress;

        bool isLowMemoryDevice = false;
        bool isTrial = true;

        public bool IsTrial
        {
            get { return isTrial; }
        }

        /// <summary>
        /// Maps a content name to its ContentManager; widgets pick theirs through ContentName, and
        /// the "default" entry is made in the constructor.
        /// </summary>
        volatile Dictionary<string, ContentManager> contentList;

        bool trailLimitFlag = false;
        public bool TrailLimitFlag
        {
            get { return trailLimitFlag; }
            set { trailLimitFlag = value; }
        }

        // OnLoadingThread is invoked before the loading thread process the widgets contents
        public event EventHandler OnLoadingThread;
        // OnLoadingComplete is invoked when the loading thread complete the widgets contents
        public event EventHandler OnLoadingComplete;
        public event EventHandler OnExitGame;

        /// <summary>
        /// Invoked after gamestate updated
        /// </summary>
        public event EventHandler AfterUpdate;

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public Rectangle ScreenRect
        {
            get { return SpriteBatchExtension.ScreenRect; }
        }


        /// <summary>
        /// Static, so every manager shares one count of loads in progress; a single ThreadLoading
        /// raises it from 0 to 1 and the loading thread lowers it back to 0, and input is ignored
        /// while it is above zero.
        /// </summary>
        static volatile int loadingcounter = 0;
        public bool InGameLoading
        {
            get { return loadingcounter > 0; }
            set
            {
                if (value)
                    loadingcounter++;
                else
                    loadingcounter--;
            }
        }

        public bool IsLowMemoryDevice
        {
            get { return isLowMemoryDevice; }
        }

        /// <summary>
        /// use this flag to ignore the low memory flag on the device
        /// </summary>
        public bool IgnoreLowMemory
        {
            get;
            set;
        }

        public static IWidgetManager CreateInstance(Game game, string defaultContentRoot)
        {
            return new WidgetManager(game, defaultContentRoot);
        }

        List<IWidget> widgets = new List<IWidget>();
        /// <summary>
        /// Scratch list reused by HandleInput and Update to hold a snapshot of widgets, so calls on
        /// them can add or remove widgets without disturbing the loop.
        /// </summary>
        List<IWidget> widgetsToUpdate = new List<IWidget>();

        public WidgetManager(Game game, string defaultContentRoot)
            : base(game)
        {
            widgets = new List<IWidget>();
            widgetsToUpdate = new List<IWidget>();

            contentList = new Dictionary<string, ContentManager>();

            // The default content manager must exist before LoadContent, which loads sounds
            // through it.
            CreateContent("default", defaultContentRoot);

            blinkState = new BlinkState(this);
           
        }

        ~WidgetManager()
        {
            // Dispose(false) skips UnloadContent, so finalization runs only the base cleanup.
            Dispose(false);
           
            widgetsToUpdate.Clear();
        }

        /// <summary>
        /// Shut down the Widget manager.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            { 
                UnloadContent();
            }
            base.Dispose(disposing);
        }

        public void ExitGame()
        {
            // Process the external exit game request
            if (OnExitGame != null)
                OnExitGame(this, EventArgs.Empty);
        }

        /// <summary>
        /// Add a widget to the widget manager.  After a widget is added
        /// the widget manager is responsible for updating and drawing
        /// the widget.
        /// </summary>
        /// <param name="widget"></param>
        public void AddWidget(IWidget widget)
        {
            // Null is ignored. Adding does not load content; the widgets already in the list when
            // LoadContent runs are the ones loaded there.
            if (widget != null)
            {
                widgets.Add(widget);
                widget.AddedToManager();
            }
        }

        /// <summary>
        /// Remove a widget from the current list
        /// </summary>
        /// <param name="widget"></param>
        public void RemoveWidget(IWidget widget)
        {
            if (widget != null)
            {
                // Null is ignored; a widget not in the list still gets RemovedFromManager and
                // UnLoadContent called.
                widgets.Remove(widget);
                widget.RemovedFromManager();
                widget.UnLoadContent();
            }
        }

        /// <summary>
        /// Create a content manager object for widget content manipulation during load
        /// </summary>
        /// <param name="name"></param>
        public void CreateContent(string name, string root)
        {
            // A new name gets a fresh ContentManager on the game's services; an existing name
            // keeps its manager and only has its root directory changed.
            if (!contentList.ContainsKey(name))
            {
                ContentManager content = new ContentManager(Game.Services);
                content.RootDirectory = root;
                contentList.Add(name, content);
            }
            else
            {
                ContentManager content = null;
                if (contentList.TryGetValue(name, out content))
                {
                    content.RootDirectory = root;
                    contentList[name] = content;
                }
            }
        }

        public void CreateZipContent(string name, string zipFile, string root)
        {

        }
		
		/// <summary>
		/// Unknown names give null, which LoadContent and the loading thread pass straight to the
		/// widget.
		/// </summary>
		public ContentManager ContentByName(string name)
		{
			ContentManager man;
			if(!contentList.TryGetValue(name, out man))
				return null;
			return man;
		}

        /// <summary>
        /// Load the widget manager contents and all exist widgets contents
        /// </summary>
        protected override void LoadContent()
        {
            // default sprite Batch, can be disabled if custom provided in the widget draw methods.
            loadingProgress = 0;
            // The shared sprite batch is created here, so SpriteBatch is null until content has
            // been loaded and again after UnloadContent.
            spriteBatch = new SpriteBatch(GraphicsDevice);

          
            ContentManager man = ContentByName("default");
            soundManager.LoadContent(man, true);
            soundManager.LoadCoreContent(man, true);

            SoundManager.MusicOn = GameSettings.MusicOn;
            SoundManager.SoundOn = GameSettings.SoundOn;
            
            foreach (IWidget widget in widgets)
            {
                // Widgets with ThreadedLoading false load on the calling thread; the rest wait for
                // the thread-pool pass.
                if (!widget.ThreadedLoading)
                {
                    man = ContentByName(widget.ContentName);
                    widget.LoadContent(man);
                }

            }

            // Loading starts in the background before base.LoadContent, and LoadContent returns
            // without waiting for it.
            ThreadLoading();

            base.LoadContent();
        }

        internal void ThreadLoading()
        {
            // start thread loading
            InGameLoading = true;
            // The counter is raised before the work is queued, so input is blocked from this
            // point, not from when the thread starts.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadLoadingMethod));
		
        }

        internal void StepLoadProgress(int value)
        {
            loadingProgress = loadingProgress+value;
        }

        /// <summary>
        /// Runs on a thread-pool thread, so OnLoadingThread, OnLoadingComplete and the threaded
        /// widgets' LoadContent are all called off the game thread.
        /// </summary>
        protected void ThreadLoadingMethod(object stateInfo)
        {
            if (OnLoadingThread != null)
                OnLoadingThread(this, EventArgs.Empty);
            ContentManager man = ContentByName("default");
            soundManager.LoadContent(man, false);
            soundManager.LoadCoreContent(man, false);

            foreach (IWidget widget in widgets)
                if (widget.ThreadedLoading)
                {
                    man = ContentByName(widget.ContentName);
                    widget.LoadContent(man);
                }

            // The counter drops before OnLoadingComplete fires, so input is already allowed when
            // its handlers run.
            InGameLoading = false;
            DoLoadingComplete();

          

        }

        protected void DoLoadingComplete()
        {
            if (OnLoadingComplete != null)
                OnLoadingComplete(this, EventArgs.Empty);
        }

        protected override void UnloadContent()
        {
            // Widgets and sounds are unloaded before the content managers are unloaded and
            // disposed; afterwards the widget list and every content manager are gone, so
            // ContentByName returns null.
            foreach (IWidget widget in widgets)
                widget.UnLoadContent();

            soundManager.UnloadContent();

            ReleaseContentList();
            
            widgets.Clear();

            spriteBatch?.Dispose();
            spriteBatch = null;

            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            timerController.Update(gameTime);
            SoundManager.UpdateSoundObjects(gameTime);
            blinkState.Update(gameTime);
     
            // Input is handled before the widget update loop, and both fill widgetsToUpdate, so
            // HandleInput must finish before the list is refilled below.
            HandleInput();

            widgetsToUpdate.Clear();

            foreach (IWidget widget in widgets)
                if (widget.NeedUpdate)
                    widgetsToUpdate.Add(widget);

            foreach (IWidget widget in widgetsToUpdate)
            {

                widget.Update(gameTime);

            }

            widgetsToUpdate.Clear();
            base.Update(gameTime);

            // AfterUpdate fires after every widget and the base components have updated.
            if (AfterUpdate != null)
                AfterUpdate(this, EventArgs.Empty);
        }

        public override void Draw(GameTime gameTime)
        {
            // PostRender runs for each visible widget while SpriteBatchExtension is switched off,
            // then it is switched back on and the viewport reset before the normal Draw pass.
            SpriteBatchExtension.Enabled = false;

            foreach (IWidget widget in widgets)
                if (widget.Visible)
                    widget.PostRender(spriteBatch);

            SpriteBatchExtension.Enabled = true;

            SpriteBatchExtension.ResetViewPort();
            foreach (IWidget widget in widgets)
                if (widget.Visible)
                    widget.Draw(spriteBatch);

            base.Draw(gameTime);
        }

        public override void Initialize()
        {
            // IgnoreLowMemory must be set before Initialize runs, since the flag is read only
            // here.
            isLowMemoryDevice = DeviceInfo.IsLowMemoryDevice && !IgnoreLowMemory;

            // Trial mode is read once here; IsTrial keeps this value, and is true until Initialize
            // runs.
            isTrial = Guide.IsTrialMode;

            foreach (IWidget widget in widgets)
                widget.Initialize();

            base.Initialize();
        }


        // Input handling public method
        public void HandleInput()
        {
            // While any load is counted, touches and gestures are left unread in the touch panel
            // for a later frame.
            if (InGameLoading)
                return; // don't handle input during loading

            touchState = TouchPanel.GetState();

            try
            {
                gestures.Clear();
                // All queued gestures are drained each frame, so each gesture reaches widgets in
                // one frame only; any exception while reading leaves the list empty for this
                // frame.
                while (TouchPanel.IsGestureAvailable)
                    gestures.Add(TouchPanel.ReadGesture());
            }
            catch { gestures.Clear(); }

            widgetsToUpdate.Clear();
            foreach (IWidget widget in widgets)
            {
                // Input reaches only focused widgets that are active and not mid-transition,
                // called in list order.
                if (widget.IsActive == true &&
                    widget.InTransition == false &&
                    widget.HasFocus == true)
                    widgetsToUpdate.Add(widget);
            }
            foreach (IWidget widget in widgetsToUpdate)
            {
                widget.HandleInput(touchState, gestures);
            }
        }

        /// <summary>
        /// Passing null clears focus; the old widget loses focus before the new one gains it, and
        /// passing the current widget does nothing.
        /// </summary>
        public void FocusWidget(IWidget widget)
        {
            // don't do anything if they're already the focused widget
            if (focusedWidget != widget)
            {
                // kill focus on the currently focused widget
                if (focusedWidget != null)
                    focusedWidget.KillFocus();

                // set the new focused widget and give it focus
                focusedWidget = widget;

                if (focusedWidget != null)
                    focusedWidget.SetFocus();
            }
        }
       

        /// <summary>
        /// Release the content manager list
        /// </summary>
        protected void ReleaseContentList()
        {
            foreach (KeyValuePair<string, ContentManager> pair in contentList)
            {
                pair.Value.Unload();
                pair.Value.Dispose();
            }
            contentList.Clear();
            System.GC.Collect();
        }

        protected virtual void Game_Exiting(object sender, EventArgs e)
        {
            // Process the internal exit game request

            if (OnExitGame != null)
                OnExitGame(this, e);
        }

        Game IWidgetManager.Game
        {
            get { return base.Game; }
        }

        GraphicsDevice IWidgetManager.GraphicsDevice
        {
            get { return base.GraphicsDevice; }
        }

		#region Timer Control

		public ITimerController Timer
        {
            get { return timerController; }
        }

        #endregion

		#region Sound Control

		public Interfaces.ISoundManager SoundManager
        {
            get { return soundManager; }
        }

        #endregion

		#region blink state

        /// <summary>
        /// Every widget reading this sees the one blink state the manager advances in Update.
        /// </summary>
        public IBlinkState BlinkState
        {
            get
            {
                return blinkState; 
            }
        }

        #endregion

		public IWidget FocusedWidget
        {
            get { return focusedWidget; }
        }
     
    }
}
