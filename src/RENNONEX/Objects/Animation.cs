using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;

namespace RENNONEX.Objects
{
    /// <summary>
    /// En widget med ett spelbrädeanimation.
    /// </summary>
    public class Animation : Widget
    {
        #region Animation

        #region Fields

        /// <summary>
        /// Antalet frames animationen sträcker sig över.
        /// </summary>
        private int animationFrameCount;
        /// <summary>
        /// Antalet bilder per sekund.
        /// </summary>
        private int animationFramesPerSecond;
        /// <summary>
        /// Aktuell animationsindex.
        /// </summary>
        internal int animationIndex;
        /// <summary>
        /// Animationstyp.
        /// </summary>
        AnimationType animationType = AnimationType.Loop;
        /// <summary>
        /// Antalet animationsframes som redan visats.
        /// </summary>
        private int totalAnimationFrames;
        /// <summary>
        /// Animationsindex att stanna på.
        /// </summary>
        private int stopAtIndex;
        /// <summary>
        /// Bool för att stanna vid en viss animationindex.
        /// </summary>
        private bool stoppingAt;
        /// <summary>
        /// Förfluten tid i sekunder.
        /// </summary>
        private float time;
        #endregion

        #region Properties

        /// <summary>
        /// Laddar animationen med antalet frames animationen sträcker sig över.
        /// </summary>
        public int AnimationFrameCount
        {
            get { return animationFrameCount; }
            set { animationFrameCount = value; }
        }

        /// <summary>
        /// Laddar animationen med antalet bilder per sekund.
        /// </summary>
        public int AnimationFramesPerSecond
        {
            get { return animationFramesPerSecond; }
            set { animationFramesPerSecond = value; }
        }

        /// <summary>
        /// Sätter och hämtar animationens animationstyp.
        /// </summary>
        public AnimationType AnimationType
        {
            get { return animationType; }
            set { animationType = value; }
        }

        /// <summary>
        /// Sätter och hämtar animationens aktuella animationindex.
        /// </summary>
        public int AnimationIndex
        {
            get { return animationIndex; }
            set { animationIndex = value; }
        }
        #endregion
        #endregion

        #region MembersAndProperties

        /// <summary>
        /// Aktiverar eller inaktiverar animationen.
        /// </summary>
        private bool enabled;
        public bool Enabled
        {
            get { return enabled; }

            set
            {
                // Assigning the current value does not reset progress.
                if (enabled != value)
                {
                    enabled = value;

                    totalAnimationFrames = 0;
                    // -1 marks that no frame has been shown yet. Draw skips while the index is
                    // negative, and the first RunOnce comparison passes.
                    animationIndex = -1;

                    stopAtIndex = 0;
                    stoppingAt = false;

                    time = 0;
                }
            }
        }


        /// <summary>
        /// Animationens X position
        /// </summary>
        public int X { get; set; }
        /// <summary>
        /// Animationens Y position
        /// </summary>
        public int Y { get; set; }


        #endregion

        /// <summary>
        /// Initierar en ny instans av Animation.
        /// </summary>
        public Animation(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        // Update Animation
        public override void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                time += (float)gameTime.ElapsedGameTime.TotalSeconds;

                int prevAnimationIndex = animationIndex;
                // animationFrameCount must be nonzero or the integer modulo throws. For example,
                // 12 fps, 8 frames and 1.0 s elapsed give 12 % 8 = 4.
                animationIndex = (int)(time * animationFramesPerSecond) % animationFrameCount;
                totalAnimationFrames += (int)(time * animationFramesPerSecond / AnimationFrameCount);

                if (animationType == AnimationType.RunOnce)
                {
                    // On the first tick after enabling, prevAnimationIndex is -1, so this holds.
                    // It turns false only when the modulo wraps back to a lower index, and the
                    // setter then resets the index to -1 and time to 0.
                    Enabled = prevAnimationIndex <= animationIndex;
                    if (!Enabled)
                    {
                        // This replaces the -1 left by the setter so the last frame is reported
                        // once. Copying it to prevAnimationIndex stops the check below from
                        // reporting it again.
                        animationIndex = AnimationFrameCount - 1;
                        UpdateAnimation(gameTime, animationIndex);
                        prevAnimationIndex = animationIndex;
                    }
                }

                if (stoppingAt)
                {
                    // This writes the field instead of Enabled, so the setter's reset is skipped.
                    // animationIndex and time keep their values, and the animation halts on
                    // stopAtIndex. stoppingAt stays true until Enabled is next changed through the
                    // property.
                    enabled = (animationIndex != stopAtIndex);
                }

                // Subclasses are notified only when the frame actually changes, not on every tick.
                if (prevAnimationIndex != animationIndex)
                {
                    UpdateAnimation(gameTime, animationIndex);
                }
            }

