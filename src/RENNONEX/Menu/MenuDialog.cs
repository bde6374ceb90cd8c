/*
 * Base for full-width menu dialogs that slide in from below the screen, settle, and slide back
 * out. They load their content on a worker thread beforehand and unload it once hidden.
 * BeginLoading queues ManualLoadContent on the thread pool and clears IsLoading when done; a
 * caller then invokes Show. Show places the dialog off-screen and starts a state machine that
 * DoUpdate steps each frame, using a TimeBasedAnimation for motion and a SimpleTimer for pauses.
 * Hide runs the reverse sequence, ending in UnLoadContent and OnHide. Subclasses add widgets in
 * CreateControls, place them in UpdateControls and react through DoShow, DoHide and DoOnShow.
 */
using System;
using System.Collections.Generic;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Animation;
using System.Threading;
using RENNONEX.Core.SpriteBatchExt;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.UI2;
using RENNONEX.Core.Logic;
using SpriteSheetRuntime;

namespace RENNONEX.Menu
{
    public class MenuDialog : Widget2
    {
        private TimeBasedAnimation animation = new TimeBasedAnimation();

        private SimpleTimer timer = new SimpleTimer();

        /// <summary>
        /// Animation phase: -1 idle, 0 sliding in, 1 pause then settle, 2 lifting before exit, 3
        /// pause then sliding out, 4 finishing the hide.
        /// </summary>
        private int _state = -1;

        internal SpriteSheet sheet;

        /// <summary>
        /// Gates both DoUpdate and DoDraw. Show sets it and nothing in the dialog clears it, so
        /// visibility alone ends drawing after a hide.
        /// </summary>
        internal bool enabled = false;

        /// <summary>
        /// Written by the worker thread in ThreadLoadContent and read from the game loop, hence
        /// volatile.
        /// </summary>
        public volatile bool IsLoading = false;

        private bool canclose = true;

        public MenuCaption Caption = MenuCaption.Settings;

        public bool InAnimation
        {
            get
            {
                return animation.Enabled;
            }
        }

        public bool CanClose
        {
            get { return canclose; }
            set { canclose = value; }
        }

        private SpriteFont font;

        public MenuDialog(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            // Registers a content manager named "menu" rooted at "Content". The dialog loads its
            // assets through it, so UnLoadContent can drop them all at once.
            manager.CreateContent("menu", "Content");

            ManualLoading = true;

            // Called from the base constructor, so in a subclass it runs before the subclass's own
            // constructor body.
            CreateControls();
        }

        protected override void DoLoadContent(ContentManager content)
        {
            if (!CanLoadContent)
                return;

            sheet = content.Load<SpriteSheet>("Menu/menu_base");
            // Sheet region 2 is the dialog background, and its size becomes the dialog size.
            Width = sheet.SourceRectangle(2).Width;
            Height = sheet.SourceRectangle(2).Height;
            font = content.Load<SpriteFont>("Gamebar/fontMessage");
        }

