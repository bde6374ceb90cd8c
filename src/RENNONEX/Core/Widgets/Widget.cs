using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Interfaces;

namespace RENNONEX.Core.Widgets
{
    /// <summary>
    /// With this IWidget interface all games will be controlled.
    /// </summary>
    public abstract class Widget : IWidget
    {
        /// <summary>
        /// An reference to the responsible WidgetManager
        /// </summary>
        protected IWidgetManager manager = null;

        /// <summary>
        /// Hidden is the only state in which Update and Draw are skipped for children of a Widget2.
        /// </summary>
        private WidgetState state = WidgetState.Active;

        

        /// <summary>
        /// Starts at 1 so a widget that never faded in counts as fully shown and not in transition.
        /// </summary>
        protected float transitionPosition = 1.0f;
        private TimeSpan transitionTime = TimeSpan.Zero;
        private int transitionDirection = 0;
        private bool transitionFlag = false;
        private bool exitFlag = false;
        private bool removeOnExit = true;
        private bool exitFade = false;
        private string contentName = "default";
        private IWidget parent = null;


        /// <summary>
        /// During this Manual Loading Widgetloaded will be ignored.
        /// </summary>
        private int manualLoading = 0;
        
        /// <summary>
        /// Without ManualLoading, loading is always allowed. With it, loading is allowed only
        /// between BeginManualLoading and EndManualLoading.
        /// </summary>
        protected bool CanLoadContent
        {
            get
            {
                return !ManualLoading || (ManualLoading && manualLoading > 0);
            }
        }


        /// <summary>
        /// Uses to know if the manager called Loadcontent on the Widget, but the 
        /// Content isnt Loaded yet, as the manager doesnt own the ContentManager
        /// </summary>
        public bool ManualLoading = false;

        public bool ThreadedLoading { get; set; }

        public Widget(IWidgetManager widgetManager, IWidget parent)
        {
            this.manager = widgetManager;
            this.parent = parent;
            ThreadedLoading = true;
            if (parent != null)
                parent.RegisterChild(this);
        }

        public WidgetState State
        {
            get { return state; }            
        }

        public bool NeedUpdate
        {
            get
            {
                return this.state != WidgetState.Hidden;
            }            
        }


        /// <summary>
        /// Initializes the content
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Unloads all loaded Resources
        /// </summary>
        public virtual void UnLoadContent()
        {
        }


        /// <summary>
        /// Called after the Widget is added to the Manager
        /// </summary>
        public virtual void AddedToManager()
        {
        }


        /// <summary>
        /// Called after the widget is removed from the manager. 
        /// </summary>
        public virtual void RemovedFromManager()
        {
        }

        

        /// <summary>
        /// Fader for Creating this Widget.
        /// </summary>
        /// <param name="time"></param>
        public virtual void FadeInTransition(TimeSpan time)
        {                        
            // DoInitWidget runs before the fade starts.
            DoInitWidget();
            transitionPosition = 0.0f;
            transitionDirection = 1;
            transitionTime = time;
            state = WidgetState.TransitionOn;
            transitionFlag = true;
            // Fading in cancels a pending exit and its removal.
            exitFlag = false;
            removeOnExit = false;
        }

        /// <summary>
        /// Fader for Destroying this Widget.
        /// </summary>
        /// <param name="time"></param>
        public virtual void FadeOutTransition(TimeSpan time)
        {
            // A hidden widget starts no fade. ExitWidget then takes the immediate exit path in
            // Update.
            if (Visible)
            {
                transitionPosition = 1.0f;
                transitionDirection = -1;
                transitionTime = time;
                state = WidgetState.TransitionOff;
                transitionFlag = true;
            }
        }

        /// <summary>
        /// Eventhandler called after out Transition.
        /// </summary>
        public event EventHandler AfterOutTransition;

        /// <summary>
        /// Eventhandler called after In Transition.
        /// </summary>
        public event EventHandler AfterInTransition;
                        

