/*
 * Lays out widgets in a tree, with each absolute position worked out from the parent chain, and
 * runs each widget's own step before its children in loading, updating, drawing and input.
 * Subclasses put their own work into the Do* hooks. Only a loaded widget draws: isLoaded is set
 * after its own and its children's content are in, and cleared first on unload. A transition set
 * by ExecuteInTransition or ExecuteOutTransition is advanced once per Update until it ends. It is
 * then cleared and the matching after-hook runs; an ended out transition also hides the widget.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;

namespace RENNONEX.Core.Widgets
{
    /// <summary>
    /// The newer widget: a position relative to its parent, a size, and child widgets
    /// (every widget created with a Widget2 as parent) which it loads, updates, draws
    /// and hands the input on to. Subclasses fill in the Do* methods.
    /// </summary>
    public abstract class Widget2 : Widget, IWidget
    {
        private Vector2 topLeft = Vector2.Zero;
        private List<IWidget> children = new List<IWidget>();
        /// <summary>
        /// Reused by HandleInput for each call so the child snapshot needs no new list.
        /// </summary>
        private List<IWidget> childrenToHandle = new List<IWidget>();
        private Widget2Transition transition = null;

        protected bool isLoaded = false;

        public Widget2(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            Scale = 1.0f;
        }

        #region Layout

        /// <summary>
        /// Top left, relative to the parent.
        /// </summary>
        public Vector2 TopLeft
        {
            get { return topLeft; }
            set
            {
                // Unchanged values return early, which saves walking the whole subtree.
                if (topLeft != value)
                {
                    topLeft = value;
                    // Children derive their Position from this one, so they are told of the move
                    // as well.
                    PositionChanged();
                }
            }
        }

        /// <summary>
        /// The absolute position on the screen.
        /// </summary>
        public override Vector2 Position
        {
            get
            {
                // Sums the TopLeft values up the chain. A parent at (100,50) with a child TopLeft
                // of (10,5) puts the child at (110,55).
                if (Parent != null)
                    return Parent.Position + topLeft;
                return topLeft;
            }
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public float Scale { get; set; }

        /// <summary>
        /// The screen the widget is laid out for.
        /// </summary>
        public virtual Vector2 Resolution
        {
            // Read from SpriteBatchExtension.ScreenRect on every access, so it follows any change
            // to that rectangle.
            get { return new Vector2(SpriteBatchExtension.ScreenRect.Width, SpriteBatchExtension.ScreenRect.Height); }
        }

        /// <summary>
        /// Called when the absolute position changed (own TopLeft or a parent's).
        /// </summary>
        protected virtual void PositionChanged()
        {
            // Only Widget2 children are notified; other IWidget children get no call.
            foreach (IWidget child in children)
            {
                Widget2 widget = child as Widget2;
                if (widget != null)
                    widget.PositionChanged();
            }
        }

        #endregion

        #region Children

        /// <summary>
        /// This hides the base method rather than overriding it, so a call through a Widget-typed
        /// reference runs the base version instead. Registering the same child twice adds it once.
        /// </summary>
        public new void RegisterChild(IWidget child)
        {
            if (!children.Contains(child))
                children.Add(child);
        }

        protected override Color FadeColor
        {
            get
            {
                // Fades compound down the tree. A Widget2 parent whose Color.A is 128 halves this
                // widget's fade colour on top of the base fade.
                if (Parent is Widget2)
                    return base.FadeColor * (Parent.Color.A / 255.0f);
                return base.FadeColor;
            }
        }

        #endregion

        #region Transitions

        /// <summary>
        /// The transition running, null if none.
        /// </summary>
        public Widget2Transition Transition
        {
            get { return transition; }
        }

        public new bool InTransition
        {
            get { return base.InTransition || transition != null; }
        }

        /// <summary>
        /// The direction must be set before StartTransition, because InitTransition reads it to
        /// start at position 0 going in or at 1 going out.
        /// </summary>
        public void ExecuteInTransition(Widget2Transition transition)
        {
            transition.TransitionDirection = 1;
            StartTransition(transition);
        }

        public void ExecuteOutTransition(Widget2Transition transition)
        {
            transition.TransitionDirection = -1;
            StartTransition(transition);
        }

        private void StartTransition(Widget2Transition transition)
        {
            // Any transition still running is replaced without its after-hook running.
            this.transition = transition;
            transition.InitTransition();
        }

        protected internal new virtual void DoAfterOutTransition()
        {
            base.DoAfterOutTransition();
        }

        #endregion

        #region Loading

        public override void LoadContent(ContentManager content)
        {
            // When CanLoadContent is false, nothing loads and isLoaded keeps its value.
            if (!CanLoadContent)
                return;

            DoLoadContent(content);

            foreach (IWidget child in children)
                child.LoadContent(content);

            // Set only after the children have loaded, so AfterLoadContent can rely on the whole
            // subtree.
            isLoaded = true;
            AfterLoadContent();
        }

        protected virtual void DoLoadContent(ContentManager content)
        {
        }

        protected virtual void AfterLoadContent()
        {
        }

        public override void UnLoadContent()
        {
            // Cleared before the children unload, so Draw stops at once for this whole subtree.
            isLoaded = false;

            foreach (IWidget child in children)
                child.UnLoadContent();

            base.UnLoadContent();
        }

        #endregion

        #region Update, Draw, Input

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // UpdateTransition returns false once the end is reached. The direction is read first
            // and the field is cleared before the hooks, so a hook can start a new transition
            // without losing it.
            if (transition != null && !transition.UpdateTransition(gameTime))
            {
                int direction = transition.TransitionDirection;
                transition = null;
                if (direction > 0)
                {
                    DoAfterInTransition();
                }
                else
                {
                    // Hidden before DoAfterOutTransition, so the hook sees the widget already
                    // invisible.
                    Visible = false;
                    DoAfterOutTransition();
                }
            }

            DoUpdate(gameTime);

            // The indexed loop reads Count on every pass, so a child registered during an update
            // is visited in the same pass; foreach would throw on that change.
            for (int i = 0; i < children.Count; i++)
                if (children[i].NeedUpdate)
                    children[i].Update(gameTime);
        }

        protected virtual void DoUpdate(GameTime gameTime)
        {
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // When the widget is not loaded, the early return also skips its children.
            if (!isLoaded)
                return;

            DoDraw(spriteBatch, Color);

            // Children are drawn after the parent's own content, so they appear over it.
            for (int i = 0; i < children.Count; i++)
                if (children[i].Visible)
                    children[i].Draw(spriteBatch);
        }

        protected virtual void DoDraw(SpriteBatch spriteBatch, Color color)
        {
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // only the children active when the input began: a click that shows another child at its place doesn't click that too
            childrenToHandle.Clear();
            // A child that is inactive or in a transition gets no input for this call.
            foreach (IWidget child in children)
                if (child.IsActive && !child.InTransition)
                    childrenToHandle.Add(child);

            // The widget handles its own input before its children do, but the set of children was
            // fixed before this call.
            DoHandleInput(touchState, gestures);

            foreach (IWidget child in childrenToHandle)
                child.HandleInput(touchState, gestures);
        }

        protected virtual void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
        }

        #endregion
    }
}