        public override void UnLoadContent()
        {
            base.UnLoadContent();

            sheet = null;
            font = null;
            // Releases everything loaded through the "menu" content manager, including assets that
            // subclasses loaded there.
            manager.ContentByName("menu").Unload();
            GC.Collect();
            GC.WaitForPendingFinalizers();  // wait until all the memory is cleaned up.
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            if (enabled)
            {
                switch (_state)
                {
                    case -1:
                        break;
                    case 0:
                        // Slides from y 620 up to 40 with SmoothStep easing as the 200 ms
                        // animation progresses.
                        if (UpdateAnimation(gameTime))
                        {
                            TopLeft = new Vector2(0, MathHelper.SmoothStep(620, 40, animation.Position));
                        }
                        else
                        {
                            TopLeft = new Vector2(0, 40);
                            // Queues the settle movement behind a 40 ms pause; in state 1 the
                            // animation is only advanced once CheckTimer reports the timer has run
                            // out.
                            animation.Start(TimeSpan.FromMilliseconds(100), 1);
                            _state = 1;
                            timer.Start(TimeSpan.FromMilliseconds(40));
                        }
                        break;
                    case 1:
                        if (CheckTimer(gameTime))
                        {
                            if (UpdateAnimation(gameTime))
                            {
                                // Eases down from 40 to the resting y of 100.
                                TopLeft = new Vector2(0, MathHelper.SmoothStep(40, 100, animation.Position));
                            }
                            else
                            {
                                TopLeft = new Vector2(0, 100);
                                _state = -1;

                                // OnShow and DoOnShow fire only once the dialog is at rest.
                                if (OnShow != null)
                                    OnShow(this, EventArgs.Empty);

                                DoOnShow();
                            }
                        }
                        break;
                    case 2:
                        if (UpdateAnimation(gameTime))
                        {
                            // Hiding first lifts the dialog from 100 back up to 40 before the
                            // drop.
                            TopLeft = new Vector2(0, MathHelper.SmoothStep(100, 40, animation.Position));
                        }
                        else
                        {
                            TopLeft = new Vector2(0, 40);
                            // The 150 ms exit slide waits for a 90 ms pause, as in state 1.
                            animation.Start(TimeSpan.FromMilliseconds(150), 1);
                            timer.Start(TimeSpan.FromMilliseconds(90));
                            _state = 3;
                        }
                        break;
                    case 3:
                        if (CheckTimer(gameTime))
                        {
                            if (UpdateAnimation(gameTime))
                            {
                                // Slides from 40 down to 740.
                                TopLeft = new Vector2(0, MathHelper.SmoothStep(40, 740, animation.Position));
                            }
                            else
                            {
                                _state = 4;
                            }
                        }
                        break;
                    // Runs on the frame after the slide ends. The dialog is made invisible before
                    // its content is unloaded, and OnHide fires last.
                    case 4:
                        _state = -1;
                        Visible = false;
                        UnLoadContent();

                        if (OnHide != null)
                            OnHide(this, EventArgs.Empty);
                        break;
                }
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            if (enabled)
            {
                SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null);
                try
                {
                    // Background region 2 is stretched to the full screen width at its own height.
                    spriteBatch.Draw(sheet.Texture, new Rectangle((int)Position.X, (int)Position.Y, manager.ScreenRect.Width, sheet.SourceRectangle(2).Height), sheet.SourceRectangle(2), color);
                }
                finally
                {
                    spriteBatch.End();
                }

                SpriteBatchExtension.Begin(spriteBatch);
                try
                {
                    var rect = sheet.SourceRectangle(3);
                    // Region 3 holds six caption images stacked vertically, and the caption's
                    // integer value picks the row. Example: a 600-pixel region gives rows of 100,
                    // and caption value 2 offsets the source down by 200.
                    rect.Height = rect.Height / 6;
                    rect.Offset(0, (int)Caption * rect.Height);

                    // The caption image is centred horizontally, 85 units below the dialog top.
                    spriteBatch.Draw(sheet.Texture, Position + new Vector2(manager.ScreenRect.Width / 2 - rect.Width / 2, 85), rect, color);

                    TextHelper.DrawText(spriteBatch, font, "Player-No: " + PlayerAccount.Instance.PlayerNo.ToString(),
                            Position + new Vector2(30f, 430f), TextAlignment.taLeft, 0.5f, color);
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }

        public void BeginLoading()
        {
            IsLoading = true;
            // Returns at once; callers poll IsLoading before calling Show, as MenuManager does in
            // DoUpdate.
            ThreadPool.QueueUserWorkItem(ThreadLoadContent);
        }

        protected void ThreadLoadContent(object state)
        {
            ManualLoadContent(manager.ContentByName("menu"));
            IsLoading = false;
        }

        public event EventHandler OnShow;
        public event EventHandler OnHide;
        public event EventHandler BeforeShow;
        public event EventHandler BeforeHide;

        public void Show()
        {
            // Visible stays cleared while UpdateControls places the child widgets and the dialog
            // moves off-screen, and is set again once the slide-in state is ready.
            Visible = false;
            UpdateControls();

            // Starts below the screen at y 620, matching the start of the state 0 slide.
            TopLeft = new Vector2(0, 620);
            animation.Start(TimeSpan.FromMilliseconds(200), 1);
            _state = 0;
            enabled = true;
            Visible = true;

            if (BeforeShow != null)
                BeforeShow(this, EventArgs.Empty);

            manager.SoundManager.PlayMusic("menu_forward", false);
            
            DoShow();
        }

        public void Hide()
        {
            // State 2 starts its lift from the resting y of 100, so Hide expects the dialog to be
            // at rest.
            Visible = true;
            animation.Start(TimeSpan.FromMilliseconds(100), 1);
            _state = 2;

            if (BeforeHide != null)
                BeforeHide(this, EventArgs.Empty);

            manager.SoundManager.PlayMusic("menu_backward", false);

            DoHide();
        }

        protected virtual void DoShow() { }

        protected virtual void DoHide() { }

        protected virtual void DoOnShow() { }

        /// <summary>
        /// True while the animation is still running after this frame's step.
        /// </summary>
        protected bool UpdateAnimation(GameTime gameTime)
        {
            animation.Update(gameTime);

            return animation.Enabled;
        }

        /// <summary>
        /// True once the timer is no longer running, meaning the pause is over.
        /// </summary>
        protected bool CheckTimer(GameTime gameTime)
        {
            timer.Update(gameTime);
        
            return !timer.Enabled;        
        }
        
        protected virtual void CreateControls()
        {

        }

        protected virtual void UpdateControls() 
        { 
        
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // Touches are ignored for the dialog and its children while it moves.
            if (InAnimation)
                return;

            base.HandleInput(touchState, gestures);
        }

        public override Vector2 Resolution
        {
            get
            {
                // Fixed layout resolution; subclasses position their content against these 1280 by
                // 768 units.
                return new Vector2(1280, 768);
            }
        }
    }
}
