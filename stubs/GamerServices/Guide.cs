// Stand-in for Microsoft.Xna.Framework.GamerServices.Guide (XNA GamerServices, gone from MonoGame 3.8).
// The game always runs as a trial (IsTrialMode answers true), and a message box is answered at once
// as dismissed: the callback is called and EndShowMessageBox returns no choice (null).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsTrialMode
        {
            get { return true; }
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            TaskCompletionSource<int?> box = new TaskCompletionSource<int?>(state);
            box.SetResult(null);
            if (callback != null)
                callback(box.Task);
            return box.Task;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return null;
        }
    }
}