        protected virtual void DoAfterOutTransition()
        {
            if (AfterOutTransition != null)
                AfterOutTransition(this, EventArgs.Empty);
        }

        protected virtual void DoAfterInTransition()
        {
            if (AfterInTransition != null)
                AfterInTransition(this, EventArgs.Empty);
        }

        
        /// <summary>
        /// Triggers the Fadeout Transition
        /// </summary>
        /// <param name="fadeOut">should fadeout?</param>
        /// <param name="remove">should romvoe?</param>
        /// <param name="fadeTime">time.</param>
        public void ExitWidget(bool fadeOut, bool remove, TimeSpan fadeTime)
        {                        
            exitFlag = true;
            removeOnExit = remove;
            // The exit waits for a fade only if one can actually run. A hidden widget exits on the
            // next Update.
            exitFade = fadeOut && Visible;
            if (fadeOut == true)
            {
                FadeOutTransition(fadeTime);
            }
        }

        /// <summary>
        /// Eventhandler
        /// </summary>
        public event EventHandler OnExitWidget;
        /// <summary>
        /// gets called from Manager after exit that Widget was handled.
        /// </summary>
        protected virtual void DoExitWidget()
        {
            if (OnExitWidget != null)
                OnExitWidget(this, EventArgs.Empty);
        }

        /// <summary>
        /// gets after the fadein animation ready.
        /// </summary>
        protected virtual void DoEnterWidget()
        {
            // nop
        }

        /// <summary>
        /// gets after the fadeout/before fadein animation ready.
        /// </summary>        
        protected virtual void DoInitWidget()
        {
            // nop
        }
        

        /// <summary>
        /// gets after the fadeout animation ready.
        /// </summary>
        protected virtual void DoDoneWidget()
        {
            // nop
        }

        

        public bool InTransition
        {
            // Only the exact ends count as settled. UpdateTransition clamps to them when a fade
            // finishes.
            get { return !(transitionPosition == 0.0f || transitionPosition == 1.0f); }
        }

        public bool IsActive
        {
            get { return state == WidgetState.Active; }
        }

        public bool Visible
        {
            get { return state != WidgetState.Hidden; }
            set
            {
                if (value)
                    state = WidgetState.Active;
                else
                    state = WidgetState.Hidden;
            }
        }


        /// <summary>
        /// Checks if the Widget hads the Focus
        /// </summary>
        public bool HasFocus
        {
            get
            {
                // True if this widget or any of its ancestors is the manager's focused widget.
                bool focused =  manager.FocusedWidget == this;
                if (parent != null)
                {
                    focused = focused || parent.HasFocus;
                }
                return focused;
            }
        }

        /// <summary>
        /// Set Focus to this Widget
        /// </summary>
        public void SetFocus()
        {
            DoSetFocus();
        }

        /// <summary>
        /// Kills the focus
        /// </summary>
        public void KillFocus()
        {
            DoFocusLost();
        }

        /// <summary>
        /// Sends that Widget the Focus
        /// </summary>
        protected virtual void DoSetFocus()
        {
        }

        /// <summary>
        /// Sends that Widget the Focuslost
        /// </summary>
        protected virtual void DoFocusLost()
        {                        
        }


        /// <summary>
        /// Returns the Color for Drawing this Widget.
        /// </summary>
        /// <returns></returns>
        protected virtual Color FadeColor
        {
            // All four channels are equal, so the colour scales a draw evenly with the fade.
            get { return new Color(transitionPosition, transitionPosition, transitionPosition, transitionPosition); }
        }

        /// <summary>
        /// Shortcut for Calculate Transition
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="time"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        protected bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float delta;
            // A zero period completes the transition in a single update.
            if (time == TimeSpan.Zero)
                delta = 1.0f;
            else
                delta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            transitionPosition += delta * direction;

