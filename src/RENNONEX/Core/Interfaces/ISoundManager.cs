/*
 * Declares a sound service in which sound effects, music and songs are loaded from a
 * ContentManager under string names. They are then played, paused, resumed, faded or stopped by
 * those names. SoundOn and MusicOn act as global switches, UpdateSoundObjects receives the game
 * time, and OnLoading reports loading through SoundManagerLoadingArgs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace RENNONEX.Core.Interfaces
{
    public interface ISoundManager
    {
        /// <summary>
        /// Returns true if sound is on
        /// </summary>
        bool SoundOn { get; set; }

        /// <summary>
        /// Returns true if music is on
        /// </summary>
        bool MusicOn { get; set; }

        /// <summary>
        /// Returns true if the user changed sound or music status
        /// </summary>
        bool UserRequest { get; }

        void LoadSound(ContentManager content, string name);
        /// <summary>
        /// Takes both an asset name and a second name, newName, so an effect can be registered
        /// under a name different from its asset.
        /// </summary>
        void LoadSoundAs(ContentManager content, string name, string newName);

        void LoadMusic(ContentManager content, string name);
        /// <summary>
        /// This overload takes a separate source string beside the name, unlike the two-argument
        /// LoadMusic.
        /// </summary>
        void LoadMusic(ContentManager content, string source, string name);

        void LoadSong(ContentManager content, string name);

        void RemoveSound(string name);
        void RemoveMusic(string name);
        void RemoveSong(string name);

        void PlaySound(string name, bool loop);
        /// <summary>
        /// PlaySoundNew has no loop flag, unlike PlaySound; one overload adds a volume.
        /// </summary>
        void PlaySoundNew(string name);
        void PlaySoundNew(string name, float volume);
        void PlaySound(string name, bool loop, float volume);

        void StopSound(string name);

        void PlayMusic(string name, bool loop);
        void PlayMusic(string name, bool loop, float volume);

        void PlaySong(string name, bool loop, float volume);
        /// <summary>
        /// The extra TimeSpan gives a starting position for the song.
        /// </summary>
        void PlaySong(string name, bool loop, float volume, System.TimeSpan playPosition);

        void PlayMusicLoop(string name);
        void PauseMusicLoop();
        void ResumeMusicLoop();
        void StopMusicLoop();

        void StopSong();
        /// <summary>
        /// The ref parameter lets the implementation write back a position, which the PlaySong
        /// overload taking a TimeSpan can accept to resume from it.
        /// </summary>
        void StopSong(ref System.TimeSpan playPosition);

        void AdjustMusicVolume(string name, float volume, bool force);
        void AdjustSongVolume(float volume);

        void PlayMusicNew(string name);

        /// <summary>
        /// The callback receives a string when it is invoked.
        /// </summary>
        void PlayMusicCallback(string name,System.Action<string> callback);

        void StopMusic(string name);

        void PauseMusic(string name);
        void ResumeMusic(string name);

        void PauseSong();
        void ResumeSong();

        void ResumeSongFadeIn(System.TimeSpan fadeTime);

        void FadeInSong(System.TimeSpan fadeTime);

        void FadeOutSong(bool stop,bool pause,float value,System.TimeSpan fadeTime);
        void FadeOutMusic(bool stop, bool pause, string name, System.TimeSpan fadeTime);

        void UpdateSoundObjects(GameTime gameTime);

        /// <summary>
        /// Handlers receive SoundManagerLoadingArgs.
        /// </summary>
        event System.EventHandler<SoundManagerLoadingArgs> OnLoading;
    }
}