            base.Update(gameTime);
        }

        // Draw Animation
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (enabled && animationIndex >= 0)
                DrawAnimation(spriteBatch);

            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Updatering av animationen baserat på GameTime.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="animationFrame"></param>
        protected virtual void UpdateAnimation(GameTime gameTime, int animationFrame) { }

        /// <summary>
        /// Ritar animationen.
        /// </summary>
        protected virtual void DrawAnimation(SpriteBatch spriteBatch) { }

        /// <summary>
        /// <para>Sätter animationens index att sluta.</para>
        /// <para>Kan inte vara mindre än 0.</para>
        /// </summary>
        /// <param name="animationIndex">Animationens index att stanna på.</param>
        public void StopAt(int animationIndex)
        {
            // There is no range check: an index outside 0 to AnimationFrameCount - 1 never
            // matches, so the animation keeps running.
            stoppingAt = true;
            stopAtIndex = animationIndex;
            
        }
    }

    /// <summary>
    /// Klass som används till slotanimationer
    /// </summary>
    public class SlotAnimation
    {
        /// <summary>
        /// Start delay animation
        /// </summary>
        public TimeSpan StartDelay = TimeSpan.Zero;
        /// <summary>
        /// Närvarande animation index
        /// </summary>
        internal int animationIndex;
        /// <summary>
        /// Antalet animations rutor som symbol animation innehåller.
        /// </summary>
        internal int animationFrameCount;
        /// <summary>
        /// Antalet animations rutor som visas per sekund.
        /// </summary>
        internal int animationFramesPerSecond;
        /// <summary>
        /// Förfluten tid
        /// </summary>
        internal float elapsedTime;
        /// <summary>
        /// Aktiverad animation
        /// </summary>
        bool enabled;
        /// <summary>
        /// Är innehåller laddat?
        /// </summary>
        internal bool isLoaded;
        /// <summary>
        /// Variabel för om animationen har startat igen efter den varit avslutad.
        /// Detta för att animationen ska hinna ge något bildspel innan den loopas.
        /// </summary>
        bool loop;

        /// <summary>
        /// Aktiverar eller inaktiverar animationen.
        /// </summary>
        public virtual bool Enabled
        {
            get { return enabled; }

            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    // Every change of state, on or off, rewinds to StartIndex and restarts the
                    // start delay when one is set.
                    animationIndex = StartIndex;
                    elapsedTime = 0.0f;
                    loop = false;
                    animation = value;

                    if (StartDelay != TimeSpan.Zero)
                        startWait.Start(StartDelay);
                }
            }
        }

        /// <summary>
        /// Index som animationen loopar tillbaka till.
        /// </summary>
        public int LoopAt;

        /// <summary>
        /// Bredden på animation
        /// </summary>
        public int Width;
        /// <summary>
        /// Höjden på animation
        /// </summary>
        public int Height;

        /// <summary>
        /// Skala av animation
        /// </summary>
        private float scale = 1.0f;

        /// <summary>
        /// Offset för scale i förhållande till animations position.
        /// </summary>
        internal Vector2 scaleOffset = Vector2.Zero;

        /// <summary>
        /// Loop fördröjning.
        /// </summary>
        public TimeSpan LoopWait = TimeSpan.Zero;

        /// <summary>
        /// Fördröjning innan sista loopen en innna reset
        /// </summary>
        internal Core.Timer.SimpleTimer loopwait = new Core.Timer.SimpleTimer();

        /// <summary>
        /// Första animationsrutan
        /// </summary>
        public int StartIndex = 0;

        /// <summary>
        /// Draw offset X.
        /// </summary>
        public int DrawOffsetX { get; set; }

        /// <summary>
        /// Draw offset Y.
        /// </summary>
        public int DrawOffsetY { get; set; }

        /// <summary>
        /// Variabel för vald Animationstyp.
        /// </summary>
        public AnimationType Type { get; set; }

        /// <summary>
        /// Rotationsvinkel för animation. 
        /// </summary>
        public float Rotation;

        /// <summary>
        /// Skala för animation
        /// </summary>
        public float Scale
        {
            get { return scale; }
            set
            {
                if (scale != value)
                {
                    scale = value;

                    // The offsets keep the scaled image centred in the unscaled Width by Height
                    // box. Width 100 at scale 0.5 gives 50 - 25 = 25, and at scale 2 gives -(100 -
                    // 50) = -50. Width / 2 is integer division, so Width 101 at 0.5 gives 50 -
                    // 25.25 = 24.75. The offset is recomputed only when Scale changes, so Width
                    // and Height must already be set, as LoadContent does.
                    if (scale != 1)
                    {
                        if (scale < 1)
                        {
                            scaleOffset.X = Width / 2 - (Width * Scale) / 2;
                            scaleOffset.Y = Height / 2 - (Height * Scale) / 2;
                        }
                        else
                        {
                            scaleOffset.X = -(Width * Scale / 2 - Width / 2);
                            scaleOffset.Y = -(Height * Scale / 2 - Height / 2);
                        }

                        return;
                    }

                    scaleOffset = Vector2.Zero;
                }
            }
        }

        /// <summary>
        /// Pågående Animation?
        /// </summary>
        internal bool animation;

        /// <summary>
        /// Är animation färdig att använded?
        /// </summary>
        public bool IsLoaded { get { return isLoaded; } }

        /// <summary>
        /// Pågående Animation
        /// </summary>
        public bool IsAnimating { get { return animation; } }

        /// <summary>
        /// Timer för delay
        /// </summary>
        internal Core.Timer.SimpleTimer startWait = new Core.Timer.SimpleTimer();

        public event EventHandler OnFinished;

        /// <summary>
        /// Initierar en ny instans av SlotAnimation och anger Framecount.
        /// </summary>
        /// <param name="frameCount">Framecount.</param>
        public SlotAnimation(int frameCount)
        {
            // The defaults are 12 fps and looping; SymbolMovieAnimation overwrites the rate.
            this.animationFramesPerSecond = 12;
            this.animationFrameCount = frameCount;
            this.Type = AnimationType.Loop;
        }

        /// <summary>
        /// Updatering av spelet baserat på GameTime som skickats in.
        /// </summary>
        /// <param name="gameTime">Ett ögonblicksbild av spelets tid.</param>
        public virtual void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                if (animation)
                {
                    if (StartDelay != TimeSpan.Zero)
                    {
                        startWait.Update(gameTime);
                        // While the start delay runs, neither elapsedTime nor the index advances.
                        if (startWait.Enabled)
                            return;
                    }

                    

                    loopwait.Update(gameTime);
                    if (loopwait.Enabled)
                        return;

                    elapsedTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                    // This is integer division: 12 fps gives a threshold of 83 ms, not 83.3. An
                    // fps of 0 throws, and above 1000 the threshold is 0, so a frame advances on
                    // every update. At most one frame advances per update.
                    if (elapsedTime >= 1000 / animationFramesPerSecond)
                    {
                        animationIndex++;

                        // Loop wraps when the index reaches animationFrameCount, while other types
                        // stop one earlier. With 10 frames, a run-once animation ends with index 9
                        // still shown.
                        if (animationIndex >= animationFrameCount - (Type == AnimationType.Loop ? 0 : 1))
                        {
                            if (Type == AnimationType.Loop)
                            {
                                if (!loop)
                                    loop = true;

                                if (loop)
                                {
                                    // This wraps to LoopAt, not StartIndex. While loopwait runs,
                                    // Update returns early and Draw draws nothing, so the pause is
                                    // blank.
                                    animationIndex = LoopAt;
                                    if (LoopWait > TimeSpan.Zero)
                                        loopwait.Start(LoopWait);
                                }
                                else
                                    animationIndex = 0;
                            }
                            else
                            {
                                // IsAnimating is already false when the event fires; Enabled stays
                                // true until the next Update clears it.
                                animation = false;

                                // anropa finish event
                                if (OnFinished != null)
                                    OnFinished(this, EventArgs.Empty);
                            }
                        }

                        // Any time over the threshold is dropped, so long updates slow the
                        // animation rather than skipping frames.
                        elapsedTime = 0;
                    }
                }
                else
                {
                    // Writing the field bypasses the setter, so the index stays on the last shown
                    // frame instead of going back to StartIndex.
                    enabled = false;
                }
            }
        }

        /// <summary>
        /// Ladda innehåller som används av slotanimation
        /// </summary>
        /// <param name="content"></param>
        public virtual void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content) { }

        /// <summary>
        /// Avlwadda innehåller för slotanimation
        /// </summary>
        public virtual void ReleaseContent()
        {
            isLoaded = false;
        }

        /// <summary>
        /// Ritar ut animation.
        /// </summary>
        /// <param name="spriteBatch"></param>
        public virtual void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, bool batch) { }
    }

    /// <summary>
    /// Symbolanimation
    /// </summary>
    public class SymbolMovieAnimation : SlotAnimation
    {
        #region Fields

        /// <summary>
        /// Symbol Spritesheet
        /// </summary>
        internal SpriteSheetRuntime.SpriteSheet sheet;

        /// <summary>
        /// Sheet name
        /// </summary>
        string sheetName;

        /// <summary>
        /// blend additiv
        /// </summary>
        public bool BlendAdditive;

        #endregion

        #region Properties

        /// <summary>
        /// This tint is used only by the first Draw overload; the others take fadeColor instead.
        /// </summary>
        protected virtual Color Color { get { return Color.White; } }

        #endregion

        /// <summary>
        /// Initierar en ny instans av SymbolMovieAnimation.
        /// </summary>
        /// <param name="sheetName">Spritesheet</param>
        /// <param name="frameCount">Framecount</param>
        /// <param name="fps">Bilder per sekund.</param>
        public SymbolMovieAnimation(string sheetName, int frameCount, int fps) :
            base(frameCount)
        {
            this.sheetName = sheetName;
            this.animationFramesPerSecond = fps;
        }

        /// <summary>
        /// Ladda innehåll
        /// </summary>
        /// <param name="content"></param>
        public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            sheet = content.Load<SpriteSheetRuntime.SpriteSheet>(sheetName);

            // The size comes from frame 0, and scaleOffset assumes every frame has this size.
            this.Width = sheet.SourceRectangle(0).Width;
            this.Height = sheet.SourceRectangle(0).Height;

            isLoaded = true;
        }

        /// <summary>
        /// Avladda innehåll
        /// </summary>
        public override void ReleaseContent()
        {
            //
            // Vi vill ej underlätta releasen av spritesheetet då det kopierats ur innehållsmanagern,
            // och vi kan då genom dennas release av content ta innehållet och på så sätt slå
            // ut om något misstag begås.
            //
            if (sheet != null)
                this.sheet = null;

            base.ReleaseContent();
        }

        public SymbolMovieAnimation Clone()
        {
            SymbolMovieAnimation newAnimation = new SymbolMovieAnimation(sheetName, animationFrameCount, animationFramesPerSecond);
            // The clone shares the sheet instead of loading its own, and releasing one leaves the
            // other's reference in place. Only the sheet, size, frame count and fps are carried
            // over. StartIndex, LoopAt, the delays, Scale, Type and BlendAdditive start at their
            // defaults.
            newAnimation.sheet = this.sheet;
            newAnimation.Width = Width;
            newAnimation.Height = Height;
            newAnimation.isLoaded = true;
            return newAnimation;

        }

        /// <summary>
        /// Rita ut animation
        /// </summary>
        /// <param name="spriteBatch"></param>
        public override void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, bool batch)
        {
            if (loopwait.Enabled)
                return;

            if (Enabled && animationIndex >= 0)
            {
                drawPosition.X += DrawOffsetX;
                drawPosition.Y += DrawOffsetY;

                if (batch)
                    Core.SpriteBatchExt.SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendAdditive ? BlendState.Additive : BlendState.AlphaBlend);

                // The try/finally makes sure End follows Begin even if Draw throws, so the batch
                // is not left open. With batch false, the caller must already have begun the
                // SpriteBatch.
                try
                {
                    // The origin is Vector2.Zero, so rotation and scale pivot on the top-left
                    // corner. scaleOffset corrects for scale only.
                    spriteBatch.Draw(sheet.Texture, drawPosition + scaleOffset, sheet.SourceRectangle(animationIndex), Color, Rotation, Vector2.Zero, Scale, SpriteEffects.None, 0);
                }
                finally
                {
                    if (batch)
                        spriteBatch.End();
                }
            }
        }


        /// <summary>
        /// Rita ut animation.
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, Color fadeColor, bool batch)
        {
            if (loopwait.Enabled)
                return;

            if (Enabled && animationIndex >= 0)
            {
                drawPosition.X += DrawOffsetX;
                drawPosition.Y += DrawOffsetY;

                if (batch)
                    Core.SpriteBatchExt.SpriteBatchExtension.Begin(spriteBatch);

                try
                {
                    spriteBatch.Draw(sheet.Texture, drawPosition + scaleOffset, sheet.SourceRectangle(animationIndex), fadeColor, Rotation, Vector2.Zero, Scale, SpriteEffects.None, 0);
                }
                finally
                {
                    if (batch)
                        spriteBatch.End();
                }
            }
        }

        /// <summary>
        /// Rita ut animation i Vinkel med segment (srcRect)
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw(SpriteBatch spriteBatch, Vector2 drawPosition, Rectangle srcRect, Color fadeColor, bool batch)
        {
            if (loopwait.Enabled)
                return;

            if (Enabled && animationIndex >= 0)
            {
                if (batch)
                    Core.SpriteBatchExt.SpriteBatchExtension.Begin(spriteBatch);

                try
                {
                    // Only Y and Height come from srcRect; X and Width stay as in the frame. A
                    // frame at Y 200 with srcRect Y 30 and Height 40 samples rows 230 to 269.
                    // DrawOffsetX and DrawOffsetY are not applied here.
                    var r = sheet.SourceRectangle(animationIndex);
                    r.Y += (srcRect.Y);
                    r.Height = srcRect.Height;

                    spriteBatch.Draw(sheet.Texture, drawPosition + scaleOffset, r, fadeColor, Rotation, Vector2.Zero, Scale, SpriteEffects.None, 0);
                }
                finally
                {
                    if (batch)
                        spriteBatch.End();
                }
            }
        }

        /// <summary>
        /// Rita ut animation till destrect
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw(SpriteBatch spriteBatch, Rectangle destRect, Color fadeColor, bool batch)
        {
            if (loopwait.Enabled)
                return;

            if (Enabled && animationIndex >= 0)
            {
                if (batch)
                    Core.SpriteBatchExt.SpriteBatchExtension.Begin(spriteBatch);

                try
                {
                    // The frame is stretched into destRect; Scale, Rotation, scaleOffset and the
                    // draw offsets are ignored.
                    spriteBatch.Draw(sheet.Texture, destRect, sheet.SourceRectangle(animationIndex), fadeColor);
                }
                finally
                {
                    if (batch)
                        spriteBatch.End();
                }
            }
        }
    }
}
