namespace RENNONEX.Core.Logic
{
    public class GameSettings
    {
        public static bool SoundOn = true;
        public static bool MusicOn = true;
        public static bool WaysToWin = false;
    }
}
