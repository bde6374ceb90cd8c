/*
 * Tournament result dialog that adds to the base menu background two trophy images, the tournament
 * prize as a yellow credits line, and a Continue button that hides the dialog. Its controls are
 * created hidden in CreateControls, then positioned and shown in UpdateControls, which Show calls
 * after loading. The levelup music is loaded with the dialog's content, played on show and removed
 * before the base unloads the menu content.
 */
using System;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Tournament;
using RENNONEX.Core.Localization;
using RENNONEX.Core.UI2;

namespace RENNONEX.Menu
{
    public class MenuDialogTournament : MenuDialog
    {
        private SpriteSheet sheet_tournament;

        private SpriteFont font;

        private MenuButton2 btnBack;

        private TournamentTrophy trophyRight;

        private TournamentTrophy trophyLeft;

        public MenuDialogTournament(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            // Runs after the base constructor, so CreateControls has already built the child
            // widgets.
            Caption = MenuCaption.Tournament;
        }

        protected override void DoShow()
        {
            manager.SoundManager.PlayMusic("levelup", false);
        }

        private String text = "";
        protected override void DoLoadContent(ContentManager content)
        {
            base.DoLoadContent(content);

            sheet_tournament = content.Load<SpriteSheet>("Menu/menu_tournament");

            font = content.Load<SpriteFont>("Menu/font_menu_level");

            manager.SoundManager.LoadMusic(content, "Menu/Sounds/levelup");

            // The prize is formatted with thousands separators ("N0") and read once per load, so a
            // changed prize appears on the next show.
            this.text = MultiLanguageSupport.FormatNumber(TournamentManager.Instance.Prize, font, "N0") + " CREDITS";

            // Overrides the background width set by the base so the dialog spans the full
            // 1280-unit layout; UpdateControls places the right trophy from it.
            Width = (int)Resolution.X;
        }

        public override void UnLoadContent()
        {
            sheet_tournament = null;
            font = null;
            text = "";

            // The music is removed while the content manager still holds it; base.UnLoadContent
            // then unloads the "menu" content.
            manager.SoundManager.RemoveMusic("levelup");

            base.UnLoadContent();
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            base.DoDraw(spriteBatch, color);

            if (enabled)
            {
                SpriteBatchExtension.Begin(spriteBatch);
                try
                {
                    // Regions 0 and 1 of the tournament sheet are each centred horizontally, at y
                    // 180 and 235 below the dialog top.
                    spriteBatch.Draw(sheet_tournament.Texture, Position + new Vector2(Resolution.X / 2 - sheet_tournament.SourceRectangle(0).Width / 2, 180),
                        sheet_tournament.SourceRectangle(0), color);

                    spriteBatch.Draw(sheet_tournament.Texture, Position + new Vector2(Resolution.X / 2 - sheet_tournament.SourceRectangle(1).Width / 2, 235),
                       sheet_tournament.SourceRectangle(1), color);

                    font.Spacing = 2f;
                    // The prize text is centred on the horizontal middle at y 303.
                    Vector2 pos = new Vector2(Resolution.X / 2, 303);
                    TextHelper.DrawText(spriteBatch, font, this.text,
                            Position + pos, TextAlignment.taCenter, 1f, Color.Yellow);
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }

        protected override void CreateControls()
        {
            // The button stays hidden until UpdateControls runs, so it cannot be tapped before the
            // dialog is shown.
            btnBack = new MenuButton2(manager, this, 0, 3);
            btnBack.Caption = MenuButtonCaption.Continue;
            btnBack.Visible = false;
            btnBack.OnClick += new EventHandler(btnBack_OnClick);

            trophyRight = new TournamentTrophy(manager, this, false);
            trophyRight.Visible = false;

            trophyLeft = new TournamentTrophy(manager, this, true);
            trophyLeft.Visible = false;
        }

        void btnBack_OnClick(object sender, EventArgs e)
        {
            // Starts the slide-out; MenuManager's OnHide handler later raises OnTournamentClose.
            Hide();
        }

        protected override void UpdateControls()
        {
            btnBack.TopLeft = new Vector2(Resolution.X / 2 - btnBack.Width / 2, 385);
            btnBack.Visible = true;

            // The right trophy sits 5 units from the right edge and the left one 5 from the left,
            // both 10 units above the top.
            trophyRight.TopLeft = new Vector2(Width - trophyRight.Width - 5, -10);
            trophyRight.Visible = true;

            trophyLeft.TopLeft = new Vector2(5, -10);
            trophyLeft.Visible = true;
        }
    }
}
