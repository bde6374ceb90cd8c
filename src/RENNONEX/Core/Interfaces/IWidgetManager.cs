/*
 * Declares a game component that owns widgets and focus and shares sound, timer and blink
 * services, screen bounds and the graphics device. It holds content managers by name, raises
 * loading, exit and after-update events, and reports trial and low-memory flags. Disposing it goes
 * through IDisposable.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace RENNONEX.Core.Interfaces
{
    public interface IWidgetManager : IGameComponent, IDisposable
    {
        ISoundManager SoundManager { get; }

        ITimerController Timer { get; }

        Rectangle ScreenRect { get; }

        IWidget FocusedWidget { get; }

        IBlinkState BlinkState { get; }

        bool IsTrial { get; }
        bool TrailLimitFlag { get; set; }
        bool IsLowMemoryDevice { get; }
        bool InGameLoading { get; set; }
        bool IgnoreLowMemory { get; set; }

        Game Game { get; }

        GraphicsDevice GraphicsDevice { get; }

        event EventHandler OnLoadingThread;
        event EventHandler OnLoadingComplete;
        event EventHandler OnExitGame;
        event EventHandler AfterUpdate;

        void AddWidget(IWidget widget);

        void RemoveWidget(IWidget widget);

        void FocusWidget(IWidget widget);

        /// <summary>
        /// Looks up a content manager by the name given to CreateContent or CreateZipContent.
        /// </summary>
        ContentManager ContentByName(string name);
        void CreateContent(string name, string root);
        void CreateZipContent(string name, string zipFile, string root);

        void ExitGame();
    }
}
