/*
 * Card-gamble pieces for a CardGame parent. Card holds only a suit type and derives red or black
 * from it, and CardFactory builds and shuffles a list of 52 such cards. The widgets cut frames
 * from CardGame textures: cards come from a strip six frames wide, and the colour buttons from
 * four rows. CardShowAnimation flips one card by narrowing and widening its drawn width,
 * CardSuspendAnimation blinks between red and black while playing a sound, and CardColorState
 * turns a tap on one of two buttons into a colour choice passed to CardGame. Each widget's parent
 * must be a CardGame, since they cast it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Widgets;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.Timer;
using RENNONEX.Core.RNG;
using RENNONEX.Core.Logic;
using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Games;

namespace RENNONEX.Objects
{
    /// <summary>
    /// Typ för kort
    /// </summary>
    public class Card
    {
        public CardType Type { get; set; }

        /// <summary>
        /// Färg för kort
        /// </summary>
        public CardColor Color
        {
            // Only Herz and Karo count as red; every other type, including any value outside the
            // four suits, is Schwarz.
            get { return Type == CardType.Herz || Type == CardType.Karo ? CardColor.Rot : CardColor.Schwarz; }
        }
        /// <summary>
        /// Ny instans
        /// </summary>
        /// <param name="cardType"></param>
        public Card(CardType cardType)
        {
            Type = cardType;
        }

        /// <summary>
        /// Invert swaps each suit for one of the opposite colour: Herz and Pick trade places, as do
        /// Karo and Kreuz. Types outside these four are left unchanged.
        /// </summary>
        public void Invert()
        {
            switch (this.Type)
            {
                case CardType.Herz: Type = CardType.Pick; break;
                case CardType.Karo: Type = CardType.Kreuz; break;
                case CardType.Kreuz: Type = CardType.Karo; break;
                case CardType.Pick: Type = CardType.Herz; break;
            }
        }
    }
    /// <summary>
    /// Skapare av kortlek
    /// </summary>
    public class CardFactory
    {
        List<Card> items;
        public CardFactory()
        {
            items = new List<Card>();
            GenerateDeck();
            Shuffle();
        }

        /// <summary>
        /// shuffla alla kort
        /// </summary>
        public void Shuffle()
        {
            // Each position is swapped with a randomly drawn position other than itself, so every
            // card is moved at least once per pass.
            for (int i = 0; i < items.Count; ++i)
            {
                int index = CasinoRNG.GetNumber(0, 52);
                // The draw repeats until it differs from i, which keeps a card from being swapped
                // with itself.
                while (index == i)
                {
                    index = CasinoRNG.GetNumber(0, 52);
                }

                var item = items[i];
                var other = items[index];

                items[i] = other;
                items[index] = item;


            }
        }

        /// <summary>
        /// Generera deck
        /// </summary>
        protected void GenerateDeck()
        {
            items.Clear();

            // The CardType values 2 through 5 are the four suits, and each one gets 13 cards,
            // giving 52. The inner counter is not stored, so cards of one suit are identical.
            for (int index = 2; index <= 5; ++index)
            {// Typ
                for (int i = 1; i <= 13; ++i)
                {// Värde
                    Card c = new Card((CardType)index);
                    items.Add(c);
                }
            }
        }

        /// <summary>
        /// Hämta alla kort
        /// </summary>
        /// <returns></returns>
        public List<Card> GetCards()
        {
            // The list is new but holds the same Card objects. Reordering it leaves the deck
            // alone, while calling Invert on a card changes the deck's card too.
            List<Card> cards = new List<Card>();
            foreach (Card c in items)
            {
                cards.Add(c);
            }
            return cards;
        }
    }

    /// <summary>
    /// Widget för kort
    /// </summary>
    public class CardWidget : Widget2
    {
        /// <summary>
        /// Kortspel
        /// </summary>
        CardGame cardGame;

        /// <summary>
        /// Kort
        /// </summary>
        public Card Card { get; set; }
        /// <summary>
        /// Odolt
        /// </summary>
        Texture2D texture;
        public bool Front { get; set; }
        public CardWidget(IWidgetManager manager, IWidget parent) :
            base(manager, parent)
        {
            // The parent must be a CardGame, whose shared textures are read in DoLoadContent.
            cardGame = (CardGame)parent;
        }

        protected override void DoLoadContent(ContentManager content)
        {
            texture = cardGame.textureCardTiny;

            // The tiny-card texture is a strip of six equal frames, so one card is a sixth of its
            // width.
            Width = texture.Width / 6;
            Height = texture.Height;
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            if (Card != null)
            {
                SpriteBatchExt.SpriteBatchExtension.Begin(spriteBatch);
                // A face-down card shows the DeckRot back frame. A face-up card uses its
                // CardType's numeric value as the frame index, so CardFrame values must line up
                // with CardType.
                if (!Front)
                    spriteBatch.Draw(texture, Position, CardSrcRect(CardFrame.DeckRot), color);
                else
                {
                    spriteBatch.Draw(texture, Position, CardSrcRect((CardFrame)this.Card.Type), color);
                }
                spriteBatch.End();
            }
        }

        protected Rectangle CardSrcRect(CardFrame frame)
        {
            // For example, frame 3 with a 100-pixel-wide card gives the source rectangle starting
            // at x = 300.
            return new Rectangle((int)frame * Width, 0, Width, Height);
        }
    }

    /// <summary>
    /// Widgets för alla kort
    /// </summary>
    public class CardsWidget : Widget2
    {
        private CardWidget[] cards = new CardWidget[6];

        /// <summary>
        /// Card 0 is the only card created face down, so this flag controls whether it is revealed.
        /// </summary>
        public bool ShowFirstCard { get { return cards[0].Front; } set { cards[0].Front = value; } }

        public CardsWidget(IWidgetManager manager, IWidget parent)
            :
            base(manager, parent)
        {
            InitCards();

        }

        public void UpdateCards(List<Card> cardList)
        {
            // Six cards are filled by index, so cardList must hold at least six entries or
            // indexing throws.
            for (int i = cards.GetLowerBound(0); i <= cards.GetUpperBound(0); ++i)
            {
                cards[i].Card = cardList[i];
            }
        }


        public void ShowCards(bool show)
        {
            for (int i = cards.GetLowerBound(0); i <= cards.GetUpperBound(0); ++i)
            {
                cards[i].Visible = show;
            }
        }


        /// <summary>
        /// The card widgets are not added to the manager here, so they are drawn only when this
        /// method is called.
        /// </summary>
        public void DrawCards(SpriteBatch batch)
        {
            for (int i = cards.GetLowerBound(0); i <= cards.GetUpperBound(0); ++i)
            {
                cards[i].Draw(batch);
            }
        }

        protected void InitCards()
        {
            int x = 323;
            int y = 446;

            for (int i = cards.GetLowerBound(0); i <= cards.GetUpperBound(0); ++i)
            {
                // The cards are created under this widget's Parent, not under this widget, because
                // CardWidget casts its parent to CardGame.
                cards[i] = new CardWidget(manager, Parent);
                cards[i].TopLeft = new Vector2(x, y);
                cards[i].Visible = false;
                // Only the first card is face down; the rest show their faces.
                cards[i].Front = i > 0;

                // Cards are spaced 92 pixels apart, so the six left edges are at x = 323, 415,
                // 507, 599, 691 and 783.
                x += 92;

            }
        }
    }

    /// <summary>
    /// Korshow animation
    /// </summary>
    public class CardShowAnimation : Widget2
    {
        /// <summary>
        /// Kortgame
        /// </summary>
        CardGame cardGame;

        Texture2D texture;
        // rectangel att rita ut kort i
        Rectangle cardDestRect;

        // kort
        Card Card { get; set; }

        // sida som visas
        bool front;
        // pågående animation
        bool animation;
        public bool Animation { get { return animation; } set { animation = value; } }
        // kort position
        float animationPosition;
        // animationsriktning
        int animationDirection;
        // animationstid
        TimeSpan animationTime;

        public CardShowAnimation(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            cardGame = (CardGame)parent;

            // Each half of the flip moves animationPosition by a full unit per 300 ms.
            animationTime = TimeSpan.FromMilliseconds(300);
        }

        protected override void DoLoadContent(ContentManager content)
        {
            texture = cardGame.textureCard;

            Width = texture.Width / 6;
            Height = texture.Height;
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            if (animation)
            {
                // The animation continues only while UpdateAnimation reports that the position has
                // not passed its end for the current direction.
                animation = UpdateAnimation(gameTime, animationTime, animationDirection);
                if (animation)
                {
                    // flytta rect
                    if (animationPosition < 0.1f)
                    {
                        // Near zero width the card is edge-on, so the direction reverses and the
                        // face is shown as it widens again.
                        animationDirection *= -1;
                        front = true;
                    }

                    // For example, with Width 200 and position 0.5, the drawn rectangle is 100
                    // wide at X = Position.X + 50, which keeps it centred.
                    int width = (int)(Width * animationPosition);

                    cardDestRect.Width = width;
                    cardDestRect.X = (int)Position.X + (Width / 2 - width / 2);
                }
            }
        }

        /// <summary>
        /// Visa kort
        /// </summary>
        /// <param name="card"></param>
        public void Start(Card card)
        {
            Card = card;
            animationPosition = 1;
            animationDirection = -1;
            // The flip starts from the card's full size, seen from the back and shrinking.
            cardDestRect = new Rectangle((int)Position.X, (int)Position.Y, Width, Height);

            front = false;
            animation = true;
            Visible = true;
        }

        public void Stop()
        {
            // Stop acts only during a flip. A card that finished flipping keeps front set to true,
            // so it stays face up.
            if (animation)
            {
                animation = false;
                front = false;
                animationPosition = 1;
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            if (Card != null)
            {
                // When no flip is running, the card is redrawn at full size at its current
                // position.
                if (!animation)
                    cardDestRect = new Rectangle((int)Position.X, (int)Position.Y, Width, Height);

                SpriteBatchExt.SpriteBatchExtension.Begin(spriteBatch);
                if (!front)
                    spriteBatch.Draw(texture, cardDestRect, CardSrcRect(CardFrame.DeckRot), color);
                else
                {
                    spriteBatch.Draw(texture, cardDestRect, CardSrcRect((CardFrame)this.Card.Type), color);
                }

                spriteBatch.End();
            }
        }

        protected Rectangle CardSrcRect(CardFrame frame)
        {
            return new Rectangle((int)frame * Width, 0, Width, Height);
        }

        protected bool UpdateAnimation(GameTime gameTime, TimeSpan time, int direction)
        {
            float frame;
            // A zero duration makes each update move the whole unit range at once.
            if (time == TimeSpan.Zero)
                frame = 1;
            else
                frame = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            animationPosition += frame * direction;

            // The end check reads the animationDirection field, not the direction parameter, so
            // callers pass that field. Going down ends at 0 or below, and going up ends at 1 or
            // above.
            if (animationDirection < 0 && animationPosition <= 0 || animationDirection > 0 && animationPosition >= 1)
                return false;

            return true;
        }
    }

    public class CardSuspendAnimation : Widget2
    {
        /// <summary>
        /// Odult.
        /// </summary>
        Texture2D texture;

        CardGame cardGame;

        /// <summary>
        /// Animationsstatus.
        /// </summary>
        public bool Enabled { get { return enabled; } }

        /// <summary>
        /// Aktiverad animation.
        /// </summary>
        internal bool enabled = true;

        /// <summary>
        /// Indikation på om animationen är röd eller svart.
        /// </summary>
        bool red;

        public CardSuspendAnimation(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            cardGame = (CardGame)parent;

            //
            // Lägg till timer.
            //
            manager.Timer.AddTimer("cardsuspend", TimeSpan.FromMilliseconds(50));
        }

        protected override void DoLoadContent(ContentManager content)
        {
            texture = cardGame.textureCard;

            Width = texture.Width / 6;
            Height = texture.Height;
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            if (enabled)
            {
                Rectangle srcRect = new Rectangle(0, 0, Width, Height);
                if (!red)
                    srcRect.Offset(Width, 0);

                SpriteBatchExt.SpriteBatchExtension.Begin(spriteBatch);
                spriteBatch.Draw(texture, Position, srcRect, color);
                spriteBatch.End();
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (enabled)
            {
                // When the timer has elapsed, the colour flips and the timer is restarted for the
                // next 50 ms. base.Update is not called here.
                if (manager.Timer.CheckTimer("cardsuspend"))
                {
                    red = !red;
                    manager.Timer.StartTimer("cardsuspend");
                }
            }
        }

        /// <summary>
        /// Starta suspense animation
        /// </summary>
        public void Start()
        {

            Visible = true;
            enabled = true;

            //
            // starta ljud.
            //
            manager.SoundManager.PlaySound("gamblesuspense", true);
        }

        /// <summary>
        /// Stoppa suspense animation
        /// </summary>
        public void Stop()
        {
            Visible = false;
            enabled = false;
            manager.SoundManager.StopSound("gamblesuspense");
        }
    }

    public class CardColorState : Widget2
    {

        /// <summary>
        /// Cardgame
        /// </summary>
        protected CardGame Cardgame
        {
            // The parent is cast again on each access, so the parent must be a CardGame.
            get { return (CardGame)Parent; }
        }

        /// <summary>
        /// These sizes are used only until DoLoadContent replaces them with the button texture's
        /// measurements.
        /// </summary>
        int buttonWidth = 262;
        int buttonHeight = 374;

        /// <summary>
        /// Vald knapp
        /// </summary>
        SelectedButton button;

        /// <summary>
        /// Vald knapp
        /// </summary>
        public SelectedButton Selected { get { return button; } }

        public CardColorState(IWidgetManager manager, Widget2 parent)
            :
            base(manager, parent)
        {
        }

        protected override void DoHandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            bool detectPress = false;

            Vector2 pressPos = Vector2.Zero;

            // Only the first gesture is checked, and only a tap counts. Its position is
            // transformed into the same space as the button rectangles.
            if (gestures.Count > 0)
            {
                if (gestures[0].GestureType == GestureType.Tap)
                {
                    detectPress = true;
                    pressPos = SpriteBatchExt.SpriteBatchExtension.Transform(gestures[0].Position);
                }
            }

            // Taps are ignored once a colour is chosen. The choice goes to CardGame, and this
            // widget's own selection changes only through Select or UnSelect.
            if (detectPress && Selected == SelectedButton.None)
            {
                if (IntersectWith(pressPos, SelectedButton.Rot))
                {
                    Cardgame.Select(CardColor.Rot);
                }
                else if (IntersectWith(pressPos, SelectedButton.Schwarz))
                {
                    Cardgame.Select(CardColor.Schwarz);
                }
            }
        }

        protected override void DoLoadContent(ContentManager defaultContent)
        {
            this.buttonWidth = Cardgame.textureButton.Width;
            // The button texture holds four rows: red, red selected, black, and black selected.
            this.buttonHeight = Cardgame.textureButton.Height / 4;
        }

        protected Rectangle ButtonRect(SelectedButton button)
        {
            switch (button)
            {
                case SelectedButton.Rot:
                    return new Rectangle((int)Position.X, (int)Position.Y, buttonWidth, buttonHeight);
                case SelectedButton.Schwarz:
                    // The black button sits 608 pixels to the right of the red one; DoDraw uses
                    // the same offset.
                    return new Rectangle((int)Position.X + 608, (int)Position.Y, buttonWidth, buttonHeight);
                default:
                    return Rectangle.Empty;
            }
        }

        protected Rectangle SrcRect(CardColor color, bool selected)
        {
            int row = 0;
            if (selected) row = 1;
            // For example, black and selected gives row 1 + 2 = 3, so the source rectangle starts
            // at y = 3 × buttonHeight.
            if (color == CardColor.Schwarz) row += 2;
            return new Rectangle(0, row * buttonHeight, buttonWidth, buttonHeight);
        }

        protected bool IntersectWith(Vector2 position, SelectedButton button)
        {
            Rectangle btnRect = ButtonRect(button);
            // The tap is treated as a 2×2 square around its point, so a touch on a button's edge
            // still counts.
            Rectangle posRect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);

            return btnRect.Intersects(posRect);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            SpriteBatchExt.SpriteBatchExtension.Begin(spriteBatch);

            DrawButton(spriteBatch, CardColor.Rot, button == SelectedButton.Rot, (int)Position.X, (int)Position.Y, color);
            DrawButton(spriteBatch, CardColor.Schwarz, button == SelectedButton.Schwarz, (int)Position.X + 608, (int)Position.Y, color);
            spriteBatch.End();
        }

        protected void DrawButton(SpriteBatch batch, CardColor color, bool selected, int x, int y, Color fadeColor)
        {
            // After a choice, the button that was not chosen is drawn at half opacity. The test
            // assumes each SelectedButton value is one more than its matching CardColor.
            if (Selected != SelectedButton.None && (int)Selected - 1 != (int)color)
                batch.Draw(Cardgame.textureButton, new Rectangle(x, y, buttonWidth, buttonHeight), SrcRect(color, selected), fadeColor * 0.5f);
            else
                batch.Draw(Cardgame.textureButton, new Rectangle(x, y, buttonWidth, buttonHeight), SrcRect(color, selected), fadeColor);
        }

        public void Select(CardColor color)
        {
            // Any colour other than Rot selects the black button.
            if (color == CardColor.Rot)
                button = SelectedButton.Rot;
            else
                button = SelectedButton.Schwarz;
        }

        public void UnSelect()
        {
            button = SelectedButton.None;
        }




    }
}
