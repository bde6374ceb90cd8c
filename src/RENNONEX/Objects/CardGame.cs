/*
 * Runs a red-or-black gamble on top of an earlier win: each hit moves stake and win one step up
 * the winValues ladder, hitting at the top step ends the game as won, and a miss ends it as lost.
 * StartGame deals from a shuffled CardFactory set and slides the board in. SelectCard resolves a
 * pick, and DoUpdate waits on named manager timers to start the next round or fire the after-game
 * events. Content is loaded on a pool thread through StartLoading and freed once the slide-out of
 * StopGame finishes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Localization;
using RENNONEX.Core;
using RENNONEX.Core.UI;
using RENNONEX.Core.UI2;
using RENNONEX.Core.RNG;
using RENNONEX.Core.SpriteBatchExt;
using System.Threading;
using RENNONEX.Logic;

namespace RENNONEX.Objects
{
    public class CardGame : Widget2
    {
        /// <summary>
        /// Number of gamblewinN music clips; PlayWinSound loads up to this index and UnLoadContent
        /// removes gamblewin1 to gamblewin11.
        /// </summary>
        private const int maxWinCount = 11;
        private CardFactory cards = new CardFactory();
        internal Texture2D textureBoard;
        internal Texture2D textureCard;
        internal Texture2D textureCardTiny;
        internal Texture2D textureButton;
        private Card nextCard;
        private CardsWidget previousCardsWidget;
        private CardShowAnimation cardAnimation;
        private CardSuspendAnimation cardSuspend;
        private List<Card> previousCards = new List<Card>();
        private List<Card> gameCards;
        private CardColorState colorState;

        private bool controlsEnabled = true;
        private SpriteFont fontScore;

        /// <summary>
        /// Chooses what DoDraw prints in the score fields: Normal shows stake and win, Lost shows
        /// GAME OVER, and any other state prints nothing there.
        /// </summary>
        private CardGameState gameState;

        private int winIndex;

        /// <summary>
        /// Starts at 1 in StartGame and is raised before each winning PlayWinSound, so the first
        /// hit plays gamblewin2.
        /// </summary>
        private int winCount;
        private bool gameover;
        private bool gameWon;
        private bool winAnimation;
        private int risikoEinsatz;
        private int risikoGewinn;
        private int punkte;

        private string[] text = new string[5];
        
        Widget2VerticalSlideTransition transition = new Widget2VerticalSlideTransition();

        public static volatile bool IsLoading = false;


        /// <summary>
        /// Asset names read by DoLoadContent; they must be set before StartLoading.
        /// </summary>
        public string TextureCards = "";
        public string TextureCardsTiny = "";
        public string TextureButton = "";
        public string TextureCardboard = "";


        public CardGame(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            // Registers a content manager under the name cardgame; ThreadLoading, PlayWinSound and
            // UnLoadContent fetch it by that name.
            manager.CreateContent("cardgame", "Content");

            // Child widgets get this game as parent and start hidden; StartGame shows and drives
            // them.
            previousCardsWidget = new CardsWidget(manager, this);
            previousCardsWidget.Visible = false;

            cardAnimation = new CardShowAnimation(manager, this);
            cardAnimation.Visible = false;
            cardAnimation.TopLeft = new Vector2(488, 111);

            cardSuspend = new CardSuspendAnimation(manager, this);
            cardSuspend.Visible = false;
            cardSuspend.TopLeft = new Vector2(488, 111);

            colorState = new CardColorState(manager, this);
            colorState.TopLeft = new Vector2(155, 200);
            colorState.Visible = false;

            // Named timers used by DoUpdate and SelectCard: pause between rounds, wait after a top
            // win (27 s), wait after a loss, particles, and the 3 s confetti cycle.
            manager.Timer.AddTimer("gamble_round", TimeSpan.FromSeconds(1.5));
            manager.Timer.AddTimer("gamble_gewonnen", TimeSpan.FromSeconds(22 + 5));
            manager.Timer.AddTimer("gamble_verloren", TimeSpan.FromSeconds(2.5));
            manager.Timer.AddTimer("gamble_particle", TimeSpan.FromSeconds(0.8f));
            manager.Timer.AddTimer("gamble_confetti", TimeSpan.FromSeconds(3));

            Width = 1187;
            Height = 630;
            ManualLoading = true;
        }

        /// <summary>
        /// Clears isLoaded and raises both loading flags before queuing ThreadLoading, so callers
        /// see the game as loading from the moment this returns.
        /// </summary>
        public void StartLoading()
        {
            IsLoading = true;
            manager.InGameLoading = true;
            isLoaded = false;
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadLoading));
        }

        protected void ThreadLoading(object stateInfo)
        {
            ManualLoadContent(manager.ContentByName("cardgame"));

            // The flags are cleared only after ManualLoadContent returns, so IsLoading false means
            // textures, font, sounds and texts are in place.
            isLoaded = true;
            manager.InGameLoading = false;
            IsLoading = false;
        }

        protected override void DoLoadContent(ContentManager content)
        {
            // Runs on the pool thread started by StartLoading; the asset names come from the
            // public Texture fields.
            textureBoard = content.Load<Texture2D>(TextureCardboard);
            textureCard = content.Load<Texture2D>(TextureCards);
            textureCardTiny = content.Load<Texture2D>(TextureCardsTiny);
            textureButton = content.Load<Texture2D>(TextureButton);

            fontScore = content.Load<SpriteFont>("Gamebar/fontMessage");

            manager.SoundManager.LoadSound(content, "Core/Sounds/CardGame/gamblesuspense");
            manager.SoundManager.LoadSound(content, "Core/Sounds/CardGame/gamblelost");
            manager.SoundManager.LoadSound(content, "Core/Sounds/overlayclose");
            manager.SoundManager.LoadSound(content, "Core/Sounds/overlayopen");

            InitText();
        }

        public override void UnLoadContent()
        {
            textureBoard = null;
            textureCard = null;
            textureCardTiny = null;
            textureButton = null;
            fontScore = null;

            // Sounds are removed by their short names, the last path segment of what DoLoadContent
            // loaded.
            manager.SoundManager.RemoveSound("gamblesuspense");
            manager.SoundManager.RemoveSound("gamblelost");
            manager.SoundManager.RemoveSound("overlayclose");
            manager.SoundManager.RemoveSound("overlayopen");

            // Removes every win clip PlayWinSound may have loaded, whichever round count was
            // reached.
            for (int i = 1; i <= maxWinCount; i++)
            {
                manager.SoundManager.RemoveMusic("gamblewin" + i);
            }

            manager.ContentByName("cardgame").Unload();
            GC.Collect();
            base.UnLoadContent();
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            // After the game ends only the matching end timer is watched: gamble_gewonnen (27 s)
            // leads to AfterWonGame, gamble_verloren (2.5 s) to AfterLoose.
            if (gameover)
            {
                if (gameWon) // the player won the game
                {
                    if (manager.Timer.CheckTimerState("gamble_gewonnen"))
                    {
                        DoAfterWonGame();
                    }
                }
                else // the player lost the game
                {
                    if (manager.Timer.CheckTimerState("gamble_verloren"))
                    {
                        DoAfterLoose();
                    }
                }
            }
            else
            {
                // gamble_round is started by SelectCard after a normal hit; when it reports, the
                // next round is set up by restarting the suspense animation, hiding the revealed
                // card and colour choice, drawing a new card into the row and re-enabling
                // controls.
                if (manager.Timer.CheckTimerState("gamble_round"))
                {
                    cardSuspend.Start();
                    cardAnimation.Visible = false;
                    colorState.UnSelect();
                    previousCardsWidget.ShowFirstCard = false;
                    AddCardToPrevious();
                    EnableControls();
                }
            }

            // StartConfettiAnimation only starts gamble_confetti again, so while gameWon holds the
            // confetti timer keeps restarting each time it fires.
            if (gameWon)
            {
                if (manager.Timer.CheckTimer("gamble_confetti"))
                {
                    StartConfettiAnimation();
                }
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            // Draws the board and then, per gameState, yellow texts centred at fixed offsets from
            // Position over the stake and win fields.
            fontScore.Spacing = 2;
            spriteBatch.Begin();
            try
            {
                spriteBatch.Draw(textureBoard, Position, color);

                switch (gameState)
                {
                    case CardGameState.Normal:
                        TextHelper.DrawText(spriteBatch, fontScore, risikoEinsatz.ToString(), Position + new Vector2(285,151), TextAlignment.taCenter,1f ,Color.Yellow);
                        TextHelper.DrawText(spriteBatch, fontScore, risikoGewinn.ToString(), Position + new Vector2(895, 151), TextAlignment.taCenter,1f, Color.Yellow);
                    break;
                    case CardGameState.Lost:
                        TextHelper.DrawText(spriteBatch, fontScore, "GAME", Position + new Vector2(285,151), TextAlignment.taCenter,1f ,Color.Yellow);
                        TextHelper.DrawText(spriteBatch, fontScore, "OVER", Position + new Vector2(895,151), TextAlignment.taCenter,1f ,Color.Yellow);
                        break;
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {                    
        }

        public override void AddedToManager()
        {
        }

        public override void RemovedFromManager()
        {
        }

        /// <summary>
        /// Once the slide-out started by StopGame completes, all game content is freed before the
        /// base handling runs.
        /// </summary>
        protected internal override void DoAfterOutTransition()
        {
            UnLoadContent();
            base.DoAfterOutTransition();
        }

        public void StartGame(int punkteGewinn)
        {
            // Top is placed at -620, almost the full 630 height above zero, before the
            // in-transition at the end runs.
            TopLeft = new Vector2(45, -620);

            gameState = CardGameState.Normal;

            gameover = false;
            gameWon = false;

            punkte = punkteGewinn;
            OldPunkteGewinn = punkte;

            // Six cards from the shuffled set fill the visible row and are removed from the deck,
            // and the front one becomes nextCard.
            cards.Shuffle();
            cards.Shuffle();
            gameCards = cards.GetCards();       // Kartenset holen
            previousCards.Clear();
            for (var i = 0; i < 6; i++)         // 6 Startkarten in "previousCards" geben
            {
                previousCards.Add(gameCards[i]);
            }
            gameCards.RemoveRange(0, 6);        // Die 6 Startkarten aus den Kartenset entfernen
            nextCard = previousCards[0];        // Test: Erste karte im "Bild" auch in "next" setzen
            previousCardsWidget.UpdateCards(previousCards); // StapelBild updaten
            previousCardsWidget.ShowFirstCard = false;

            previousCardsWidget.ShowCards(true);

            // The earlier win becomes the stake and the win is the first ladder step above it; for
            // example 100 points gives risikoGewinn 120 and winIndex 3.
            risikoEinsatz = punkteGewinn;
            risikoGewinn = SetWinValue(risikoEinsatz);

            cardAnimation.Visible = false;

            colorState.UnSelect();
            colorState.Visible = true;
            cardSuspend.Start();

            manager.SoundManager.PlaySoundNew("overlayopen");
            winCount = 1;
            EnableControls();

            gameState = CardGameState.Normal;

            transition.TransitionDirection = 1;
            transition.TransitionTime = TimeSpan.FromMilliseconds(300);
            transition.Widget = this;            
            ExecuteInTransition(transition);                         
        }

        public void StopGame()
        {
            // Stops music, the suspense loop and the particle and confetti timers, hands focus
            // back to the parent, then slides out; DoAfterOutTransition frees the content
            // afterwards.
            manager.SoundManager.StopSong();
            manager.SoundManager.StopSound("gamblesuspense");
            manager.Timer.StopTimer("gamble_particle");
            manager.Timer.StopTimer("gamble_confetti");
            manager.SoundManager.PlaySound("overlayclose", false);

            manager.FocusWidget(Parent);
            
            transition.TransitionDirection = -1;
            transition.TransitionTime = TimeSpan.FromMilliseconds(300);
            transition.Widget = this;            
            ExecuteOutTransition(transition);                                                  
        }

        /// <summary>
        /// Raised through the Do helpers below, each checking for subscribers first; AfterWonGame
        /// and AfterLoose come from DoUpdate once the end timers fire.
        /// </summary>
        public event EventHandler OnWinRound;
        public event EventHandler OnLoose;
        public event EventHandler AfterLoose;
        public event EventHandler OnWonGame;
        public event EventHandler AfterWonGame;
        public event EventHandler OnExitGame;

        public int Punkte
        {
            get { return punkte; }
        }

        public int Einsatz
        {
            get { return risikoEinsatz; }
        }

        public int Gewinn
        {
            get { return risikoGewinn; }
        }

        /// <summary>
        /// True while the game runs or after a top win, and only while controls are enabled, which
        /// SelectCard turns off until the next round or a top win.
        /// </summary>
        public bool CanCollect
        {
            get { return (!gameover || gameWon) && controlsEnabled; }
        }

        public bool CanSelect
        {
            get { return !gameover && controlsEnabled; }
        }

        public bool WinAnimation
        {
            get { return winAnimation; }
        }

        public float OldPunkteGewinn
        {
            get;
            set;
        }

        public bool GameWon
        {
            get { return gameWon; }
        }

        public bool GameOver
        {
            get { return gameover; }
        }

        public void Select(CardColor color)
        {
            colorState.Select(color);
            SelectCard(color);
        }

        /// <summary>
        /// Picks a colour at random: Rot when CasinoRNG.GetNumber(0, 100) returns more than 50,
        /// Schwarz otherwise.
        /// </summary>
        public void Select()
        {            
            var color = CasinoRNG.GetNumber(0, 100) > 50 ? CardColor.Rot : CardColor.Schwarz;
            Select(color);
        }

        protected void DoOnWinRound()
        {
            if (OnWinRound != null)
            {
                OnWinRound(this, EventArgs.Empty);
            }
        }

        protected void DoOnLoose()
        {
            if (OnLoose != null)
            {
                OnLoose(this, EventArgs.Empty);
            }
        }

        protected void DoOnWonGame()
        {
            if (OnWonGame != null)
            {
                OnWonGame(this, EventArgs.Empty);
            }
        }

        protected void DoOnExitGame()
        {
            if (OnExitGame != null)
            {
                OnExitGame(this, EventArgs.Empty);
            }                   
        }

        protected void DoAfterWonGame()
        {
            if (AfterWonGame != null)
            {
                AfterWonGame(this, EventArgs.Empty);
            }
        }

        protected void DoAfterLoose()
        {
            if (AfterLoose != null)
            {
                AfterLoose(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shifts the row by one: the oldest card drops off the end and the next deck card goes to
        /// the front as nextCard, so the row keeps six cards and the deck shrinks by one per round.
        /// </summary>
        internal void AddCardToPrevious()
        {
            previousCards.RemoveAt(previousCards.Count - 1);         // letzte Karte weg
            previousCards.Insert(0, gameCards[0]);                     // neue Karte vorne rein
            gameCards.RemoveAt(0);                                             // Karte aus dem Kartenset entfernen
            nextCard = previousCards[0];                                       // next Karte wird ausgespielt
            previousCardsWidget.UpdateCards(previousCards);             // Karten updaten
        }

        protected void SelectCard(CardColor color)
        {
            // Controls stay off until the next round in DoUpdate, except on a top win, which
            // re-enables them so the win can be collected.
            DisableControls();

            // Hardcoded Gewinnfunktion, wenn der Wert um 14000 ist und es einen Treffer gibt
            if (color == nextCard.Color) // Treffer
            {
                // On a hit at the top step the front card is replaced by a new Card whose CardType
                // comes from CasinoRNG.GetNumberRange(2, 4) for Rot or (4, 6) otherwise, and
                // nextCard is set to it before won is decided.
                if (risikoGewinn >= 14000)
                {
                    if (color == CardColor.Rot)
                        previousCards[0] = new Card((CardType)(CasinoRNG.GetNumberRange(2, 4)));     // rote Zahl
                    else
                        previousCards[0] = new Card((CardType)(CasinoRNG.GetNumberRange(4, 6)));     // schwarze Zahl

                    previousCardsWidget.UpdateCards(previousCards);             // Karten updaten
                    nextCard = previousCards[0];                                       // next Karte wird ausgespielt
                }
            }
            // end gewinnfunktion

            bool won = (nextCard.Color == color);

            // A hit at a win of 14000 or more, the last winValues entry, ends the game as won:
            // punkte takes the full win, the 27 s timer and confetti start, and OnWinRound and
            // then OnWonGame fire. Lower hits only play the next win clip.
            if (won)
            {
                winCount++;

                if (risikoGewinn >= 14000)
                {
                    gameover = true;
                    gameWon = true;
                    manager.Timer.StartTimer("gamble_gewonnen");
                    winAnimation = true;
                    manager.SoundManager.PlaySong("gamblewintop", false, 1f);
                    StartConfettiAnimation();
                    gameState = CardGameState.Won;
                    punkte = risikoGewinn;
                    EnableControls();
                    DoOnWinRound();
                }
                else
                {
                    PlayWinSound();
                }
            }
            else
            {
                // A miss sets the Lost state, which makes DoDraw show GAME OVER.
                manager.SoundManager.PlaySoundNew("gamblelost");
                gameState = CardGameState.Lost;
            }

            cardSuspend.Stop();
            cardAnimation.Start(nextCard);
            previousCardsWidget.ShowFirstCard = true;
            // Runs before gameover is set for a loss, so a miss still zeroes punkte here; after a
            // top win gameover is already true and punkte keeps risikoGewinn.
            UpdatePunkte(won);

            // A normal hit queues the next round through gamble_round; a miss ends the game and
            // starts gamble_verloren, after which DoUpdate fires AfterLoose.
            if (gameover == false)
            {
                if (won == true)
                {
                    manager.Timer.StartTimer("gamble_round");
                    DoOnWinRound();
                }
                else
                {
                    gameover = true;
                    manager.Timer.StartTimer("gamble_verloren");
                    DoOnLoose();
                }
            }
            else
            {
                if (won == true)
                {
                    DoOnWonGame();
                }
            }
        }

        protected void EnableControls()
        {
            controlsEnabled = true;
        }

        protected void DisableControls()
        {
            controlsEnabled = false;
        }

        /// <summary>
        /// Moves one ladder step after a hit: the stake becomes the value at winIndex, which equals
        /// the old risikoGewinn, and the win becomes the next value; for example winIndex 3 gives
        /// stake 120, win 240 and punkte 120.
        /// </summary>
        protected void UpdatePunkte(bool won)
        {
            if (gameover == false)
            {
                if (won == true)
                {
                    risikoEinsatz = winValues[winIndex];
                    risikoGewinn = NextWinValue();
                    punkte = risikoEinsatz;
                }
                else
                    punkte = 0;
            }
        }

        /// <summary>
        /// Clips gamblewin2 to gamblewin11 are loaded into the cardgame content when reached and
        /// played once; beyond 11 wins the last clip is played again.
        /// </summary>
        protected void PlayWinSound()
        {
            if (winCount <= maxWinCount)
            {
                manager.SoundManager.LoadMusic(manager.ContentByName("cardgame"), "Core/Sounds/CardGame/gamblewin" + winCount.ToString());
                manager.SoundManager.PlayMusic("gamblewin" + winCount, false);
            }
            else
            {
                manager.SoundManager.PlayMusic("gamblewin11", false);
            }
        }

        /// <summary>
        /// Fills text with five localized strings looked up by key; DoLoadContent calls it last.
        /// </summary>
        protected void InitText()
        {
            text[0] = MultiLanguageSupport.GetLocalizedString("cardgame_betrag");
            text[1] = MultiLanguageSupport.GetLocalizedString("cardgame_gewinn");
            text[2] = MultiLanguageSupport.GetLocalizedString("cardgame_verloren");
            text[3] = MultiLanguageSupport.GetLocalizedString("cardgame_gewonnen");
            text[4] = MultiLanguageSupport.GetLocalizedString("cardgame_karten");
        }


        /// <summary>
        /// Point ladder for stake and win; its last entry, 14000, is the threshold SelectCard
        /// treats as a top win.
        /// </summary>
        private int[] winValues = new int[13] { 15, 30, 60, 120, 240, 400, 800, 1200, 2000, 3200, 5200, 8400, 14000 };

        /// <summary>
        /// setzt den Gewinn Wert
        /// </summary>
        protected int SetWinValue(int punkte)
        {
            // für alle Gewinnwerte
            for (int i = winValues.GetLowerBound(0); i <= winValues.GetUpperBound(0); i++)
            {
                // prüfen, ob der Gewinn kleiner dem WinWert ist
                if (winValues[i] > punkte)
                {
                    // IndexZeiger auf aktuellen Wert 
                    winIndex = i;
                    // neuen Gewinnwert zurück
                    return winValues[i];
                }
            }
            // das geht nur, wenn schon das Maximum gegeben wurde 
            // dann Minimum zurück geben und Index zeigt auf das Minimum
            winIndex = 0;
            // Only reached when punkte is 14000 or more, so no higher step exists and the win is 0
            // with winIndex reset to 0; otherwise the loop returns the first value strictly above
            // punkte, e.g. 15 gives 30 at index 1.
            return 0;
        }

        /// <summary>
        /// Advances winIndex; past the last entry it wraps to 0 and returns 0, so a win of 0 marks
        /// the end of the ladder.
        /// </summary>
        protected int NextWinValue()
        {
            winIndex++;
            if (winIndex >= winValues.GetLowerBound(0) && winIndex <= winValues.GetUpperBound(0))
                return winValues[winIndex];
            else
            {
                winIndex = 0;
                return 0;
            }
        }

        protected void StartConfettiAnimation()
        {
            manager.Timer.StartTimer("gamble_confetti");
        }
    }
}
