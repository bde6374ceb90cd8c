/*
 * Shows a text message on a translucent black box in the middle of the screen. Show fades the
 * widget in and starts a timer; DoUpdate advances that timer and starts the fade out on the update
 * in which it stops. Drawing scales both the box and the text by the widget's alpha, so they fade
 * together with the transitions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Timer;
using RENNONEX.Core.UI;
using RENNONEX.Core.Widgets;

namespace RENNONEX.UI
{
    /// <summary>
    /// Shows a short message in the middle of the screen for a while, fading in and out.
    /// </summary>
    public class Notifier : Widget2
    {
        /// <summary>
        /// Used for both the fade in and the fade out.
        /// </summary>
        private static readonly TimeSpan fadeTime = TimeSpan.FromMilliseconds(200);

        private Texture2D blank;
        private SpriteFont font;
        private string text = "";
        private SimpleTimer timer = new SimpleTimer();

        public Notifier(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        public void Show(string text, TimeSpan time)
        {
            this.text = text;
            timer.Start(time);
            FadeInTransition(fadeTime);
        }

        protected override void DoLoadContent(ContentManager content)
        {
            blank = content.Load<Texture2D>("Core/Textures/blank");
            font = content.Load<SpriteFont>("Gamebar/fontMessage");
        }

        public override void UnLoadContent()
        {
            // After unloading, drawing is already stopped by Widget2, which clears isLoaded in the
            // base call.
            blank = null;
            font = null;
            base.UnLoadContent();
        }

        protected override void DoUpdate(GameTime gameTime)
        {
            // The timer advances only while it runs, so the fade out starts once, on the update in
            // which the timer goes from enabled to stopped.
            if (timer.Enabled)
            {
                timer.Update(gameTime);
                if (!timer.Enabled)
                    FadeOutTransition(fadeTime);
            }
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            Vector2 size = font.MeasureString(text);
            Rectangle screen = manager.ScreenRect;
            // The box pads the text by 20 pixels on each side horizontally and 10 pixels
            // vertically, centred on the screen. For text of 200×30 on an 800×480 screen, the
            // centre is (400,240), giving x = 400−100−20 = 280, y = 240−15−10 = 215, width 240 and
            // height 50.
            Rectangle box = new Rectangle(
                screen.Center.X - (int)size.X / 2 - 20, screen.Center.Y - (int)size.Y / 2 - 10,
                (int)size.X + 40, (int)size.Y + 20);
            // Taken from the Color that Widget2.Draw passes in, so the box and text follow the
            // widget's fade.
            float alpha = color.A / 255.0f;

            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // The backdrop is 70% black at full alpha; at alpha 0.5 it is 35%.
                spriteBatch.Draw(blank, box, Color.Black * (0.7f * alpha));
                TextHelper.DrawText(spriteBatch, font, text, new Vector2(screen.Center.X, screen.Center.Y), TextAlignment.taCenter, 1.0f, Color.White * alpha);
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
