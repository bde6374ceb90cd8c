/*
 * Draws a tournament status widget that shows the remaining time and the player's rank, and on a
 * tap toggles a detail panel with the win pool, player count, five leaderboard rows and three
 * prizes, all read from TournamentManager.Instance on every draw. The widget subscribes to the
 * manager's OnFinished event when added to its manager and unsubscribes when removed, raising
 * OnWinTournament if the user entered and has a positive prize. Input tracks touches for a pressed
 * flag and treats a tap gesture inside Bounds as a click, with a latch that blocks repeat clicks
 * until a frame passes without a tap. Two trophy widgets each draw one half of an image, chosen by
 * a left flag: Trophy overlays a level number, and TournamentTrophy picks its texture by the
 * current tournament rank.
 */
using System;
using System.Collections.Generic;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core;
using Microsoft.Xna.Framework.Content;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RENNONEX.Core.UI2;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Tournament;
using RENNONEX.Core.SpriteBatchExt;

namespace RENNONEX.Menu
{
    internal class TournamentWidget : Widget
    {
        #region Fields & Properties
        /// <summary>
        /// Source rectangle 0 is the widget body and sizes Bounds, 2 is the detail panel
        /// background, 4 marks the user's row, 1 is drawn once finished and 3 while not entered.
        /// </summary>
        private SpriteSheet sheet;
        private SpriteFont fontWidget;
        private Vector2 position = Vector2.Zero;
        /// <summary>
        /// Written by HandleInput from touch press and release states.
        /// </summary>
        private bool isPressed = false;
        /// <summary>
        /// Click latch: set after a handled tap and cleared on the first input frame with no tap,
        /// so a tap reported over several frames toggles the panel only once.
        /// </summary>
        private bool isKeyDown = false;
        /// <summary>
        /// Toggled by DoClick; while true, Draw adds the detail panel under the widget body.
        /// </summary>
        private bool showDetails = false;

        public Rectangle Bounds
        {
            get
            {
                // Only the body sprite's size counts, so taps on the detail panel below it do not
                // toggle it; this reads sheet, so LoadContent must have run.
                return new Rectangle((int)Position.X, (int)Position.Y, sheet.SourceRectangle(0).Width, sheet.SourceRectangle(0).Height);
            }
        }

        public override Vector2 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }
        #endregion

        /// <summary>
        /// Raised from Instance_OnFinished when the tournament ends with a prize for an entered
        /// user.
        /// </summary>
        public event EventHandler OnWinTournament;

