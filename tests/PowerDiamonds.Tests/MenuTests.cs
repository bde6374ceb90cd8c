/*
 * Tests the settings menu by building a MainMenuDialog against a proxy widget manager, then
 * driving its buttons and its sound manager through reflection. xUnit makes a new class instance
 * for each test, and the constructor calls PlayerAccount.ReleaseInstance before building the
 * dialog, so each test starts with a fresh account. The helpers read private dialog fields, call a
 * button's private DoClick, start sound through GameFixture before loading content, and look up a
 * SoundEffectInstance in one of the SoundManager's private banks. GameSettings is static, so tests
 * that switch sound or music off set it back on at the end.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.Info;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Localization;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Sound;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI2;
using RENNONEX.Menu;
using Xunit;

namespace PowerDiamonds.Tests
{
    /// <summary>
    /// The settings menu (MainMenuDialog) as the settings button opens it. It reads the account and the settings, and
    /// plays sounds, which a Game disposed by a parallel test would shut down, so it runs alone. Its manager answers only
    /// what the menu asks: the screen and the sounds.
    /// </summary>
    [CollectionDefinition("Menu", DisableParallelization = true)]
    public class MenuCollection
    {
    }

    [Collection("Menu")]
    public class MenuTests
    {
        /// <summary>
        /// Implements IWidgetManager by matching the method name: only the SoundManager and
        /// ScreenRect getters return a value, and every other call returns null.
        /// </summary>
        public class Manager : DispatchProxy
        {
            /// <summary>
            /// Each proxy, and so each test, gets its own SoundManager, so loaded sounds and on/off
            /// flags do not carry over between tests.
            /// </summary>
            internal ISoundManager Sound = new SoundManager();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                // A property read reaches Invoke as its getter method, named get_ followed by the
                // property name, so the match is on that accessor name.
                if (method.Name == "get_SoundManager")
                    return Sound;
                if (method.Name == "get_ScreenRect")
                    return SpriteBatchExtension.ScreenRect;
                return null;
            }
        }

        /// <summary>
        /// DispatchProxy.Create returns an object typed as IWidgetManager whose every member call
        /// is routed to Manager.Invoke.
        /// </summary>
        IWidgetManager manager = DispatchProxy.Create<IWidgetManager, Manager>();
        MainMenuDialog menu;

        public MenuTests()
        {
            // Without this, the dialog and the PlayerAccount.Instance reads below could see an
            // account changed by an earlier test, such as Trial set to false.
            PlayerAccount.ReleaseInstance();
            menu = new MainMenuDialog(manager, null);
        }

        T Field<T>(string name)
        {
            // GetField returns null for an unknown or misspelled name, so a wrong name fails here
            // with a NullReferenceException rather than an assertion.
            return (T)typeof(MainMenuDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
        }

        void Click(string button)
        {
            // Calls the private DoClick on the named button field, so the click's effect runs
            // without any input handling or hit testing.
            typeof(MainMenuButton).GetMethod("DoClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Field<MainMenuButton>(button), null);
        }

        ContentManager Content()
        {
            GameFixture.StartSound();
            // An empty service container is enough here; asset names are resolved under the
            // Content folder.
            return new ContentManager(new GameServiceContainer(), "Content");
        }

        SoundEffectInstance Instance(string bank, string name)
        {
            // bank is the private field name, soundBank or musicBank; the dictionary indexer
            // throws KeyNotFoundException if nothing was loaded under that name.
            object sounds = typeof(SoundManager).GetField(bank, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager.SoundManager);
            return ((Dictionary<string, SoundEffectInstance>)sounds)[name];
        }

        [Fact]
        public void ASoundLoadedFromAFolderUnderANewNameLoopsUntilStoppedWithTheSoundOff()
        {
            GameSettings.SoundOn = true;
            manager.SoundManager.SoundOn = true;
            menu.Show();
            // The asset is stored under the key reelstop1, and that key is what PlaySound,
            // StopSound and Instance all use.
            manager.SoundManager.LoadSoundAs(Content(), "Games/Fruits/Sounds/reelstop", "reelstop1");
            manager.SoundManager.PlaySound("reelstop1", true);
            Assert.Equal(SoundState.Playing, Instance("soundBank", "reelstop1").State);

            Click("btnSound");
            // The stop comes after the sound button has switched sound off, and the instance must
            // still end up Stopped.
            manager.SoundManager.StopSound("reelstop1");

            Assert.Equal(SoundState.Stopped, Instance("soundBank", "reelstop1").State);
            GameSettings.SoundOn = true;
        }

        [Fact]
        public void SwitchingTheMusicOffPausesTheMusicLoopAndOnResumesIt()
        {
            SoundManager sound = (SoundManager)manager.SoundManager;
            // The cast reaches SwitchMusic, LoadMusic and PlayMusicLoop on the concrete
            // SoundManager, which the test calls directly.
            sound.SwitchMusic(true);
            sound.LoadMusic(Content(), "Games/Fruits/Sounds/reelrun");
            sound.PlayMusicLoop("reelrun");
            Assert.Equal(SoundState.Playing, Instance("musicBank", "reelrun").State);

            // Switching off must pause rather than stop, so switching back on resumes the same
            // instance in musicBank.
            sound.SwitchMusic(false);
            Assert.Equal(SoundState.Paused, Instance("musicBank", "reelrun").State);
            sound.SwitchMusic(true);
            Assert.Equal(SoundState.Playing, Instance("musicBank", "reelrun").State);
        }

        [Fact]
        public void SoundAndMusicButtonsSwitchTheSoundManagerAndTheirCaptions()
        {
            GameSettings.SoundOn = true;
            GameSettings.MusicOn = true;
            manager.SoundManager.SoundOn = true;
            // The settings are set before Show so that both captions start in the "on" state.
            menu.Show();
            Assert.Equal(MultiLanguageSupport.GetLocalizedString("menu_sound_on"), Field<MainMenuButton>("btnSound").Caption);
            Assert.Equal(MultiLanguageSupport.GetLocalizedString("menu_music_on"), Field<MainMenuButton>("btnMusic").Caption);

            // Each click must flip both the static GameSettings flag and the SoundManager flag,
            // and change the caption; all of these are checked below.
            Click("btnSound");
            Click("btnMusic");

            Assert.False(GameSettings.SoundOn);
            Assert.False(GameSettings.MusicOn);
            Assert.False(manager.SoundManager.SoundOn);
            Assert.False(manager.SoundManager.MusicOn);
            Assert.Equal(MultiLanguageSupport.GetLocalizedString("menu_sound_off"), Field<MainMenuButton>("btnSound").Caption);
            Assert.Equal(MultiLanguageSupport.GetLocalizedString("menu_music_off"), Field<MainMenuButton>("btnMusic").Caption);
            GameSettings.SoundOn = true;
            GameSettings.MusicOn = true;
        }

        [Fact]
        public void NewGameOnlyOutsideTheTrialAndTheFullVersionStaysUnpaid()
        {
            menu.Show();
            // A fresh account is in trial, where New Game is hidden and Full version is shown.
            Assert.False(Field<MainMenuButton>("btnNewGame").Visible);
            Assert.True(Field<MainMenuButton>("btnFullversion").Visible);

            // The click must not complete a purchase here: Trial stays true and textPurchased
            // stays hidden.
            Click("btnFullversion");
            Assert.True(PlayerAccount.Instance.Trial);
            Assert.False(Field<SimpleText>("textPurchased").Visible);

            PlayerAccount.Instance.Trial = false;
            // Show is called again so that the buttons reflect the changed account.
            menu.Show();
            Assert.True(Field<MainMenuButton>("btnNewGame").Visible);
            Assert.False(Field<MainMenuButton>("btnFullversion").Visible);
        }

        [Fact]
        public void InTheTrialWithoutNetworkTheMenuAsksForInternet()
        {
            menu.Show();
            // The expected values depend on the machine's network: offline, textExpired is shown
            // and the menu cannot close; online, the text is hidden and the menu can close.
            Assert.Equal(!DeviceInfo.IsOnline, Field<SimpleText>("textExpired").Visible);
            Assert.Equal(DeviceInfo.IsOnline, menu.CanClose);

            PlayerAccount.Instance.Trial = false;
            menu.Show();
            // Outside the trial the menu can close whatever the network state.
            Assert.True(menu.CanClose);
        }
    }
}
