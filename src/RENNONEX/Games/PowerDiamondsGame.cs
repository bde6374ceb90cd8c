using System.Security.Cryptography;

using RENNONEX.Core;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Logic;
using RENNONEX.Core.UI;
using RENNONEX.Core.Tournament;
using RENNONEX.Core.Localization;

using PowerDiamonds.GameScreens;

#if PLATFORM_ANDROID
using Android.Util;
using Com.Google.Android.Gms.Ads;
#elif PLATFORM_IOS
using UIKit;
using Foundation;
using CoreAnimation;
using CoreGraphics;
using PowerDiamonds.Logic;
#endif

namespace RENNONEX.Games
{
    class PowerDiamondsGame : MultiGame
    {
        protected override string ContentName
        {
            get
            {
                return "Content";
            }
        }

        /// <summary>
        /// Gets the game ID.
        /// </summary>
        /// <returns></returns>
        public override string GameID()
        {
            return "";
        }

        /// <summary>
        /// Does the sound manager loading.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RENNONEX.Core.Interfaces.SoundManagerLoadingArgs"/> instance containing the event data.</param>
        protected override void DoSoundManagerLoading(object sender, SoundManagerLoadingArgs e)
        {
            if (!e.LoadDirect)
            {
                ContentManager defaultContent = widgetManager.ContentByName("default");

                e.SoundManager.LoadMusic(defaultContent, "Games/Fruits/Sounds/reelrun");
                e.SoundManager.LoadMusic(defaultContent, "Core/Sounds/stop");

                e.SoundManager.LoadSound(defaultContent, "Games/Fruits/Sounds/reelstop");
                e.SoundManager.LoadSoundAs(defaultContent, "Games/Fruits/Sounds/reelstop", "reelstop1");
                e.SoundManager.LoadSoundAs(defaultContent, "Games/Fruits/Sounds/reelstop", "reelstop2");
                e.SoundManager.LoadSoundAs(defaultContent, "Games/Fruits/Sounds/reelstop", "reelstop3");
                e.SoundManager.LoadSoundAs(defaultContent, "Games/Fruits/Sounds/reelstop", "reelstop4");

                e.SoundManager.LoadSound(defaultContent, "Core/Sounds/changebet");
                e.SoundManager.LoadSound(defaultContent, "Core/Sounds/collect2");
                e.SoundManager.LoadSound(defaultContent, "Core/Sounds/cash");
                e.SoundManager.LoadSound(defaultContent, "Core/Sounds/click");

                e.SoundManager.LoadSound(defaultContent, "Core/Sounds/buttonAutoPlayOn");
                e.SoundManager.LoadSound(defaultContent, "Core/Sounds/buttonAutoPlayOff");
                e.SoundManager.LoadSound(defaultContent, "Core/Sounds/Click");
            }
        }

        /// <summary>
        /// Does the initialize multi language support.
        /// </summary>
        protected override void DoInitializeMultiLanguageSupport()
        {
            // CommonGameScreen
            MultiLanguageSupport.AddLocalizedString("en", "autostart_on", "AUTOSPIN ACTIVATED");
            MultiLanguageSupport.AddLocalizedString("en", "autostart_off", "AUTOSPIN DEACTIVATED");
            MultiLanguageSupport.AddLocalizedString("en", "linepays", "Line {0} pays = {1}");
            MultiLanguageSupport.AddLocalizedString("en", "gamepays", "Game pays = {0} Credits");
            MultiLanguageSupport.AddLocalizedString("en", "status_gameover", "Game Over - Start new game");
            MultiLanguageSupport.AddLocalizedString("en", "status_gamble", "Game Over - Gamble or take win");
            MultiLanguageSupport.AddLocalizedString("en", "status_game", "Playing {0} lines at {1} credits per line");
            MultiLanguageSupport.AddLocalizedString("en", "status_win", "YOU WIN!");
            MultiLanguageSupport.AddLocalizedString("en", "status_luck", "GOOD LUCK!");
            MultiLanguageSupport.AddLocalizedString("en", "dialog_bonusgame", "RESPIN!");
            MultiLanguageSupport.AddLocalizedString("en", "dialog_carnival", "ONE MORE RESPIN!");

            // MainMenuDialog
            MultiLanguageSupport.AddLocalizedString("en", "menu_newgame", "NEW GAME");
            MultiLanguageSupport.AddLocalizedString("en", "menu_sound_on", "SOUND ON");
            MultiLanguageSupport.AddLocalizedString("en", "menu_sound_off", "SOUND OFF");
            MultiLanguageSupport.AddLocalizedString("en", "menu_music_on", "MUSIC ON");
            MultiLanguageSupport.AddLocalizedString("en", "menu_music_off", "MUSIC OFF");
            MultiLanguageSupport.AddLocalizedString("en", "menu_back", "BACK");
            MultiLanguageSupport.AddLocalizedString("en", "menu_fullversion", "FULL VERSION");
            MultiLanguageSupport.AddLocalizedString("en", "menu_purchase", "PURCHASE");
            MultiLanguageSupport.AddLocalizedString("en", "menu_purchase_complete", "THANK YOU!\nYou now own the full version.");
            MultiLanguageSupport.AddLocalizedString("en", "menu_expired", "YOUR TRIAL HAS EXPIRED\nPurchase the full version\nto go on playing.");
            MultiLanguageSupport.AddLocalizedString("en", "menu_offline", "NO INTERNET CONNECTION\nThe trial version needs the internet.\nPlease connect or purchase the full version.");
        }

        /// <summary>
        /// Creates the game screen.
        /// </summary>
        /// <returns></returns>
        protected override Widget CreateGameScreen()
        {
            return new GameScreen(Manager, null);
        }

        /// <summary>
        /// Does the init.
        /// </summary>
        protected override void DoInit()
        {
            widgetManager.CreateContent("winanimation", "Content");
            widgetManager.CreateContent("feature", "Content");
            widgetManager.CreateContent("ladder", "Content");
        }

        /// <summary>
        /// Does the save state.
        /// </summary>
        protected override void DoSaveState()
        {
            ((GameScreen)gameScreen).SaveState();
        }
    }
}
