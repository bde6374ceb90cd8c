using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using RENNONEX.Core.Animation;
using Microsoft.Xna.Framework.GamerServices;
using RENNONEX.Core.Localization;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Interfaces;

namespace RENNONEX.Core.Sound
{
	/// <summary>
	/// The sound manager handles playing and stopping sound and music.  It provides
	/// functions to play sound effects and perform fades between songs, it also handles
	/// in-between song gaps (there should be a gap between songs).
	/// </summary>
	internal class SoundManager : ISoundManager
	{
        // Sound banks
        private volatile Dictionary<string, SoundEffectInstance> soundBank;
        /// <summary>
        /// One SoundEffect per name. soundBank holds the single reusable instance for the same
        /// name.
        /// </summary>
        private volatile Dictionary<string, SoundEffect>         soundEffects;

        /// <summary>
        /// The same pairing for music: the effect and its reusable instance.
        /// </summary>
        private volatile Dictionary<string, SoundEffectInstance> musicBank;
        private volatile Dictionary<string, SoundEffect>         music;

        /// <summary>
        /// Songs are played through the shared MediaPlayer.
        /// </summary>
        private volatile Dictionary<string, Song>                songBank;

        // Currently playing sounds
        private volatile List<SoundEffectInstance>                   cache = new List<SoundEffectInstance>();
        /// <summary>
        /// Holds instances started by PlayMusicCallback. Each key is also in cache, and the entry
        /// is removed once UpdateSoundObjects notifies it.
        /// </summary>
        private volatile Dictionary<SoundEffectInstance, SoundCallbackItem> callbacks;

        // callback when loading sound effects..
        public event EventHandler<SoundManagerLoadingArgs> OnLoading;

        /// <summary>
        /// Id of the active song.
        /// </summary>
        private volatile Song activeSong;

        /// <summary>
        /// The active music loop.
        /// </summary>
        private volatile SoundEffectInstance activeLoop;

        // Sound and music flags
        private bool soundOn;
        /// <summary>
        /// The backing field alone neither asks the user nor pauses or resumes playback; the
        /// MusicOn setter does.
        /// </summary>
        private bool musicOn;

        // Indication if the user requested to change the music settings
        private bool userRequest;

        // Indicates that the content is unloading
        private bool unloading;

        /// <summary>
        /// Tells whether the sound effects are on or off.
        /// </summary>
        /// <value>
        /// A <see cref="System.Boolean"/>
        /// </value>
        public bool SoundOn
        {
            get { return soundOn; }
            set 
            {
                // Saved to GameSettings on every set. Sounds already playing are not stopped here.
                soundOn = value;
                GameSettings.SoundOn = soundOn;
            }
        }

        // Followed up by the volume
		public float SoundVolume = 0.2f;

		/// <summary>
		/// Tells whether the music is on or off.
		/// </summary>
		/// <value>
		/// The music on.
		/// </value>
		public bool MusicOn
		{
            get { return musicOn; }
            set
            {
                // Only a change does anything, so setting the current value never reopens the
                // dialog.
                if (musicOn != value)
                {
                    if (!value)
                    {
                        musicOn = value;
                        PausePlayQueue();
                    }
                    else
                    {
                        // music on!
                        if (!CheckUserPlayingMusic())
                        {
                            // Reached only when the game already has control of the media player.
                            try
                            {
                                musicOn = value;
                                ResumePlayQueue();
                            }
                            catch 
                            {
                                // If the resume fails, music stays off and anything resumed is
                                // paused again.
                                musicOn = false;
                                PausePlayQueue();
                            }
                        }
                    }

                    // While the dialog is open, musicOn is still false, so false is saved now.
                    // MessageCallback saves the answer later.
                    GameSettings.MusicOn = musicOn;
                }
            }
		}

		/// <summary>
		/// Returns wheter the user requested to change the music setting and the question should not be asked again.
		/// </summary>
		/// <value>
		/// The user request.
		/// </value>
		public bool UserRequest
		{
			get { return userRequest; }
		}

		// Followed up by the volume
		public float MusicVolume = 0.2f;
        
        //
        // Sound object handlings
        //

        /// <summary>
        /// Adds a sound to the sound system collection
        /// </summary>
        /// <param name="name">
        /// Name of the sound effect
        /// </param>
        /// <param name="sound">
        /// Sound Effect object
        /// </param>
        protected void AddSound(string name, SoundEffect sound)
        {
            // Each dictionary is checked on its own. A name already present keeps its first
            // object, and a later effect under that name is ignored.
            if (!soundEffects.ContainsKey(name))
            {
                // Add the sound as new!
                soundEffects.Add(name, sound);
            }

            if (!soundBank.ContainsKey(name))
            {
                // Does not exist, create new sound instance!
                soundBank.Add(name, sound.CreateInstance());
            }
        }

        /// <summary>
        /// Adds a music to the sound system collection
        /// </summary>
        /// <param name="name">
        /// Name of the sound effect
        /// </param>
        /// <param name="song">
        /// Sound Effect object
        /// </param>
        protected void AddMusic(string name, SoundEffect song)
        { 
            if (!music.ContainsKey(name))
            {
                // Add new Sound Effect
                music.Add(name, song);
            }

            if (!musicBank.ContainsKey(name))
            {
                // Add new song instance
                musicBank.Add(name, song.CreateInstance());
            }
        }

        /// <summary>
        /// Adds a song to the sound system collection
        /// </summary>
        protected void AddSong(string name, Song song)
        {
            if (!songBank.ContainsKey(name))
            {
                // Add new song instance
                songBank.Add(name, song);
            }
        }

