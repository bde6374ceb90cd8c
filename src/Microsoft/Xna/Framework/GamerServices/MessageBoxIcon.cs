using RENNONEX.Core.Widgets;
using RENNONEX.Core.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;


using Microsoft.Xna.Framework.Media;
#if PLATFORM_ANDROID
using Android.Content;
using Android.App;
#endif

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Alert,
        Error,
        None,
        Warning
    }
}
