/*
 * Supplies the game-specific pieces that MultiGame asks for: the content root name, an empty game
 * ID, the sounds and English strings to register, the screen widget to show and the extra content
 * to create. Sound loading only runs when the loading arguments do not ask for direct loading, and
 * every sound there comes from the content registered as "default". Saving state is handed to the
 * GameScreen that CreateGameScreen builds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using RENNONEX.Core;
using RENNONEX.Core.Logic;
using RENNONEX.Games;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Localization;

using SevensUp.Objects;
using SevensUp.GameScreens;

namespace RENNONEX.Games {
	/// <summary>
	/// Slot game.
	/// </summary>
	internal class SevensUpGame : MultiGame {
		#region implemented abstract members of Game
    
		protected override string ContentName { 
			get { return "Content"; }
		}

		public override string GameID () {
			return "";
		}

		protected override void DoSoundManagerLoading (object sender, RENNONEX.Core.Interfaces.SoundManagerLoadingArgs e){
			if (!e.LoadDirect) {
				ContentManager cm = widgetManager.ContentByName ("default");
				e.SoundManager.LoadMusic (cm, "Games/Fruits/Sounds/reelrun");
				e.SoundManager.LoadSound (cm, "Games/Fruits/Sounds/reelstop");
                // The same reelstop asset is registered again under four extra names, reelstop1 to
                // reelstop4, so five sound names share one file.
                e.SoundManager.LoadSoundAs (cm, "Games/Fruits/Sounds/reelstop", "reelstop1");
                e.SoundManager.LoadSoundAs (cm, "Games/Fruits/Sounds/reelstop", "reelstop2");
                e.SoundManager.LoadSoundAs (cm, "Games/Fruits/Sounds/reelstop", "reelstop3");
                e.SoundManager.LoadSoundAs (cm, "Games/Fruits/Sounds/reelstop", "reelstop4");
				e.SoundManager.LoadSound (cm, "Core/Sounds/changebet");
				e.SoundManager.LoadSound (cm, "Core/Sounds/collect2");

                e.SoundManager.LoadSound (cm, "Core/Sounds/cash");
                e.SoundManager.LoadSound (cm, "Core/Sounds/click");

                e.SoundManager.LoadSound (cm, "Core/Sounds/buttonAutoPlayOn");
                e.SoundManager.LoadSound (cm, "Core/Sounds/buttonAutoPlayOff");
                e.SoundManager.LoadSound (cm, "Core/Sounds/Click");
			}
		}
        
		protected override void DoInitializeMultiLanguageSupport () {
			MultiLanguageSupport.AddLocalizedString ("en", "autostart_on", "AUTOSPIN ACTIVATED");
			MultiLanguageSupport.AddLocalizedString ("en", "autostart_off", "AUTOSPIN DEACTIVATED");

			// The {0} and {1} placeholders are format slots, so callers must pass two arguments;
			// gamepays needs one and status_game needs two.
			MultiLanguageSupport.AddLocalizedString ("en", "linepays", "Line {0} pays = {1}");
			MultiLanguageSupport.AddLocalizedString ("en", "gamepays", "Game pays = {0} Credits");

			MultiLanguageSupport.AddLocalizedString ("en", "status_gameover", "Game Over - Start new game");
			MultiLanguageSupport.AddLocalizedString ("en", "status_gamble", "Game Over - Gamble or take win");
			MultiLanguageSupport.AddLocalizedString ("en", "status_game", "Playing {0} lines at {1} credits per line");
			MultiLanguageSupport.AddLocalizedString ("en", "status_win", "YOU WIN!");
			MultiLanguageSupport.AddLocalizedString ("en", "status_luck", "GOOD LUCK!");
		}
        
		protected override Widget CreateGameScreen (){
			return new GameScreen (Manager, null);
		}

		protected override void DoInit(){
			// Each of the three named content entries gets the same "Content" argument that
			// ContentName returns.
			widgetManager.CreateContent("winanimation", "Content");
			widgetManager.CreateContent("feature", "Content");
			widgetManager.CreateContent("ladder", "Content"); 
		}

		/// <summary>
		/// The cast assumes gameScreen holds the widget made by CreateGameScreen; if it held
		/// another type, this would throw InvalidCastException.
		/// </summary>
		protected override void DoSaveState () {
			((GameScreen)gameScreen).SaveState ();
		}

		#endregion
	}
	
}