        /// <summary>
        /// Pauses all music and sounds currently playing..
        /// </summary>
        protected void PausePlayQueue()
        {
            try
            {
                // Errors are swallowed, so switching music off never throws.
                if (activeSong != null){
                    MediaPlayer.Pause();
                }

                if (activeLoop != null)
                    activeLoop.Pause();
            }
            catch { }
        }

        /// <summary>
        /// Resumes all music and sounds currently playing..
        /// </summary>
        protected void ResumePlayQueue()
        {
            // Not guarded here; callers catch and fall back to music off.
            if (activeSong != null)
                MediaPlayer.Resume();

            if (activeLoop != null)
                activeLoop.Resume();
        }

		/// <summary>
		/// Creates a new instance of the <see cref="SoundManager"/> class.
		/// </summary>
		public SoundManager()
		{
            this.soundBank = new Dictionary<string, SoundEffectInstance>();
            this.soundEffects = new Dictionary<string, SoundEffect>();

            this.musicBank = new Dictionary<string, SoundEffectInstance>();
            this.music = new Dictionary<string, SoundEffect>();

            this.songBank = new Dictionary<string, Song>();

            this.callbacks = new Dictionary<SoundEffectInstance, SoundCallbackItem>();
		}

        /// <summary>
        /// Loads all the content for the sound and music handler 
        /// and loads all the custom content that was added.
        /// </summary>
        /// <param name="content">
        /// A <see cref="ContentManager"/>
        /// </param>
        public void LoadContent(ContentManager content, bool direct)
        {
            // Cleared first so UpdateSoundObjects runs again. The loading itself is done by
            // OnLoading handlers through args.SoundManager.
            unloading = false;
            if (OnLoading != null)
            {
                SoundManagerLoadingArgs args = new SoundManagerLoadingArgs();
                args.SoundManager = this;
                args.LoadDirect = direct;
                OnLoading(this, args);
            }
        }

        /// <summary>
        /// Unloads the sound system and releases all sound effect resources.
        /// </summary>
        public void UnloadContent()
		{
            // Set first so UpdateSoundObjects leaves the cache alone during teardown.
            unloading = true;

            // Both stop playback only while music is on. activeLoop is cleared either way, and
            // activeSong is cleared again below.
            StopMusicLoop();
            StopSong();

            // Iterates backwards so RemoveAt does not shift unvisited items. Stopped instances are
            // disposed but stay in the list until cache.Clear below.
            for (int ii = cache.Count - 1; ii >= 0; ii--)
            {
                SoundEffectInstance sound = cache[ii];
                if (sound.IsDisposed)
                {
                    cache.RemoveAt(ii);
                    sound = null;
                }
                else
                {
                    if (sound.State != SoundState.Stopped)
                    {
                        sound.Stop();
                        if (!sound.IsDisposed)
                            sound.Dispose();
                        cache.RemoveAt(ii);
                        sound = null;
                    }
                    else
                        sound.Dispose();
                }
            }
            
            // Instances are disposed before the dictionaries are cleared. The SoundEffect objects
            // in soundEffects and music are only dropped, not disposed.
            foreach (KeyValuePair<string, SoundEffectInstance> item in soundBank)
            {
                if (!item.Value.IsDisposed)
                {
                    item.Value.Dispose();
                }
            }

            foreach (KeyValuePair<string, SoundEffectInstance> item in musicBank)
            {
                if (!item.Value.IsDisposed)
                {
                    item.Value.Dispose();
                }
            }

            soundBank.Clear();
            soundEffects.Clear();
            musicBank.Clear();
            music.Clear();
            songBank.Clear();
            callbacks.Clear();
            cache.Clear();
            deleteList.Clear();

            if (activeLoop != null && !activeLoop.IsDisposed)
                activeLoop.Dispose();
            activeLoop = null;
            // Reset even when music was off and MediaPlayer was not stopped.
            activeSong = null;
		}

        /// <summary>
        /// Loads a given sound effect using the content manager.
        /// </summary>
        /// <param name="content">
        /// A <see cref="ContentManager"/>
        /// </param>
        /// <param name="name">
        /// Name of the asset..
        /// </param>
        public void LoadSound(ContentManager content, string name)
        {
            SoundEffect temp = content.Load<SoundEffect>(name);
            // The full asset path is loaded, but the key is the last path segment:
            // "Sounds/Reels/stop" is stored as "stop". Assets with the same last segment share one
            // entry, and the first one loaded is kept.
            if (name.IndexOf('/') >= 0)
            {
                name = name.Remove(0, name.LastIndexOf('/') + 1);
            }
            AddSound(name, temp);
        }

        /// <summary>
        /// Loads a given sound effect using the content manager as a new item with another name.
        /// </summary>
        public void LoadSoundAs(ContentManager content, string name, string newName)
        {
            string asset = name;
            if (name.IndexOf('/') >= 0)
            {
                name = name.Remove(0, name.LastIndexOf('/') + 1);
            }

            SoundEffect sound;
            // If the effect is already loaded under its short name, newName gets a new instance of
            // it without loading again. Otherwise it is loaded and stored under newName only.
            if (soundEffects.TryGetValue(name, out sound))
            {
                if (!soundBank.ContainsKey(newName))
                {
                    soundBank.Add(newName, sound.CreateInstance());
                }
            }
            else
            {
                sound = content.Load<SoundEffect>(asset);
                AddSound(newName, sound);
            }
        }

