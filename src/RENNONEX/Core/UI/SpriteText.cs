/*
 * Draws a string of decimal digits from a texture of ten equal glyphs side by side, where digit d
 * is cell d, centred horizontally on Position.X. If MaxLength is set and the text is longer, the
 * scale shrinks in proportion. A single digit can be moved by SingleOffset and a per-digit margin,
 * and is drawn around its own horizontal centre. AnimateValue counts from the current value with a
 * TimeBasedAnimation and raises OnFinished once that animation stops.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Animation;

namespace RENNONEX.Core.UI
{
    public class SpriteText : Widget
    {
        private TimeBasedAnimation ani = new TimeBasedAnimation();

        private Texture2D texture;
        private string textureName;

        private int itemWidth;
        private int itemHeight;

        public float TextScale = 1; 

        public int Spacing;
        public int MaxLength;

        public string Text = "";
        private int animationValue;
        private int tempValue;
        /// <summary>
        /// The TextScale before any shrinking; 0 means it has not been recorded yet.
        /// </summary>
        private float tempScale;

        public int SingleOffset;

        /// <summary>
        /// Extra horizontal shift for a lone digit, indexed by the digit itself.
        /// </summary>
        public int[] SingleMargins = new int[10];

        public event EventHandler OnFinished;

        private Vector2 position;
        public override Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public bool InAnimation
        {
            get { return ani.Enabled; }
        }

        public SpriteText(IWidgetManager manager, IWidget parent, string textureName)
            : base(manager, parent)
        {
            this.textureName = textureName;
        }

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(textureName);

            itemHeight = texture.Height;
            // A 300 px wide texture gives 30 px digits.
            itemWidth = texture.Width / 10;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if ((texture != null) && (Text != ""))
            {
                spriteBatch.Begin();
                try
                {
                    if (MaxLength > 0 && MaxLength < Text.Length)
                    {
                        if (tempScale == 0)
                            tempScale = TextScale;

                        // MaxLength 4 with 8 characters gives k = 0.5, halving the recorded scale;
                        // once the text fits again the recorded scale is restored.
                        float k = (float)MaxLength / Text.Length;

                        TextScale = tempScale * k;
                    }
                    else if (tempScale != 0)
                        TextScale = tempScale;

                    // Half of the scaled total width. Three digits 30 px wide with Spacing 4 at
                    // scale 1 give (90 + 8) / 2 = 49, so drawing starts at X - 49.
                    int textWidth = (int)(((Text.Length * itemWidth) + (Text.Length > 1 ? (Text.Length - 1) * Spacing : 0)) * TextScale) / 2;
                    int rDrawX = (int)Position.X - textWidth;

                    if ((SingleOffset != 0) && (Text.Length == 1))
                    {
                        rDrawX += SingleOffset;
                    }

                    if (Text.Length == 1)
                    {
                        // Every character must be a digit; anything else makes Convert.ToInt32
                        // throw a FormatException.
                        var iValue = Convert.ToInt32(Text.Substring(0, 1));
                        rDrawX += SingleMargins[iValue];
                    }

                    for (int i = 0; i < Text.Length; i++)
                    {
                        float rDrawRotation = 0;

                        int iValue = Convert.ToInt32(Text.Substring(i, 1));
                        Rectangle rSrc = new Rectangle(0, 0, itemWidth, itemHeight);
                        Rectangle r = new Rectangle(rSrc.X + (iValue * itemWidth), rSrc.Y, itemWidth, itemHeight);

                        if (Text.Length == 1)
                        {
                            // The origin and the position are both moved by half a glyph, so
                            // scaling a lone digit keeps its top centre fixed instead of its left
                            // edge.
                            var v = new Vector2(itemWidth / 2, 0);
                            spriteBatch.Draw(texture, new Vector2(rDrawX, Position.Y) + v, r, Color, rDrawRotation, v, TextScale, SpriteEffects.None, 0f);
                        }
                        else
                            spriteBatch.Draw(texture, new Vector2(rDrawX, Position.Y), r, Color, rDrawRotation, Vector2.Zero, TextScale, SpriteEffects.None, 0f);

                        int increment = itemWidth;
                        // Spacing goes only between glyphs, never after the last one, which
                        // matches the width sum above.
                        if (i != Text.Length - 1) increment += Spacing;

                        // Each step is cut to whole pixels, so at small scales the glyphs can
                        // drift slightly from the computed width.
                        rDrawX += (int)(increment * TextScale);
                    }
                }
                finally
                {
                    spriteBatch.End();
                }
            }
        }


        public override void Update(GameTime gameTime)
        {
            if (ani.Enabled)
            {
                UpdateAnimation(gameTime);
            }
            base.Update(gameTime);
        }

        public void AnimateValue(int value, TimeSpan time)
        {
            // A call while the animation is running is ignored, so the first target stands.
            if (!ani.Enabled)
            {
                ani.Start(time, 1);
                animationValue = value;
                // Text that does not parse leaves tempValue at 0.
                int.TryParse(this.Text, out tempValue);
            }
        }

        public void AbortAnimation()
        {

            if (ani.Enabled)
            {
                ani.Stop();
                // Jumps to the final value; OnFinished is not raised on abort.
                Text = (tempValue + animationValue).ToString();
            }
        }

        protected void UpdateAnimation(GameTime gameTime)
        {
            ani.Update(gameTime);

            // The text is rebuilt every update from the start value plus the amount scaled by the
            // animation's position, with no padding.
            int x = (int)Math.Round(tempValue + animationValue * ani.Position);
            Text = x.ToString();

            // Raised on the update in which the animation reports it has stopped.
            if (!ani.Enabled && OnFinished != null)
                OnFinished(this, EventArgs.Empty);
        }
    }
}