            // Returns false once the end in the running direction is reached, after clamping the
            // position to exactly 0 or 1.
            if ((direction < 0 && transitionPosition <= 0.0f) || (direction > 0 && transitionPosition >= 1.0f))
            {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns the color this Widget is flashing.
        /// </summary>
        public Color Color
        {
            get { return FadeColor; }
        }


        /// <summary>
        /// Gives the name of the wdiget root object in the Managers
        /// ContentNames
        /// </summary>
        public string ContentName
        {
            get { return contentName; }
            set { contentName = value; }
        }

        /// <summary>
        /// Top left to draw for the widget. Only here for Fullscreen (or partial) overlays/images.
        /// Normaly the widget itself draws itself depending its state (harr!) and the TopLeft
        /// is part of him.
        /// </summary>
        public virtual Vector2 Position
        {
            get
            {
                return Vector2.Zero;
            }
            set
            {
                // nop
            }
        }
            
        /// <summary>
        /// Update method called before Draw()
        /// </summary>
        /// <param name="gameTime">the actual gametime</param>
        public virtual void Update(GameTime gameTime)
        {

            // When a fade-out ends, the steps run in this order: hide, AfterOutTransition,
            // DoDoneWidget, DoExitWidget, then removal and unloading only if removeOnExit.
            if (transitionFlag && UpdateTransition(gameTime, transitionTime, transitionDirection) == false)
            {
                if (transitionDirection < 0)
                {
                    state = WidgetState.Hidden;
                    DoAfterOutTransition();
                    
                    if (exitFlag)
                    {
                        DoDoneWidget();
                        DoExitWidget();
                        
                        if (removeOnExit)
                        {
                            manager.RemoveWidget(this);
                            UnLoadContent();
                        }
                    }
                    transitionFlag = false;
                    return;
                }

                if (transitionDirection > 0)
                {
                    state = WidgetState.Active;
                    transitionFlag = false;
                    DoEnterWidget();
                    DoAfterInTransition();                    
                    return;
                }                
            }
            else if (exitFlag && exitFade == false)
            {                    
                exitFlag = false;
                DoAfterOutTransition();
                DoDoneWidget();
                DoExitWidget();
                                    
                if (removeOnExit)
                {
                    manager.RemoveWidget(this);
                    UnLoadContent();
                }
            }
        }


        /// <summary>
        /// Draws the Widget on the manager SpriteBatch 
        /// </summary>
        /// <param name="spriteBatch">The Spritebatch to draw with</param>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }


        /// <summary>
        /// Draws the Widget on the manager SpriteBatch 
        /// </summary>
        /// <param name="spriteBatch">The Spritebatch to draw with</param>
        public virtual void PostRender(SpriteBatch spriteBatch)
        {
            // nop
        }


        /// <summary>
        /// Handles the input with all touched location the user use.
        /// </summary>
        /// <param name="touchState">all touches</param>
        public virtual void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
        }


        /// <summary>
        /// Loads the Content to this Manager
        /// </summary>
        /// <param name="content">the ContentManager</param>
        public virtual void LoadContent(ContentManager content)
        {
        }

        public void BeginManualLoading()
        {
            // The calls nest. Loading stays allowed until each Begin has been matched by an End.
            manualLoading++;
        }

        public void EndManualLoading()
        {
            // Never goes below zero, so an extra End does no harm.
            if (manualLoading > 0)
                manualLoading--;
        }

        public void ManualLoadContent(ContentManager content)
        {
            BeginManualLoading();
            LoadContent(content);
            EndManualLoading();
        }


        /// <summary>
        /// Not used
        /// </summary>
        public void RegisterChild(IWidget child)
        {

        }

        /// <summary>
        /// Not used
        /// </summary>
        /// <param name="child"></param>
        public void UnregisterChild(IWidget child)
        {
        }


        public IWidget Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }


        public bool ExitFlag
        {
            get { return exitFlag; }
        }
    }
}