		/// <summary>
		/// Loads a given music resource using the content manager.
		/// </summary>
		/// <param name="content">
		/// A <see cref="ContentManager"/>
		/// </param>
		/// <param name="name">
		/// Name of the asset..
		/// </param>
		public void LoadMusic(ContentManager content, string name)
        {

            SoundEffect temp = content.Load<SoundEffect>(name);
            if (name.IndexOf('/') >= 0)
            {
                name = name.Remove(0, name.LastIndexOf('/') + 1);
            }
            AddMusic(name, temp);
        }

        /// <summary>
        /// The key is name exactly as given, without path stripping.
        /// </summary>
        public void LoadMusic(ContentManager content, string source, string name)
        {
            SoundEffect temp = content.Load<SoundEffect>(source);
            AddMusic(name, temp);
        }


        /// <summary>
        /// Loads a song.
        /// </summary>
        /// <param name="content">
        /// A <see cref="ContentManager"/>
        /// </param>
        /// <param name="name">
        /// Name of the asset..
        /// </param>
        public void LoadSong(ContentManager content, string name)
        {

            Song temp = content.Load<Song>(name);
            if (name.IndexOf('/') >= 0)
            {
                name = name.Remove(0, name.LastIndexOf('/') + 1);
            }
            AddSong(name, temp);
        }
		
		/// <summary>
		/// Removes a sound resources from manager.
		/// </summary>
		/// <param name="name">
		/// Id of the resource
		/// A <see cref="String"/>
		/// </param>
		public void RemoveSound(string name)
		{
            // Stopped before disposal. Every step here ignores a name that is missing.
            StopSound(name);

            SoundEffectInstance soundInstance;
            if (soundBank.TryGetValue(name, out soundInstance))
            {
                if (!soundInstance.IsDisposed)
                {
                    soundInstance.Dispose();
                }
                soundInstance = null;
            }
            soundBank.Remove(name);

            SoundEffect sound;
            if (soundEffects.TryGetValue(name, out sound))
            {
                if (!sound.IsDisposed)
                {
                    // The SoundEffect itself is disposed too, not only the bank instance.
                    sound.Dispose();
                }
                sound = null;
            }
            soundEffects.Remove(name);
		}

		/// <summary>
		/// Removes a music resource from manager.
		/// </summary>
		/// <param name="name">
		/// Id of the resource
		/// A <see cref="String"/>
		/// </param>
		public void RemoveMusic(string name)
        {
			StopMusic(name);

            SoundEffectInstance soundInstance;
            if (musicBank.TryGetValue(name, out soundInstance))
            {
                if (!soundInstance.IsDisposed)
                {
                    soundInstance.Dispose();
                }
                soundInstance = null;
            }
            musicBank.Remove(name);

            SoundEffect sound;
            if (music.TryGetValue(name, out sound))
            {
                if (!sound.IsDisposed)
                {
                    sound.Dispose();
                }
                sound = null;
            }
            music.Remove(name);
        }



        /// <summary>
        /// Removes a song resource from manager.
        /// </summary>
        /// <param name="name">
        /// Id of the resource
        /// A <see cref="String"/>
        /// </param>
        public void RemoveSong(string name)
        {
            // Stops whatever song is playing, even if it is not the one being removed.
            StopSong();

            Song temp;
            if (songBank.TryGetValue(name, out temp))
            {
                temp.Dispose();
                temp = null;
            }
            songBank.Remove(name);
        }

        #region Sound WAV Management

        /// <summary>
        /// Plays a sound with a given id from the manager loop istance.
        /// </summary>
        /// <param name="name">
        /// Id of the sound
        /// </param>
        /// <param name="loop">
        /// Indicates if the sound needs to be looped.
        /// </param>
        public void PlaySound(string name, bool loop)
		{

            // With sound off the call is dropped, not queued.
            if (SoundOn)
            {
                // Try and get sound from sound bank!
                SoundEffectInstance sound;
                if (soundBank.TryGetValue(name, out sound))
                {
                    // If it exists, get it and see if it needs to be looped
                    if (loop && !sound.IsLooped)
                    {
                        // Looping is only switched on here, never off. A later call with loop
                        // false leaves a looped instance looping.
                        sound.IsLooped = true;
                    }

                    // A bank instance that is already playing is left alone, so repeated calls do
                    // not restart it. PlaySoundNew allows overlap.
                    if (sound.State != SoundState.Playing)
                    {
                        // Lets hope it is not playing yet!
                        sound.Volume = SoundVolume;
                        sound.Play();
                    }
                }
                else
                {
                    // it does not exist yet, lookup the soundeffect..
                    SoundEffect sndEffect;
                    if (soundEffects.TryGetValue(name, out sndEffect))
                    {
                        // Reached only for a name with an effect but no bank instance. Without
                        // loop, the effect plays untracked and StopSound cannot stop it. A looped
                        // one is kept in soundBank so it can.
                        if (!loop)
                        {
                            // Sound are events that are not re-triggered often, we simpyl play them
                            sndEffect.Play(SoundVolume, 0.0f, 0.0f);
                        }
                        else
                        {
                            // Bind is to sound effect
                            sound = sndEffect.CreateInstance();
                            sound.IsLooped = loop;
                            // On failure the instance is disposed and not stored, so the next call
                            // tries again.
                            if (!SafePlaySound(sound, false))
                            {
                                sound.Dispose();
                                return;
                            }
                            soundBank.Add(name, sound);
                        }
                    }
                }
            }
		}



