/*
 * Loads every placeholder asset listed in the content generation script, each as the type the
 * script names. This checks that the built content answers the names and types the program asks
 * for. ContentFixture makes a Game and creates its graphics device without running a game loop, so
 * textures, fonts and sounds can be built. The asset list is read from the script itself, located
 * through this source file's path, so the test follows the script as it changes.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using SpriteSheetRuntime;
using Xunit;

namespace PowerDiamonds.Tests
{
    /// <summary>
    /// A graphics device for content loading (run under xvfb-run -a, ALSOFT_DRIVERS=null without a sound card).
    /// </summary>
    public class ContentFixture : IDisposable
    {
        /// <summary>
        /// Created in the field initializer so the constructor can attach a GraphicsDeviceManager
        /// to it.
        /// </summary>
        public Game Game = new Game();

        /// <summary>
        /// The cast is needed because CreateDevice is an explicit interface member; it builds the
        /// device now rather than when a game loop would start.
        /// </summary>
        public ContentFixture()
        {
            ((IGraphicsDeviceManager)new GraphicsDeviceManager(Game)).CreateDevice();
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [Collection("GraphicsDevice")]
    public class ContentTests : IClassFixture<ContentFixture>
    {
        Game game;

        public ContentTests(ContentFixture fixture)
        {
            game = fixture.Game;
        }

        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time; going up two
        /// directories and into Content reaches the script.
        /// </summary>
        static string Script([CallerFilePath] string path = "")
        {
            return File.ReadAllText(Path.Combine(Path.GetDirectoryName(path), "..", "..", "Content", "make-placeholders.py"));
        }

        [Fact]
        public void EveryPlaceholderLoadsUnderTheNameTheProgramAsks()
        {
            // Matches script lines indented by four spaces that open a tuple of two quoted
            // strings, such as     ("Texture2D", "Menu/menu_base". Group 1 is the content type and
            // group 2 is the asset name; lines with any other indent or shape are not counted.
            MatchCollection assets = Regex.Matches(Script(), "^    \\(\"(\\w+)\", \"([^\"]+)\"", RegexOptions.Multiline);
            // Guards against the pattern matching nothing, or only a few entries, if the script's
            // layout changes.
            Assert.True(assets.Count > 100);
            foreach (Match asset in assets)
            {
                // a ContentManager of its own each, as its cache would answer "Core/Sounds/Click" with "Core/Sounds/click"
                string name = asset.Groups[2].Value;
                // A new manager per asset is needed because its cache would hand back an asset
                // already loaded under a name that differs only in case.
                using (ContentManager content = new ContentManager(game.Services, "Content"))
                {
                    switch (asset.Groups[1].Value)
                    {
                        case "Texture2D": content.Load<Texture2D>(name); break;
                        case "SpriteSheet":
                            SpriteSheet sheet = content.Load<SpriteSheet>(name);
                            // Shows that the reader produced a usable sheet: the first sprite
                            // rectangle lies inside its texture.
                            Assert.True(sheet.Texture.Bounds.Contains(sheet.SourceRectangle(0)), name);
                            break;
                        // Placeholder fonts must declare '?' as their DefaultCharacter, so text
                        // containing characters the font lacks still draws.
                        case "SpriteFont": Assert.Equal('?', content.Load<SpriteFont>(name).DefaultCharacter); break;
                        case "SoundEffect": content.Load<SoundEffect>(name); break;
                        case "Song": content.Load<Song>(name); break;
                        // An unknown type name in the script fails the test and names the asset.
                        default: throw new InvalidOperationException(name);
                    }
                }
            }
        }
    }
}
