/*
 * Checks the slot animations. It verifies that every animation type of both games has a frame
 * count. It also checks that a symbol win animation loads its sheet and draws into a SpriteBatch
 * on the device from ContentFixture. Being in the "GraphicsDevice" collection, it never runs at
 * the same time as the other classes that draw.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PowerDiamonds.Logic;
using PowerDiamonds.Objects;
using Xunit;

namespace PowerDiamonds.Tests
{
    /// <summary>
    /// The slot animations' frame table and drawing.
    /// </summary>
    [Collection("GraphicsDevice")]
    public class AnimationTests : IClassFixture<ContentFixture>
    {
        Game game;

        public AnimationTests(ContentFixture fixture)
        {
            game = fixture.Game;
        }

        /// <summary>Answers every sheet asked for with the fruit symbols' sheet (the space symbols have no placeholder).</summary>
        class SymbolSheetContent : ContentManager
        {
            public SymbolSheetContent(IServiceProvider services) : base(services, "Content") { }

            protected override Stream OpenStream(string assetName)
            {
                // The path is relative to the root "Content" passed to the base constructor, which
                // is where base.OpenStream looks.
                return base.OpenStream("Games/Fruits/Symbols/symbols");
            }
        }

        [Fact]
        public void FrameCountIsKnownForEveryAnimationType()
        {
            // There is no assertion: the test fails only if AnimationFrameCount throws for a type
            // it has no entry for.
            foreach (SlotAnimationType type in Enum.GetValues(typeof(SlotAnimationType)))
                AnimationHelper.AnimationFrameCount(type);
            foreach (SevensUp.Objects.SlotAnimationType type in Enum.GetValues(typeof(SevensUp.Objects.SlotAnimationType)))
                SevensUp.Objects.AnimationHelper.AnimationFrameCount(type);
        }

        [Fact]
        public void SymbolWinAnimationDrawsIntoTheBatchItIsGiven()
        {
            SymbolWinAnimation animation = new SymbolWinAnimation(SlotSymbol.Bell);
            using (ContentManager content = new SymbolSheetContent(game.Services))
            using (SpriteBatch spriteBatch = new SpriteBatch(game.GraphicsDevice))
            {
                // Loaded through the redirecting manager, so the animation gets a real texture
                // whichever sheet name it asks for.
                animation.LoadContent(content);
                // Begin and End bracket Draw because Draw is handed an already begun batch; the
                // test passes if nothing throws.
                spriteBatch.Begin();
                animation.Draw(spriteBatch, Vector2.Zero, 1.0f, false);
                spriteBatch.End();
            }
        }
    }
}
