/*
 * Declares a UI element with a content lifecycle (LoadContent, UnLoadContent), per-frame Update,
 * Draw and PostRender, and touch and gesture input. It also covers focus, parent and child
 * registration, and notifications when it is added to or removed from a manager.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace RENNONEX.Core.Interfaces
{
    public interface IWidget
    {
        void LoadContent(ContentManager defaultContent);

        void UnLoadContent();

        void Update(GameTime gameTime);

        void Draw(SpriteBatch batch);

        void PostRender(SpriteBatch batch);

        /// <summary>
        /// The current touch state and the gesture list arrive in the same call.
        /// </summary>
        void HandleInput(TouchCollection touchState, List<GestureSample> gestures);

        void SetFocus();

        void KillFocus();

        void Initialize();

        void RegisterChild(IWidget widget);

        void UnregisterChild(IWidget widget);

        void AddedToManager();

        void RemovedFromManager();

        bool Visible { get; set; }
        bool ThreadedLoading { get; set; }

        bool IsActive { get; }

        bool InTransition { get; }

        bool HasFocus { get; }

        bool NeedUpdate { get; }

        bool ExitFlag { get; }

        Color Color { get; }

        Vector2 Position { get; }

        /// <summary>
        /// Parent is settable, alongside RegisterChild and UnregisterChild for the link from parent
        /// to child.
        /// </summary>
        IWidget Parent { get; set; }

        string ContentName { get; }
    }
}
