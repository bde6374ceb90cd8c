using System;

namespace RENNONEX.Core.Logic
{
    public class GameSettings
    {
        /// <summary>
        /// Music and sound keep these values until LoadFromIsolatedStorage reads them from the save
        /// file.
        /// </summary>
        public static bool SoundOn = true;
        public static bool MusicOn = true;
        public static bool WaysToWin = false;
        /// <summary>The game's server; the environment variable POWERDIAMONDS_SERVER overrides it (e.g. http://127.0.0.1:8080).</summary>
        public static string ServerAddress = Environment.GetEnvironmentVariable("POWERDIAMONDS_SERVER") ?? "http://www.gameserver.example";
    }
}