        /// <summary>
        /// Plays a sound with a given id from the manager as a new sound.
        /// </summary>
        /// <param name="name">
        /// Id of the sound
        /// </param>
        public void PlaySoundNew(string name)
        {
            if (SoundOn)
            {
                bool playNew = true;
                // Try and get sound from sound bank!
                SoundEffectInstance sound;
                // The bank instance is reused when idle. Otherwise a new instance goes into cache,
                // so the same sound can overlap itself.
                if (soundBank.TryGetValue(name, out sound) && (sound.State != SoundState.Playing))
                {
                    sound.Volume = SoundVolume;
                    sound.Play();
                    playNew = false;
                }

                if (playNew)
                {
                    // it does not exist yet, lookup the soundeffect..
                    SoundEffect sndEffect;
                    if (soundEffects.TryGetValue(name, out sndEffect))
                    {
                        // Bind is to sound effect
                        sound = sndEffect.CreateInstance();
                        if (!SafePlaySound(sound, false))
                        {
                            sound.Dispose();
                            return;
                        }
                        // UpdateSoundObjects disposes it once it has stopped.
                        cache.Add(sound);
                    }
                }
            }
        }

        public void PlaySoundNew(string name, float volume)
        {
            if (SoundOn)
            {
                bool playNew = true;
                // Try and get sound from sound bank!
                SoundEffectInstance sound;
                if (soundBank.TryGetValue(name, out sound) && (sound.State != SoundState.Playing))
                {
                    // volume scales SoundVolume: 0.2 * 0.5 gives 0.1.
                    sound.Volume = SoundVolume * volume;
                    sound.Play();
                    playNew = false;
                }

                if (playNew)
                {
                    // it does not exist yet, lookup the soundeffect..
                    SoundEffect sndEffect;
                    if (soundEffects.TryGetValue(name, out sndEffect))
                    {
                        // Bind is to sound effect
                        sound = sndEffect.CreateInstance();
                        if (!SafePlaySound(sound, false, volume))
                        {
                            sound.Dispose();
                            sound = null;
                            return;
                        }
                        cache.Add(sound);
                    }
                }
            }
        }