        public TournamentWidget(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        void Instance_OnFinished(object sender, EventArgs e)
        {
            // All three conditions must hold; the null check skips raising when nobody has
            // subscribed.
            if (TournamentManager.Instance.Entered &&
                TournamentManager.Instance.Prize > 0 &&
                OnWinTournament != null)
            {
                OnWinTournament(this, EventArgs.Empty);
            }
        }

        public override void LoadContent(ContentManager content)
        {
            sheet = content.Load<SpriteSheet>("Menu/tournament_widget");
            fontWidget = content.Load<SpriteFont>("Gamebar/fontMessage");
        }

        public override void UnLoadContent()
        {
            sheet = null;
            fontWidget = null;
        }

        public override void AddedToManager()
        {
            // Paired with RemovedFromManager; without the removal the singleton manager would keep
            // this widget alive and call it after removal.
            TournamentManager.Instance.OnFinished += new EventHandler(Instance_OnFinished);
        }

        public override void RemovedFromManager()
        {
            // A new delegate built from the same target and method compares equal, so this removes
            // the handler added in AddedToManager.
            TournamentManager.Instance.OnFinished -= new EventHandler(Instance_OnFinished);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Begin is outside the try and End is in finally, so an exception while drawing still
            // closes the batch.
            SpriteBatchExtension.Begin(spriteBatch);

            try
            {
                // Set on every draw because Trophy and other users of a loaded font can change
                // Spacing too.
                fontWidget.Spacing = 2;

                if (showDetails)
                {
                    var offset = new Vector2(0, 18);

                    spriteBatch.Draw(sheet.Texture, Position + new Vector2(2, 60), sheet.SourceRectangle(2), FadeColor);

                    // Win pool centre works out to Position + (2,51) + (110,42) + (0,18) =
                    // Position + (112,111).
                    TextHelper.DrawTextEx(spriteBatch, fontWidget, TournamentManager.Instance.WinPool.ToString("#,0"), Position + new Vector2(2, 51) + new Vector2(110, 42) + offset, TextAlignment.taCenter, 14 / 20.0f, Color.Lime * transitionPosition);
                    TextHelper.DrawTextEx(spriteBatch, fontWidget, TournamentManager.Instance.PlayerCount.ToString() + " Players", Position + new Vector2(2, 51) + new Vector2(110, 84) + offset, TextAlignment.taCenter, 10 / 20.0f, Color.White * transitionPosition);

                    // Rows for UserIndex 0 to 4 repeat one pattern: yellow text and a highlight
                    // bar for the user's row, with bars at y 122, 187, 252, 317, 382 and names at
                    // 170, 235, 300, 365, 430, each 65 pixels apart.
                    Color color = (TournamentManager.Instance.UserIndex == 0) ? Color.Yellow * transitionPosition : Color.White * transitionPosition;

                    if (TournamentManager.Instance.UserIndex == 0)
                    {
                        spriteBatch.Draw(sheet.Texture, Position + new Vector2(2, 60) + new Vector2(5, 122), sheet.SourceRectangle(4), FadeColor);
                    }

                    TextHelper.DrawTextEx(spriteBatch, fontWidget, TournamentManager.Instance.Player1Name, Position + new Vector2(206, 170) + offset, TextAlignment.taRight, 10 / 20.0f, color);

                    TextHelper.DrawTextEx(spriteBatch, fontWidget, "1st", Position + new Vector2(19, 196) + offset, TextAlignment.taLeft, 0.6f, color);
                    TextHelper.DrawTextEx(spriteBatch, fontWidget, TournamentManager.Instance.Player1Score.ToString("#,0"), Position + new Vector2(206, 196) + offset, TextAlignment.taRight, 0.6f, color);

                    color = (TournamentManager.Instance.UserIndex == 1) ? Color.Yellow * transitionPosition : Color.White * transitionPosition;

                    if (TournamentManager.Instance.UserIndex == 1)
                    {
                        spriteBatch.Draw(sheet.Texture, Position + new Vector2(2, 60) + new Vector2(5, 187), sheet.SourceRectangle(4), FadeColor);
                    }

                    TextHelper.DrawTextEx(spriteBatch, fontWidget, TournamentManager.Instance.Player2Name, Position + new Vector2(206, 235) + offset, TextAlignment.taRight, 10 / 20.0f, color);

                    TextHelper.DrawTextEx(spriteBatch, fontWidget, "2nd", Position + new Vector2(19, 261) + offset, TextAlignment.taLeft, 0.6f, color);
                    TextHelper.DrawTextEx(spriteBatch, fontWidget, TournamentManager.Instance.Player2Score.ToString("#,0"), Position + new Vector2(206, 261) + offset, TextAlignment.taRight, 0.6f, color);

                    color = (TournamentManager.Instance.UserIndex == 2) ? Color.Yellow * transitionPosition : Color.White * transitionPosition;

                    if (TournamentManager.Instance.UserIndex == 2)
                    {
                        spriteBatch.Draw(sheet.Texture, Position + new Vector2(2, 60) + new Vector2(5, 252), sheet.SourceRectangle(4), FadeColor);
                    }

                    TextHelper.DrawTextEx(spriteBatch, fontWidget, TournamentManager.Instance.Player3Name, Position + new Vector2(206, 300) + offset, TextAlignment.taRight, 10 / 20.0f, color);

                    TextHelper.DrawTextEx(spriteBatch, fontWidget, "3rd", Position + new Vector2(19, 326) + offset, TextAlignment.taLeft, 0.6f, color);
                    TextHelper.DrawTextEx(spriteBatch, fontWidget, TournamentManager.Instance.Player3Score.ToString("#,0"), Position + new Vector2(206, 326) + offset, TextAlignment.taRight, 0.6f, color);

                    color = (TournamentManager.Instance.UserIndex == 3) ? Color.Yellow * transitionPosition : Color.White * transitionPosition;

                    if (TournamentManager.Instance.UserIndex == 3)
                    {
                        spriteBatch.Draw(sheet.Texture, Position + new Vector2(2, 60) + new Vector2(5, 317), sheet.SourceRectangle(4), FadeColor);
                    }

                    TextHelper.DrawTextEx(spriteBatch, fontWidget, TournamentManager.Instance.Player4Name, Position + new Vector2(206, 365) + offset, TextAlignment.taRight, 10 / 20.0f, color);

                    TextHelper.DrawTextEx(spriteBatch, fontWidget, "4th", Position + new Vector2(19, 391) + offset, TextAlignment.taLeft, 0.6f, color);
                    TextHelper.DrawTextEx(spriteBatch, fontWidget, TournamentManager.Instance.Player4Score.ToString("#,0"), Position + new Vector2(206, 391) + offset, TextAlignment.taRight, 0.6f, color);

                    color = (TournamentManager.Instance.UserIndex == 4) ? Color.Yellow * transitionPosition : Color.White * transitionPosition;

                    if (TournamentManager.Instance.UserIndex == 4)
                    {
                        spriteBatch.Draw(sheet.Texture, Position + new Vector2(2, 60) + new Vector2(5, 382), sheet.SourceRectangle(4), FadeColor);
                    }

                    TextHelper.DrawTextEx(spriteBatch, fontWidget, TournamentManager.Instance.Player5Name, Position + new Vector2(206, 430) + offset, TextAlignment.taRight, 10 / 20.0f, color);

                    // Unlike rows one to four, the fifth row shows Player5Rank with its suffix
                    // instead of a fixed label, so it can list a place beyond fifth.
                    TextHelper.DrawTextEx(spriteBatch, fontWidget, TournamentManager.Instance.Player5Rank.ToString() + GetOrdinal(TournamentManager.Instance.Player5Rank), Position + new Vector2(19, 456) + offset, TextAlignment.taLeft, 0.6f, color);
                    TextHelper.DrawTextEx(spriteBatch, fontWidget, TournamentManager.Instance.Player5Score.ToString("#,0"), Position + new Vector2(206, 456) + offset, TextAlignment.taRight, 0.6f, color);

                    // Prize labels and amounts sit 28 pixels apart at y 480, 508 and 536 (before
                    // offsets).
                    TextHelper.DrawTextEx(spriteBatch, fontWidget, "1" + GetOrdinal(1), Position + new Vector2(8, 51) + new Vector2(10, 480) + offset, TextAlignment.taLeft, 0.6f, Color.White * transitionPosition);
                    TextHelper.DrawTextEx(spriteBatch, fontWidget, "2" + GetOrdinal(2), Position + new Vector2(8, 51) + new Vector2(10, 508) + offset, TextAlignment.taLeft, 0.6f, Color.White * transitionPosition);
                    TextHelper.DrawTextEx(spriteBatch, fontWidget, "3" + GetOrdinal(3), Position + new Vector2(8, 51) + new Vector2(10, 536) + offset, TextAlignment.taLeft, 0.6f, Color.White * transitionPosition);

                    TextHelper.DrawTextEx(spriteBatch, fontWidget, TournamentManager.Instance.Prize1.ToString("#,0"), Position + new Vector2(2, 51) + new Vector2(205, 480) + offset, TextAlignment.taRight, 0.6f, Color.White * transitionPosition);
                    TextHelper.DrawTextEx(spriteBatch, fontWidget, TournamentManager.Instance.Prize2.ToString("#,0"), Position + new Vector2(2, 51) + new Vector2(205, 508) + offset, TextAlignment.taRight, 0.6f, Color.White * transitionPosition);
                    TextHelper.DrawTextEx(spriteBatch, fontWidget, TournamentManager.Instance.Prize3.ToString("#,0"), Position + new Vector2(2, 51) + new Vector2(205, 536) + offset, TextAlignment.taRight, 0.6f, Color.White * transitionPosition);
                }

                // draw widget
                spriteBatch.Draw(sheet.Texture, Position, sheet.SourceRectangle(0), FadeColor);

                // Time turns red once the tournament is finished.
                var timeColor = (TournamentManager.Instance.Finished ? Color.Red : Color.White);
                TextHelper.DrawText(spriteBatch, fontWidget, TournamentManager.Instance.FormattedTime, Position + new Vector2(163, 23), TextAlignment.taCenter, 0.7f, timeColor * transitionPosition);

                // Exactly one status element is drawn: the rank when running and entered, badge 3
                // when running and not entered, badge 1 when finished.
                if (!TournamentManager.Instance.Finished)
                {
                    if (TournamentManager.Instance.Entered)
                    {
                        // Rank and suffix, e.g. Rank 22 draws "22nd" right aligned at x 110.
                        TextHelper.DrawText(spriteBatch, fontWidget, TournamentManager.Instance.Rank.ToString() + GetOrdinal(TournamentManager.Instance.Rank), Position + new Vector2(110, 25), TextAlignment.taRight, 0.8f, FadeColor, 75);
                    }
                    else
                    {
                        spriteBatch.Draw(sheet.Texture, Position + new Vector2(55, 10), sheet.SourceRectangle(3), FadeColor);
                    }
                }
                else
                {
                    spriteBatch.Draw(sheet.Texture, Position + new Vector2(45, 16), sheet.SourceRectangle(1), FadeColor);
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }

        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            // Local position shadows the field; it holds the tap point for this call only.
            bool click = false;
            Vector2 position = Vector2.Zero;

            // check toushes
            foreach (TouchLocation tl in touchState)
            {
                // Only the first touch in the Pressed or Released state is used; every branch
                // breaks out of the loop.
                if (tl.State == TouchLocationState.Pressed)
                {
                    // Pressed inside Bounds sets the flag, pressed outside clears it.
                    if (this.IntersectWith(tl.Position.Transform()))
                    {
                        isPressed = true;
                        break;
                    }
                    else
                    {
                        isPressed = false;
                        break;
                    }
                }
                else if (tl.State == TouchLocationState.Released)
                {
                    isPressed = false;
                    break;
                }
            }

            // check gestures
            if (gestures.Count > 0)
            {
                // Only the first gesture of the frame is inspected, and only a Tap counts as a
                // click.
                if (gestures[0].GestureType == GestureType.Tap)
                {
                    click = true;
                    position = gestures[0].Position.Transform();
                }
            }

            if (click)
            {
                // A tap outside Bounds leaves isKeyDown unchanged; only a frame without a tap
                // clears it.
                if (!isKeyDown && this.IntersectWith(position))
                {
                    DoClick();
                    isPressed = false;
                    isKeyDown = true;
                }
            }
            else
            {
                isKeyDown = false;
            }
        }

        /// <summary>
        /// Intersects Rect with point.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns></returns>
        protected bool IntersectWith(Vector2 position)
        {
            // Builds a 2x2 box around the point, e.g. point (10,10) gives the box at (9,9) sized
            // 2x2, and tests it against Bounds, so a point on the edge still hits.
            Rectangle rect = new Rectangle((int)position.X - 1, (int)position.Y - 1, 2, 2);
            return this.Bounds.Intersects(rect);
        }

        /// <summary>
        /// Does the click.
        /// </summary>
        protected void DoClick()
        {
            // Each handled tap flips the panel between shown and hidden.
            showDetails = !showDetails;
        }

        /// <summary>
        /// Returns only the English suffix; callers prepend the number.
        /// </summary>
        public static string GetOrdinal(int num)
        {
            // Checking the last two digits first makes 11, 12, 13, 111 and 212 take "th" rather
            // than "st", "nd" or "rd".
            switch (num % 100)
            {
                case 11:
                case 12:
                case 13:
                    return "th";
            }

            // Otherwise the last digit decides: 21 gives "st", 102 gives "nd", 53 gives "rd".
            // Negative input yields a negative remainder and falls through to "th".
            switch (num % 10)
            {
                case 1:
                    return "st";
                case 2:
                    return "nd";
                case 3:
                    return "rd";
            }

            return "th";
        }
    }

    /// <summary>
    /// Draws the left or right half of source rectangle 2 from the level-up sheet with the Level
    /// number printed over it.
    /// </summary>
    class Trophy : RENNONEX.Core.Widgets.Widget2
    {
        /// <summary>
        /// Drawn as text on every frame, so a change shows on the next draw without reloading
        /// content.
        /// </summary>
        public int Level = 1;

        private SpriteSheet sheet = null;
        private SpriteFont font = null;
        private bool left = false;

        public Trophy(IWidgetManager manager, IWidget parent, bool left)
            : base(manager, parent)
        {
            this.left = left;
        }

        protected override void DoLoadContent(ContentManager defaultContent)
        {
            sheet = defaultContent.Load<SpriteSheet>("Menu/menu_levelup");
            font = defaultContent.Load<SpriteFont>("Menu/trophy_font");

            // Width is half the sprite because each instance shows only one half.
            this.Width = sheet.SourceRectangle(2).Width / 2;
            this.Height = sheet.SourceRectangle(2).Height;
        }

        public override void UnLoadContent()
        {
            sheet = null;
            font = null;

            base.UnLoadContent();
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            SpriteBatchExtension.Begin(spriteBatch);

            try
            {
                spriteBatch.Draw(sheet.Texture, Position, SourceRectangle, color);

                // Numbers of two or more digits get spacing -1 so they fit; single digits use 0.
                if (Level.ToString().Length > 1)
                {
                    font.Spacing = -1;
                }
                else
                {
                    font.Spacing = 0;
                }

                // Centred at half the drawn width plus 2 pixels, 93 pixels below the top.
                TextHelper.DrawText(spriteBatch, font, Level.ToString(), Position + new Vector2(SourceRectangle.Width / 2 + 2, 93), TextAlignment.taCenter, 1.0f, color);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        protected Microsoft.Xna.Framework.Rectangle SourceRectangle
        {
            get
            {
                if (left)
                {
                    // Halves start at x 0 and at half the width; e.g. a sprite 200 wide gives the
                    // left half 0 to 100 and the right half 100 to 200. Both take the full height.
                    return new Microsoft.Xna.Framework.Rectangle(0, 0, sheet.SourceRectangle(2).Width / 2, sheet.SourceRectangle(2).Height);
                }
                else
                {
                    return new Microsoft.Xna.Framework.Rectangle(sheet.SourceRectangle(2).Width / 2, 0, sheet.SourceRectangle(2).Width / 2, sheet.SourceRectangle(2).Height);
                }
            }
        }
    }

    /// <summary>
    /// Draws the left or right half of a texture chosen by the tournament rank.
    /// </summary>
    class TournamentTrophy : RENNONEX.Core.Widgets.Widget2
    {
        private Texture2D texture = null;
        private bool left = false;

        public TournamentTrophy(IWidgetManager manager, IWidget parent, bool left)
            : base(manager, parent)
        {
            this.left = left;
        }

        protected override void DoLoadContent(ContentManager defaultContent)
        {
            // The rank is read once at load, e.g. rank 2 loads "Menu/tournament_2"; a later rank
            // change keeps the old texture until content is loaded again.
            texture = defaultContent.Load<Texture2D>("Menu/tournament_" + TournamentManager.Instance.Rank.ToString());

            // Half the texture width, matching the half chosen by SourceRectangle.
            this.Width = texture.Width / 2;
            this.Height = texture.Height;
        }

        public override void UnLoadContent()
        {
            texture = null;

            base.UnLoadContent();
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            SpriteBatchExtension.Begin(spriteBatch);

            try
            {
                spriteBatch.Draw(texture, Position, SourceRectangle, color);
            }
            finally
            {
                spriteBatch.End();
            }
        }

        protected Rectangle SourceRectangle
        {
            get
            {
                if (left)
                {
                    // Same split as Trophy but over the whole texture: left takes x 0 to Width/2,
                    // right takes Width/2 onward.
                    return new Microsoft.Xna.Framework.Rectangle(0, 0, texture.Width / 2, texture.Height);
                }
                else
                {
                    return new Microsoft.Xna.Framework.Rectangle(texture.Width / 2, 0, texture.Width / 2, texture.Height);
                }
            }
        }
    }
}
