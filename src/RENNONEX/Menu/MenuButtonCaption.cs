/*
 * Captions a menu button can show, with None as the default.
 */
namespace RENNONEX.Menu
{
    public enum MenuButtonCaption
    {
        None,
        MusicOn,
        MusicOff,
        SoundOn,
        SoundOff,
        Yes,
        No,
        Back,
        Continue
    }
}