        public void PlaySound(string name, bool loop, float volume)
        {

            if (SoundOn)
            {
                // Try and get sound from sound bank!
                SoundEffectInstance sound;
                if (soundBank.TryGetValue(name, out sound))
                {
                    // If it exists, get it and see if it needs to be looped
                    if (loop && !sound.IsLooped)
                    {
                        sound.IsLooped = true;
                    }

                    if (sound.State != SoundState.Playing)
                    {
                        // Lets hope it is not playing yet!
                        sound.Volume = SoundVolume * volume;
                        sound.Play();
                    }
                }
                else
                {
                    // it does not exist yet, lookup the soundeffect..
                    SoundEffect sndEffect;
                    if (soundEffects.TryGetValue(name, out sndEffect))
                    {
                        if (!loop)
                        {
                            // Sound are events that are not re-triggered often, we simpyl play them
                            sndEffect.Play(SoundVolume * volume, 0.0f, 0.0f);
                        }
                        else
                        {
                            // Bind is to sound effect
                            sound = sndEffect.CreateInstance();
                            sound.IsLooped = loop;
                            if (!SafePlaySound(sound, false, volume))
                            {
                                sound.Dispose();
                                sound = null;
                                return;
                            }
                            soundBank.Add(name, sound);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops a sound with a given id from the manager if the sound is playing.
        /// </summary>
        /// <param name="name">
        /// Id of the sound
        /// A <see cref="System.String"/>
        /// </param>
        public void StopSound( string name)
		{
            SoundEffectInstance sound;
			if (soundBank.TryGetValue(name, out sound))
			{
                // Only the bank instance is stopped. Cached instances and untracked plays of the
                // same name keep playing.
                if (sound.State == SoundState.Playing)
                    sound.Stop();
			}
		}

		#endregion

		#region Music WAV Management

		/// <summary>
		/// Plays a music with a given id from the manager loop instance.
		/// </summary>
		/// <param name="name">
		/// Id of the sound
		/// </param>
		/// <param name="loop">
		/// Indicates if the sound needs to be looped.
		/// </param>
		public void PlayMusic(string name, bool loop)
		{
            if (musicOn)
            {
                // Try and get sound from sound bank!
                SoundEffectInstance sound;
                if (musicBank.TryGetValue(name, out sound))
                {
                    // If it exists, get it and see if it needs to be looped
                    if (loop && !sound.IsLooped)
                    {
                        sound.IsLooped = true;
                    }

                    // Hmm... if it is stopped, still play it..
                    // this ‗should‘ only happen whilst starting a new play-round.
                    if (sound.State != SoundState.Playing)
                    {
                        // On pause ... resume!
                        if (sound.State == SoundState.Paused)
                        {
                            // A paused instance resumes at its earlier volume. A stopped one
                            // restarts at MusicVolume.
                            sound.Resume();
                        }
                        else
                        {
                            // Lets hope it is not playing yet!
                            sound.Volume = MusicVolume;
                            sound.Play();
                        }
                    }
                }
                else
                {
                    // it does not exist yet, lookup the soundeffect..
                    SoundEffect sndEffect;
                    if (music.TryGetValue(name, out sndEffect))
                    {
                        if (!loop)
                        {
                            // Sound are events that are not re-triggered often, we simpyl play them
                            sndEffect.Play(MusicVolume, 0.0f, 0.0f);
                        }
                        else
                        {
                            // Bind is to sound effect
                            sound = sndEffect.CreateInstance();
                            sound.IsLooped = loop;
                            if (!SafePlaySound(sound, true))
                            {
                                sound.Dispose();
                                return;
                            }

                            musicBank.Add(name, sound);
                        }

                    }
                }
            }
		}

        public void PlayMusic(string name, bool loop, float volume)
        {
            if (musicOn)
            {
                // Try and get sound from sound bank!
                SoundEffectInstance sound;
                if (musicBank.TryGetValue(name, out sound))
                {
                    // If it exists, get it and see if it needs to be looped
                    if (loop && !sound.IsLooped)
                    {
                        sound.IsLooped = true;
                    }

                    // Hmm... if it is stopped, still play it..
                    // this ‗should‘ only happen whilst starting a new play-round.
                    if (sound.State != SoundState.Playing)
                    {
                        // On pause ... resume!
                        sound.Volume = MusicVolume * volume;
                        // Unlike the two-argument overload, the new volume is applied before
                        // resuming as well.
                        if (sound.State == SoundState.Paused)
                        {
                            sound.Resume();
                        }
                        else
                        {
                            // Lets hope it is not playing yet!
                            sound.Volume = MusicVolume * volume;
                            sound.Play();
                        }
                    }
                }
                else
                {
                    // it does not exist yet, lookup the soundeffect..
                    SoundEffect sndEffect;
                    if (music.TryGetValue(name, out sndEffect))
                    {
                        if (!loop)
                        {
                            // Sound are events that are not re-triggered often, we simpyl play them
                            sndEffect.Play(MusicVolume * volume, 0.0f, 0.0f);
                        }
                        else
                        {
                            // Bind is to sound effect
                            sound = sndEffect.CreateInstance();
                            sound.IsLooped = loop;
                            if (!SafePlaySound(sound, true, volume))
                            {
                                sound.Dispose();
                                sound = null;
                                return;
                            }

                            musicBank.Add(name, sound);
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Plays a song with a given id from the manager loop instance.
        /// </summary>
        /// <param name="name">
        /// Id of the sound
        /// </param>
        /// <param name="loop">
        /// Indicates if the sound needs to be looped.
        /// </param>
        public void PlaySong(string name, bool loop, float volume)
		{
			if (musicOn)
			{
                Song song;
				if (songBank.TryGetValue(name, out song))
				{
					// MediaPlayer settings are global, and volume is used as given, not scaled by
					// MusicVolume.
					MediaPlayer.IsRepeating = loop;
					MediaPlayer.Volume      = volume;

					MediaPlayer.Play(song);
                    // Set after Play, so a Play that throws leaves the previous activeSong.
                    activeSong = song;
				}
			}
		}

        /// <summary>
        /// Plays a song with a given id from the manager loop instance with a starting position.
        /// </summary>
        /// <param name="name">
        /// Id of the sound
        /// </param>
        /// <param name="loop">
        /// Indicates if the sound needs to be looped.
        /// </param>
        public void PlaySong(string name, bool loop, float volume, TimeSpan playPosition)
        {
            if (musicOn)
            {
                Song song;
                if (songBank.TryGetValue(name, out song))
                {
                    MediaPlayer.IsRepeating = loop;
                    MediaPlayer.Volume = volume;

                    // Pairs with StopSong(ref TimeSpan) to continue a song where it stopped.
                    MediaPlayer.Play(song, playPosition);
                    activeSong = song;
                }
            }
        }


        /// <summary>
        /// This will create a music loop that will ensure that the given
        /// Sound Effect will be played by the music sound effector.
        /// </summary>
        public void PlayMusicLoop(string name)
        {
            if (MusicOn)
            {
                // Only one loop is active. The previous one stops first, and if name is unknown no
                // loop remains.
                StopMusicLoop();

                // Try and get sound from sound bank!
                SoundEffectInstance sound;
                if (musicBank.TryGetValue(name, out sound))
                {
                    // If it exists, get it and see if it needs to be looped
                    if (!sound.IsLooped)
                    {
                        sound.IsLooped = true;
                    }

                    // Hmm... if it is stopped, still play it..
                    // this ‗should‘ only happen whilst starting a new play-round.
                    if (sound.State != SoundState.Playing)
                    {
                        sound.Volume = MusicVolume;
                        sound.Play();
                    }
                    // activeLoop is what PausePlayQueue and ResumePlayQueue act on when music is
                    // switched.
                    activeLoop = sound;
                }
                else
                {
                    // it does not exist yet, lookup the soundeffect..
                    SoundEffect sndEffect;
                    if (music.TryGetValue(name, out sndEffect))
                    {
                        // Bind is to sound effect
                        sound = sndEffect.CreateInstance();
                        sound.IsLooped = true;
                        if (!SafePlaySound(sound, true))
                        {
                            sound.Dispose();
                            return;
                        }

                        musicBank.Add(name, sound);
                        activeLoop = sound;
                    }
                }
            }
        }

        /// <summary>
        /// Pauses the music loop if it is playing..
        /// </summary>
        public void PauseMusicLoop()
        {
            if (MusicOn)
            {
                if (activeLoop != null)
                    activeLoop.Pause();
            }
        }

        /// <summary>
        /// Resume the music loop if it is playing..
        /// </summary>
        public void ResumeMusicLoop()
        {
            if (MusicOn)
            {
                if (activeLoop != null)
                    activeLoop.Resume();

            }
        }

        /// <summary>
        /// Stops the music loop if its is playing..
        /// </summary>
        public void StopMusicLoop()
        {
            if (MusicOn)
            {
                if (activeLoop != null)
                    activeLoop.Stop();
            }
            // Cleared even with music off, so ResumePlayQueue will not resume this loop later.
            activeLoop = null;
        }

        /// <summary>
        /// Adjust the volume for a music/sound effect manually.
        /// </summary>
        public void AdjustMusicVolume(String name, float volume, bool force)
        {
            SoundEffectInstance sound;
            // force lets a finished fade restore the volume of a stopped or paused instance.
            if (MusicOn && (musicBank.TryGetValue(name, out sound) && ((sound.State == SoundState.Playing) || force)))
            {
                sound.Volume = volume;
            }
        }

        public void AdjustSongVolume(float volume)
        {
            // Ignored unless the song is playing, so a paused song keeps its volume.
            if ((musicOn) && (MediaPlayer.State == MediaState.Playing))
            {
                MediaPlayer.Volume = volume;
            }
        }

        /// <summary>
        /// Plays a music with a given id from the manager as a new music request.
        /// </summary>
        /// <param name="name">
        /// Id of the sound
        /// </param>
        public void PlayMusicNew(string name)
        {
            if (MusicOn)
            {
                bool playNew = true;

                // Try and get sound from sound bank!
                SoundEffectInstance sound;
                // Same rule as PlaySoundNew: reuse the idle bank instance, otherwise start a new
                // cached one.
                if ((musicBank.TryGetValue(name, out sound) && (sound.State != SoundState.Playing)))
                {
                    // Play the new sound instance
                    sound.Volume = MusicVolume;
                    sound.Play();
                    playNew = false;
                }

                // if the sound already was playing, a new instance
                // is created and played.
                if (playNew)
                {
                    // it does not exist yet, lookup the soundeffect..
                    SoundEffect sndEffect;
                    if (music.TryGetValue(name, out sndEffect))
                    {
                        // Bind is to sound effect
                        sound = sndEffect.CreateInstance();
                        if (!SafePlaySound(sound, true))
                        {
                            sound.Dispose();
                            sound = null;
                            return;
                        }

                        cache.Add(sound);
                    }
                }
            }
        }

        /// <summary>
        /// Plays a music with a given id from the manager as a new music request.
        /// With a callback to be notified when the music stops playing
        /// </summary>
        /// <param name="name">
        /// Id of the sound
        /// </param>
        /// <param name="callback">
        /// Called with the id of the sound when it stops playing.
        /// </param>
        public void PlayMusicCallback(string name, Action<string> callback)
        {
            if (MusicOn)
            {
                // The sound embeded as sound effect.
                SoundEffect sndEffect;
                // Always a new, non-looped instance, so it stops on its own and the callback fires
                // once from UpdateSoundObjects. With music off, an unknown name, or a failed play,
                // the callback is never called.
                if (music.TryGetValue(name, out sndEffect))
                {
                    // Create the sound instance
                    SoundEffectInstance sound = sndEffect.CreateInstance();
                    if (!SafePlaySound(sound, true))
                    {
                        sound.Dispose();
                        sound = null;
                        return;
                    }

                    cache.Add(sound);
                    callbacks.Add(sound, new SoundCallbackItem(name, callback));
                }
            }
        }


        /// <summary>
        /// Stops a music with a given id from the manager.
        /// </summary>
        /// <param name="name">
        /// Id of the sound
        /// </param>
        public void StopMusic( string name )
		{
            SoundEffectInstance music;
			// Does nothing while music is off.
			if (MusicOn && musicBank.TryGetValue(name, out music) && (music.State != SoundState.Stopped))
				music.Stop();
		}

		/// <summary>
		/// Stops the current song... 
		/// </summary>
		public void StopSong()
		{
			// Nothing is reset while music is off, activeSong included.
			if (musicOn)
			{
                if (activeSong != null)
                {
                    MediaPlayer.Stop();
                }
                activeSong = null;
                // Both fades are cancelled and _fadedOut is cleared, so the next FadeOutSong is
                // accepted.
                fadeInAnimation.Stop();
                fadeOutAnimation.Stop();
				_fadedOut = false;
			}
		}

        public void StopSong(ref TimeSpan playPosition)
        {
            if (musicOn)
            {
                // Read before Stop so the position of the song being stopped is captured.
                playPosition = MediaPlayer.PlayPosition;
                MediaPlayer.Stop();
                activeSong = null;
                fadeInAnimation.Stop();
                fadeOutAnimation.Stop();
                _fadedOut = false;
            }
        }



        /// <summary>
        /// Starts a fading process of the current song...
        /// </summary>
        /// <param name="stop">
        /// If true fade to stop
        /// </param>
        /// <param name="pause">
        /// If true fade until pause
        /// </param>
        public void FadeOutSong(bool stop, bool pause, float value, TimeSpan fadeTime)
		{
			// Ignored while a fade-out is in effect. FadeInSong or StopSong clears that.
			if (MusicOn && (MediaPlayer.State == MediaState.Playing) && !_fadedOut)
			{
                _fadeVolume = MediaPlayer.Volume;
                // A non-zero value is the fraction of the volume kept. From 0.8 with value 0.25,
                // _fadeValue is 0.6 and the update sets 0.2 + 0.6 * Position: 0.8 at Position 1
                // and 0.2 at 0. stop and pause are ignored in that case.
                if (value != 0)
                {
                    _fadeValue = _fadeVolume - (_fadeVolume * value);
                    _fadestop = false;
                    _fadepause = false;
                }
                else
                {
                    _fadestop = stop;
                    _fadepause = pause;
                }

				fadeOutAnimation.Start(fadeTime, -1);
				_fadedOut = true;
			}
		}

		/// <summary>
		/// Starts a fading process of the current song...
		/// </summary>
		public void FadeInSong(TimeSpan fadeTime)
		{
			// Needs a prior FadeOutSong and reuses its _fadeVolume and _fadeValue, so it returns
			// over the same range.
			if (MusicOn && (MediaPlayer.State != MediaState.Stopped) && _fadedOut)
			{
				fadeInAnimation.Start(fadeTime, +1);
				_fadedOut = false;
			}
		}


		/// <summary>
		/// Starts a fading process of the given music...
		/// </summary>
        public void FadeOutMusic(bool stop, bool pause, string name, TimeSpan fadeTime)
        {
            if (MusicOn)
            {
                // Starts from MusicVolume, not the instance's current volume. These fields are
                // shared with the song fades, so overlapping fades change each other's settings.
                _fadeVolume = MusicVolume;
                _fadename = name;
                _fadestop = stop;
                _fadepause = pause;

                fadeOutMusicAnimation.Start(fadeTime, -1);
            }
        }

        /// <summary>
        /// Pauses a music with a given id from the manager.
        /// </summary>
        /// <param name="name">
        /// Id of the sound
        /// </param>
        public void PauseMusic(string name)
		{
			if (MusicOn)
			{
                SoundEffectInstance music;
                if (musicBank.TryGetValue(name, out music))
                {
                    if (music.State == SoundState.Playing)
                    {
                        music.Pause();
                    }
                }
			}
		}

        /// <summary>
        /// Resume a music with a given id from the manager.
        /// </summary>
        /// <param name="name">
        /// Id of the sound
        /// </param>
        public void ResumeMusic(string name)
        {
            if (MusicOn)
            {
                SoundEffectInstance music;
                if (musicBank.TryGetValue(name, out music))
                {
                    if (music.State == SoundState.Paused)
                    {
                        music.Resume();
                    }
                }
            }
        }

        /// <summary>
        /// Pauses the current song... 
        /// </summary>
        public void PauseSong()
		{
			if (musicOn && (MediaPlayer.State == MediaState.Playing))
			{
                MediaPlayer.Pause();
			}
		}

        /// <summary>
        /// Resume the current song... 
        /// </summary>
        public void ResumeSong()
        {
            if (musicOn && (MediaPlayer.State == MediaState.Paused))
            {
                MediaPlayer.Resume();
            }
        }


        public void ResumeSongFadeIn(TimeSpan fadeTime)
        {
            // Only for a song paused by a fade-out; a plain PauseSong leaves _fadedOut false.
            if (musicOn && (MediaPlayer.State == MediaState.Paused) && _fadedOut)
            {
                MediaPlayer.Resume();
                FadeInSong(fadeTime);
            }
        }


        #endregion

        #region MessageBox
        /// <summary>
        /// Checks if the user is playing music... the OS already has music playing... 
        /// </summary>
        /// <returns>
        /// If true the user was asked if he wants to use the XNA SoundEngine
        /// If false it is OK to use XNA SoundEngine 
        /// </returns>
        private bool CheckUserPlayingMusic()
        {
            var choices = new List<string>();
            choices.Add(MultiLanguageSupport.GetLocalizedString("dialog_buttonYes"));
            choices.Add(MultiLanguageSupport.GetLocalizedString("dialog_buttonNo"));

            // GameHasControl is false when other media is playing. The user is then asked, and
            // true means the answer is pending.
            bool canPlay = !MediaPlayer.GameHasControl;
            userRequest = false;
            if (canPlay)
            {
                // Default button index 1 is the second choice, "No".
                Guide.BeginShowMessageBox(MultiLanguageSupport.GetLocalizedString("dialog_titel"), 
                                          MultiLanguageSupport.GetLocalizedString("dialog_query"), 
                                          choices, 1, 
                                          MessageBoxIcon.Alert, 
                                          MessageCallback, null);

                userRequest = true;
            }

            return canPlay;
        }

        /// <summary>
        /// Message call back called by the XNA Framework when the MessageBox was handled..
        /// </summary>
        /// <param name="r">
        /// A <see cref="IAsyncResult"/>
        /// </param>
        protected void MessageCallback(IAsyncResult r)
        {
            // null (dialog dismissed) or any choice other than the first ("Yes") switches music
            // off.
            int? choice = Guide.EndShowMessageBox(r);
            if ((choice == 0))
            {
                musicOn = true;
                try
                {
                    ResumePlayQueue();
                }
                catch
                {
                    musicOn = false;
                    PausePlayQueue();
                }
            }
            else
            {
                musicOn = false;
            }

            GameSettings.MusicOn = musicOn;
            userRequest = false;
        }

        /// <summary>
        /// Use the value against the global setting... 
        /// </summary>
        /// <param name="value">
        /// If false the sound/music is swicthed off globally..
        /// </param>
        public void SwitchMusic( bool value )
        {
            // Like the MusicOn setter, but without the change check and without saving to
            // GameSettings.
            if (!value)
            {
                musicOn = false;
                PausePlayQueue();
            }
            else
            {
                if (!CheckUserPlayingMusic())
                {
                    // Resume play queue //
                    try
                    {
                        musicOn = value;
                        ResumePlayQueue();
                    }
                    catch
                    {
                        musicOn = false;
                        PausePlayQueue();
                    }
                }
            }
        }

        #endregion

        #region Sound Object Maintenance

        private volatile List<String> deleteList = new List<string>();
        private TimeBasedAnimation fadeOutAnimation = new TimeBasedAnimation();
        private TimeBasedAnimation fadeInAnimation = new TimeBasedAnimation();
        private TimeBasedAnimation fadeOutMusicAnimation = new TimeBasedAnimation();
		private string _fadename = "";

        // Fade state
        private float _fadeValue;
        private float _fadeVolume;
        private bool _fadestop;
        private bool _fadepause;
        private bool _fadedOut;

        /// <summary>
        /// Updates the sound and music objects, usually called by the MainGame
        /// </summary>
        /// <param name="gameTime">GameTime instance.</param>
        public void UpdateSoundObjects(GameTime gameTime)
        {

            // Skipped while unloading; LoadContent clears the flag.
            if (unloading)
            {
                return;
            }

            // Check cached sounds..
            for (int ii = cache.Count - 1; ii >= 0; ii--)
            {
                SoundEffectInstance sound = cache[ii];
                if (sound.IsDisposed)
                {
                    cache.RemoveAt(ii);
                }
                else
                {
                    // For a stopped instance, the callback is notified first, then its entry is
                    // removed, then the instance is disposed. If Notify throws, the entry and
                    // instance stay and are notified again on the next update.
                    if (sound.State == SoundState.Stopped)
                    {
                        SoundCallbackItem callback = null;
                        if (callbacks.TryGetValue(sound, out callback))
                        {
                            callback?.Notify();
                            callbacks.Remove(sound);
                        }

                        if (!sound.IsDisposed)
                            sound.Dispose();
                        sound = null;
                        cache.RemoveAt(ii);
                    }
                }
            }

            //
            // Music fades!
            //
			deleteList.Clear();

			if (fadeOutAnimation.Enabled)
			{
				fadeOutAnimation.Update(gameTime);
				// The fade has ended: stop or pause as requested. A partial fade keeps playing at
				// the reduced volume.
				if (!fadeOutAnimation.Enabled)
				{
					if (_fadestop)
					{
						StopSong();
					}
					else
					{
						if (_fadepause)
						{
							MediaPlayer.Pause();
						}
					}
				}
				else
				{
                    // Same curve as in the FadeOutSong example, driven by the animation's
                    // Position.
                    if (_fadeValue != 0)
                    {
                        MediaPlayer.Volume = _fadeVolume - _fadeValue + (_fadeValue * fadeOutAnimation.Position);
                    }
                    else
                    {

                        MediaPlayer.Volume = _fadeVolume * fadeOutAnimation.Position;
                    }
				}
			}

            if (fadeOutMusicAnimation.Enabled)
            {
                fadeOutMusicAnimation.Update(gameTime);
                if (!fadeOutMusicAnimation.Enabled)
                {
                    if (_fadestop)
                    {
                        StopMusic(_fadename);
                    }
                    else
                    {
                        if (_fadepause)
                        {
                            PauseMusic(_fadename);
                        }
                    }

                    // The saved volume is restored at the end so a later Play or Resume is not
                    // silent. force is needed because the instance may now be stopped or paused.
                    AdjustMusicVolume(_fadename, _fadeVolume, true);
                }
                else
                {
                    AdjustMusicVolume(_fadename, _fadeVolume * fadeOutMusicAnimation.Position, false);
                }
            }

            if (fadeInAnimation.Enabled)
            {
                fadeInAnimation.Update(gameTime);
                if (fadeInAnimation.Enabled)
                {
                    if (_fadeValue != 0)
                    {
                        MediaPlayer.Volume = _fadeVolume - _fadeValue + (_fadeValue * fadeInAnimation.Position);
                    }
                    else
                    {
                        MediaPlayer.Volume = _fadeVolume * fadeInAnimation.Position;
                    }
                }
                else
                {
                    // Reset so a later full FadeOutSong, which leaves _fadeValue untouched, uses
                    // the plain _fadeVolume * Position curve.
                    _fadeValue = 0;
                }
            }
        }
        #endregion

        #region CORE

        /// <summary>
        /// Loads the core content...
        /// </summary>
        /// <param name="content"></param>
        /// <param name="direct"></param>
        internal void LoadCoreContent(ContentManager content, bool direct)
        {
        }

        #endregion

        /// <summary>
        /// Safe inner to play sound and retry.
        /// This is mostly for the SONY devices that sometimes throw too many instances exceptions..
        /// </summary>
        /// <param name="sound"></param>
        /// <returns></returns>
        protected bool SafePlaySound(SoundEffectInstance sound)
        {
            // Plays at the instance's current volume. Any exception gives false, and callers then
            // dispose the instance.
            try
            {
                sound.Play();
                return true;
            }
            catch { }

            return false;
        }

        protected bool SafePlaySound(SoundEffectInstance sound, bool music)
        {
            try
            {
                // Volume is set inside the try, so an exception from setting it also gives false.
                sound.Volume = (music ? MusicVolume : SoundVolume);
                sound.Play();
                return true;
            }
            catch { }

            return false;
        }

        protected bool SafePlaySound(SoundEffectInstance sound, bool music, float volume)
        {
            try
            {
                sound.Volume = (music ? MusicVolume : SoundVolume);
                // Example: MusicVolume 0.2 and volume 0.5 give 0.1.
                sound.Volume *= volume;
                sound.Play();
                return true;
            }
            catch { }

            return false;
        }
    }
}
