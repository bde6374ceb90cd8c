/*
 * Shows a splash screen with a centred logo and a timed progress bar, plays an intro song, and for
 * trial accounts keeps the player here until the device reports a connection. The constructor
 * registers a five-second timer, a one-second timer and a hidden connection dialog.
 * DoAfterInTransition starts both timers, and Update plays the song and starts the three-second
 * bar once the one-second timer fires. A small state machine in Update then decides whether the
 * dialog must appear, and CanClose reports when the owner may leave the screen.
 */
using System;
using System.Timers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Backend.Intf;
using RENNONEX.Core.Info;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Logic;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI2;
using RENNONEX.Core.Widgets;

namespace RENNONEX.Menu
{
    class LoadingScreen : Widget
    {
        private Texture2D texture;
        private Texture2D blank;

        /// <summary>
        /// Step of the connectivity check run by Update: -1 before the intro starts, 0 while
        /// checking, 1 to show the dialog, 2 while waiting for it to close with a connection, and 3
        /// once connected after the dialog.
        /// </summary>
        private int _state = -1;
        /// <summary>
        /// Set when the fade-in finishes and cleared by Update, so the song and the bar start only
        /// once.
        /// </summary>
        private bool started;
        /// <summary>
        /// Becomes true once the connection requirement is met; non-trial accounts set it in state
        /// 0 without checking the device.
        /// </summary>
        private bool _online;

        private TimeBasedAnimation aniProgress = new TimeBasedAnimation();

        private ConnectionDialog dialog;

        public bool CanClose
        {
            get 
            {
                // Passes when the start-screen timer's state check succeeds or the dialog path has
                // reached state 3; trial accounts also need _online, so an offline trial stays on
                // this screen.
                bool result = manager.Timer.CheckTimerState("timer_startscreen") || (_state == 3);
                if (PlayerAccount.Instance.Trial)
                {
                    result = result && _online;
                }
                return result;
            }
        }

        public LoadingScreen(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            ThreadedLoading = false;
            manager.Timer.AddTimer("timer_startscreen", TimeSpan.FromSeconds(5));
            manager.Timer.AddTimer("timer_startscreen_sound", TimeSpan.FromMilliseconds(1000));

            // The dialog is created here but registered with the manager only in AddedToManager,
            // and it stays hidden until state 1 fades it in.
            dialog = new ConnectionDialog(manager, this);
            dialog.Visible = false;
        }

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("Core/Textures/splash_logo");
            blank = content.Load<Texture2D>("Core/Textures/blank");
            manager.SoundManager.LoadSong(content, @"Games/Fruits/Sounds/intro");
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            texture = null;
            blank = null;
            manager.SoundManager.RemoveSong("intro");
            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            aniProgress.Update(gameTime);
            // Runs once, because started is cleared at once and later firings of the sound timer
            // find it false.
            if (started && (manager.Timer.CheckTimer("timer_startscreen_sound")))
            {
                started = false;
                manager.SoundManager.PlaySong("intro", false, 1f);
                _state = 0;
                // The bar fills over three seconds; Draw scales its width by aniProgress.Position.
                aniProgress.Start(TimeSpan.FromSeconds(3), 1);
            }

            switch (_state)
            {
                case 0:
                    // Trial accounts recheck the device every frame while in state 0; if it is
                    // online, the state stays 0 and the check repeats.
                    if (PlayerAccount.Instance.Trial)
                    {
                        _online = DeviceInfo.IsOnline;
                        if (!_online)
                        {
                            _state = 1;
                        } 
                    }
                    else
                    {
                        _online = true;
                    }
                    break;
                case 1:
                    // State 1 lasts one frame: it fades the dialog in, gives it focus and moves on
                    // to wait in state 2.
                    dialog.FadeInTransition(TimeSpan.FromMilliseconds(100));
                    manager.FocusWidget(dialog);
                    _state = 2;
                    break;
                case 2:
                    // Leaving state 2 needs both a closed dialog and an online device, so closing
                    // the dialog while offline keeps the screen waiting.
                    if ((!dialog.Visible)&&(DeviceInfo.IsOnline))
                    {
                        _online = true;
                        _state = 3;
                    }
                    break;
            }
            
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Switches drawing to a 1280x720 layout. The outer finally restores it even if drawing
            // throws, and the inner finally always ends the batch.
            SpriteBatchExtension.Change(1280, 720, false, false);
            try 
            {
                SpriteBatchExtension.Begin(spriteBatch);
                try
                {
                    // A full-screen black backdrop whose strength follows the widget's transition
                    // progress.
                    spriteBatch.Draw(blank, SpriteBatchExtension.ScreenRect, Color.Black * transitionPosition);
    
                    // Integer halving centres the logo: a 400x200 logo on a 1280x720 rect lands at
                    // (440, 260) and is then drawn 15 pixels higher.
                    Vector2 pos = new Vector2(SpriteBatchExtension.ScreenRect.Width / 2 - texture.Width / 2, SpriteBatchExtension.ScreenRect.Height / 2 - texture.Height / 2);
                    spriteBatch.Draw(texture, pos - new Vector2(0, 15), FadeColor);

                    spriteBatch.Draw(blank, ProgressBarRect, new Color(58, 58, 58));
                    Rectangle r = ProgressBarRect;
                    // The green fill is the grey track's width scaled by the animation progress,
                    // so 0.5 gives 200 of the 400 pixels.
                    r.Width = ((int)(r.Width * aniProgress.Position));
                    spriteBatch.Draw(blank, r, new Color(0, 166, 4));
                }
                finally
                {
                    spriteBatch.End();
                }
            }
            finally
            {
                SpriteBatchExtension.Restore();
            }
        }

        protected Rectangle ProgressBarRect
        {
            // A 400x12 bar centred horizontally at a fixed Y of 538; a 1280-wide screen rect gives
            // X = 440.
            get { return new Rectangle(SpriteBatchExtension.ScreenRect.Width / 2 - 200, 538, 400, 12); }
        }

        protected override void DoAfterInTransition()
        {
            // Both timers start only after the fade-in, so the five-second wait and the one-second
            // song delay count from a fully shown screen.
            manager.Timer.StartTimer("timer_startscreen");
            manager.Timer.StartTimer("timer_startscreen_sound");
            started = true;
            base.DoAfterInTransition();
        }

        public override void AddedToManager()
        {
            // The dialog's life in the manager is tied to this screen, because it is added and
            // removed together with it.
            manager.AddWidget(dialog);
            base.AddedToManager();
        }

        public override void RemovedFromManager()
        {
            manager.RemoveWidget(dialog);
            base.RemovedFromManager();
        }
    }
}
