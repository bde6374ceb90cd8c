/*
 * Coordinates the menu dialogs. ShowDialog starts background loading, takes input focus and marks
 * a pending show, and DoUpdate calls Show once loading and any running animation have finished.
 * The overlay fades in and out with the dialog, and the gamepad Back button can hide it. After a
 * hide, focus returns to the widget that held it and, for the tournament dialog, OnTournamentClose
 * is raised. Also loads the shared menu sounds into the default content.
 */
using System;
using System.Collections.Generic;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;

namespace RENNONEX.Menu
{
    public class MenuManager : Widget2
    {
        private MenuDialog activeDialog;

        private bool _showdialog = false;

        /// <summary>
        /// Widget that had focus before a dialog opened; dialog_OnHide restores it.
        /// </summary>
        private IWidget saveFocus;

        private MenuDialogTournament dlgTournament;

        private MenuLight menuLight;

        public MenuManager(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            menuLight = new MenuLight(manager, this);
            menuLight.Visible = false;

            this.dlgTournament = new MenuDialogTournament(manager, this);
            this.dlgTournament.OnHide += new EventHandler(dialog_OnHide);
            this.dlgTournament.BeforeShow += new EventHandler(dialog_BeforeShow);
            this.dlgTournament.BeforeHide += new EventHandler(dialog_BeforeHide);
        }

        void dialog_OnHide(object sender, EventArgs e)
        {
            if (saveFocus != null)
            {
                manager.FocusWidget(saveFocus);
            }

            if (sender == dlgTournament)
            {
                if (OnTournamentClose != null)
                    OnTournamentClose(this, EventArgs.Empty);
            }
        }

        void dialog_BeforeShow(object sender, EventArgs e)
        {
            menuLight.FadeInTransition(TimeSpan.FromMilliseconds(200));
        }

        void dialog_BeforeHide(object sender, EventArgs e)
        {
            menuLight.FadeOutTransition(TimeSpan.FromMilliseconds(200));
        }
        
        protected override void DoLoadContent(ContentManager defaultContent)
        {
            manager.SoundManager.LoadMusic(defaultContent, "Menu/Sounds/menu_forward");

            manager.SoundManager.LoadMusic(defaultContent, "Menu/Sounds/menu_backward");

            manager.SoundManager.LoadSound(defaultContent, "Menu/Sounds/menu_button");
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            // Show waits for the worker thread because the dialog draws and lays out from the
            // content it loads.
            if (_showdialog && activeDialog != null && !activeDialog.IsLoading && !activeDialog.InAnimation)
            {
                _showdialog = false;
                activeDialog.Show();
            }
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            if (Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.One).Buttons.Back == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
            {
                // Back is ignored while the dialog moves or when CanClose is false. Clearing
                // activeDialog makes later Back presses do nothing until another dialog opens.
                if (activeDialog != null && !activeDialog.InAnimation && activeDialog.Visible && activeDialog.CanClose)
                {
                    activeDialog.Hide();
                    activeDialog = null;
                }
            }

            base.DoHandleInput(touchState, gestures);
        }

        protected void ShowDialog(MenuDialog dlg)
        {
            // A second request is ignored while a show is pending or while the dialog is still
            // loading or animating.
            if (!_showdialog && !dlg.IsLoading && !dlg.InAnimation)
            {
                dlg.BeginLoading();
                activeDialog = dlg;

                _showdialog = true;
                // Focus moves to the manager during loading, and the dialog's OnHide handler gives
                // it back.
                saveFocus = manager.FocusedWidget;
                manager.FocusWidget(this);
            }
        }
        
        public void ShowTournament()
        {
            ShowDialog(dlgTournament);
        }

        public event EventHandler OnTournamentClose;
    }
}
