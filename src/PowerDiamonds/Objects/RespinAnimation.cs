/*
 * Plays a one-shot respin intro as a state machine driven by Update. Sprites slide in, a spinning
 * supernova bursts with a particle explosion and glitter, and the tilted view flattens. After a
 * pause the sprites slide out, raising OnStartReels, and OnFinished follows when they are gone.
 * _state holds the phase, with -1 meaning idle. Drawing takes two passes: PostRender draws the
 * sliding sprites into an off-screen render target, then Draw maps that target through a
 * perspective BasicEffect whose world matrix Update recomputes in each phase. Draw relies on the
 * sheet, effect and target that LoadContent creates.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using SpriteSheetRuntime;

using RENNONEX.Core;
using RENNONEX.Core.RNG;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

using PowerDiamonds.Core.Particles;

namespace PowerDiamonds.Objects
{
    public class RespinAnimation : Widget
    {
        /// <summary>
        /// OnStartReels fires once, when the state 3 pause ends and the slide-out begins;
        /// OnFinished fires after the slide-out completes and Stop has hidden the widget.
        /// </summary>
        public event EventHandler OnStartReels;
        public event EventHandler OnFinished;

        protected SpriteSheet sheet;
        protected BasicEffect basicEffect;
        protected Matrix world;
        protected RenderTarget2D renderTarget;

        /// <summary>
        /// Drives the 2 s tilt back to flat in state 2.
        /// </summary>
        TimeBasedAnimation animation = new TimeBasedAnimation();
        /// <summary>
        /// Positions the sliding sprites in Draw: started for 400 ms in Start to slide in, and for
        /// 600 ms with -1 in state 3 to slide out. It is updated only in states 0 and 4, so it
        /// holds its value in between.
        /// </summary>
        TimeBasedAnimation animationMove = new TimeBasedAnimation();
        TimeBasedAnimation animationExplosion = new TimeBasedAnimation();
        /// <summary>
        /// Runs 800 ms from Start and sets the tilt and lift of the world matrix in states 0 and 1.
        /// </summary>
        TimeBasedAnimation animationMoveTrans = new TimeBasedAnimation();
        /// <summary>
        /// Alpha of the glow sprites (source rectangles 1 and 3), drawn under the plain ones.
        /// </summary>
        TimeBasedAnimation animationGlow = new TimeBasedAnimation();
        /// <summary>
        /// Scale and rotation of the supernova; rotation runs 20 s, so the supernova turns slowly
        /// through the rest of the sequence.
        /// </summary>
        TimeBasedAnimation animationSuperNovaScale = new TimeBasedAnimation();
        TimeBasedAnimation animationSuperNovaRot = new TimeBasedAnimation();
        /// <summary>
        /// Fades the supernova out from state 4 on, as 1 minus its position.
        /// </summary>
        TimeBasedAnimation animationNovaFade = new TimeBasedAnimation();
        SimpleTimer waitTimer = new SimpleTimer();

        /// <summary>
        /// -1 is idle, 0 to 4 are the phases handled in Update's switch.
        /// </summary>
        int _state = -1;
        GlitterEffects glitter;
        ParticleExplosion explosion;

        /// <summary>
        /// Rebuilt on every access from the current viewport, with the camera at z 480 looking at
        /// the origin. It also overwrites World with the current world matrix, so Draw must fetch
        /// it after Update has set world.
        /// </summary>
        protected BasicEffect TextEffect
        {
            get
            {
                Viewport vp = manager.GraphicsDevice.Viewport;
                Matrix projection = Matrix.CreateTranslation(-0.5f, -0.5f, 0) *
                    Matrix.CreatePerspectiveFieldOfView(
                        MathHelper.PiOver4,
                        vp.AspectRatio,
                        1, 10000);

                basicEffect.World = world;
                basicEffect.View = Matrix.CreateLookAt(new Vector3(0, 0, 480), Vector3.Zero, Vector3.Up);
                basicEffect.Projection = projection;

                return basicEffect;
            }
        }
        /// <summary>
        /// True only while PostRender is calling Draw, which picks the render-target pass instead
        /// of the composite pass.
        /// </summary>
        bool postRenderDraw = false;

        public bool Enabled
        {
            // True from Start until the slide-out in state 4 completes.
            get { return _state > -1; }
        }

        public RespinAnimation(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            glitter = new GlitterEffects(manager, this);
            glitter.Visible = false;
            explosion = new ParticleExplosion(manager, this);
            explosion.Visible = false;

            ManualLoading = true;
        }

        public void Start()
        {
            // A call while the sequence is running is ignored.
            if (_state < 0)
            {
                Visible = true;
                // The -1 Y scale mirrors the render target, whose Y grows downward, against the
                // view's Up vector; 0.5178 scales the whole image.
                world = Matrix.CreateScale(new Vector3(1, -1f, 1)) * Matrix.CreateScale(0.5178f);
                _state = 0;
                // The move finishes at 400 ms and switches to state 1, while the tilt keeps
                // running to 800 ms.
                animationMove.Start(TimeSpan.FromMilliseconds(400), 1);
                animationMoveTrans.Start(TimeSpan.FromMilliseconds(800), 1);
            }
        }

        public override void LoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
                sheet = content.Load<SpriteSheet>("Games/Fruits/Textures/respin");
                basicEffect = new BasicEffect(manager.GraphicsDevice);
                basicEffect.TextureEnabled = true;
                basicEffect.VertexColorEnabled = true;

                // Sized to the virtual resolution, not the back buffer, so the sprite coordinates
                // in the first pass match it.
                renderTarget = new RenderTarget2D(manager.GraphicsDevice, SpriteBatchExtension.VirtualWidth, SpriteBatchExtension.VirtualHeight,
                    false, manager.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24Stencil8);

                glitter.LoadContent(content);
                explosion.LoadContent(content);
            }
        }

        public override void UnLoadContent()
        {
            sheet = null;
            basicEffect.Dispose();
            basicEffect = null;
            renderTarget.Dispose();
            renderTarget = null;
            glitter.UnLoadContent();
            explosion.UnLoadContent();

            base.UnLoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // While idle nothing advances, including base.Update.
            if (_state < 0)
            {
                return;
            }

            // These advance in every active state; the rest advance only inside their own case.
            animationMoveTrans.Update(gameTime);
            animationGlow.Update(gameTime);
            animationSuperNovaScale.Update(gameTime);
            animationSuperNovaRot.Update(gameTime);
            animationNovaFade.Update(gameTime);
            glitter.Update(gameTime);
            explosion.Update(gameTime);

            switch (_state)
            {
                case 0:
                    {
                        // At a tilt position of 0.5, the image is rotated -15 degrees about X and
                        // lifted 10 units.
                        world = Matrix.CreateScale(new Vector3(1, -1f, 1)) * Matrix.CreateScale(0.5178f) * Matrix.CreateRotationX(MathHelper.ToRadians(-30 * animationMoveTrans.Position)) * Matrix.CreateTranslation(new Vector3(0, 20 * animationMoveTrans.Position, 0));
                        animationMove.Update(gameTime);
                        if (!animationMove.Enabled)
                        {
                            _state = 1;
                            animationExplosion.Start(TimeSpan.FromMilliseconds(150), 1);
                            animationSuperNovaScale.Start(TimeSpan.FromMilliseconds(150), 1);
                            // Starting the explosion and supernova here ties the burst to the
                            // moment the slide-in ends.
                            animationSuperNovaRot.Start(TimeSpan.FromSeconds(20), 1);
                            explosion.Start();
                        }
                        break;
                    }
                case 1:
                    {
                        animationExplosion.Update(gameTime);
                        // A random extra scale of 80 to 100 percent each frame makes the image
                        // jitter for the 150 ms burst, which animationExplosion only times.
                        world = Matrix.CreateScale(new Vector3(1, -1f, 1)) *
                            Matrix.CreateScale(0.5178f) *
                            Matrix.CreateRotationX(MathHelper.ToRadians(-30 * animationMoveTrans.Position)) *
                            Matrix.CreateTranslation(new Vector3(0, 20 * animationMoveTrans.Position, 0)) *
                            Matrix.CreateScale(CasinoRNG.GetNumberRange(80, 100) / 100f);
                        if (!animationExplosion.Enabled)
                        {
                            _state = 2;
                            animationGlow.Start(TimeSpan.FromMilliseconds(800), 1);
                            animation.Start(TimeSpan.FromSeconds(2), 1);

                            // Scatters 90 glitter points across x 200 to 1100 and y 20 to 660,
                            // each with a 0 to 200 ms delay.
                            for (int i = 0; i < 90; ++i)
                            {
                                glitter.AddStillLoop(new Vector2(CasinoRNG.GetNumberRange(200, 1100), CasinoRNG.GetNumberRange(20, 660)), TimeSpan.FromMilliseconds(CasinoRNG.GetNumberRange(0, 200)), Color.White);
                            }
                            glitter.Start();
                            glitter.FadeInTransition(TimeSpan.FromMilliseconds(100));
                        }
                        break;
                    }
                case 2:
                    {
                        animation.Update(gameTime);
                        // Eases from -30 degrees and a 20-unit lift back to flat over 2 s; at
                        // position 0.5 that is -15 degrees and 10 units.
                        world = Matrix.CreateScale(new Vector3(1, -1f, 1)) * Matrix.CreateScale(0.5178f) * Matrix.CreateRotationX(MathHelper.ToRadians(-30 + 30 * animation.Position)) * Matrix.CreateTranslation(new Vector3(0, 20 - 20 * animation.Position, 0));
                        if (!animation.Enabled)
                        {
                            _state = 3;
                            // Holds for 1 s while the explosion switches to flares.
                            waitTimer.Start(TimeSpan.FromMilliseconds(1000));
                            explosion.StartFlares();
                        }
                        break;
                    }
                case 3:
                    {
                        waitTimer.Update(gameTime);
                        if (!waitTimer.Enabled)
                        {
                            animationMove.Start(TimeSpan.FromMilliseconds(600), -1);
                            animationGlow.Start(TimeSpan.FromMilliseconds(300), -1);
                            animationNovaFade.Start(TimeSpan.FromMilliseconds(300), 1);
                            glitter.FadeOutTransition(TimeSpan.FromMilliseconds(200));
                            // The state is advanced before the event, so a handler sees the
                            // slide-out phase with Enabled still true.
                            _state = 4;
                            if (OnStartReels != null)
                            {
                                OnStartReels(this, EventArgs.Empty);
                            }
                        }
                        break;
                    }
                case 4:
                    {
                        animationMove.Update(gameTime);
                        if (!animationMove.Enabled)
                        {
                            // Idle is set and Stop runs before OnFinished, so a handler may call
                            // Start again straight away.
                            _state = -1;
                            Stop();
                            if (OnFinished != null)
                            {
                                OnFinished(this, EventArgs.Empty);
                            }
                        }
                        break;
                    }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Halts every animation, resets the nova fade and supernova scale, and hides the widget;
        /// it leaves _state to its caller.
        /// </summary>
        protected void Stop()
        {
            animation.Stop();
            animationMove.Stop();
            animationExplosion.Stop();
            animationMoveTrans.Stop();
            animationGlow.Stop();
            animationSuperNovaScale.Stop();
            animationSuperNovaRot.Stop();
            animationNovaFade.Stop();
            animationNovaFade.Reset(1);
            animationSuperNovaScale.Reset(1);
            glitter.Stop();
            explosion.Stop();
            Visible = false;
        }

        /// <summary>
        /// Renders the slide pass into renderTarget, then switches back to the game's own target.
        /// This requires manager.Game to be a PowerSevens.SlotmachineGame, or the cast throws; the
        /// switch happens even while idle, when Draw draws nothing.
        /// </summary>
        public override void PostRender(SpriteBatch spriteBatch)
        {
            manager.GraphicsDevice.SetRenderTarget(renderTarget);
            manager.GraphicsDevice.Clear(Color.Transparent);
            postRenderDraw = true;
            try
            {
                Draw(spriteBatch);
            }
            finally
            {
                postRenderDraw = false;
                manager.GraphicsDevice.SetRenderTarget(((PowerSevens.SlotmachineGame)manager.Game)._renderTarget);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (_state < 0)
            {
                return;
            }

            if (postRenderDraw)
            {
                SpriteBatchExtension.Begin(spriteBatch);
                try
                {
                    // Top sprites move from y -600 to 60 and bottom sprites from 960 to 240 as the
                    // move position goes from 0 to 1. Each glow sprite is drawn before its plain
                    // counterpart.
                    spriteBatch.Draw(sheet.Texture, new Vector2((manager.ScreenRect.Width / 2) - (sheet.SourceRectangle(1).Width / 2), -600 + (660 * animationMove.Position)), sheet.SourceRectangle(1), FadeColor * animationGlow.Position);
                    spriteBatch.Draw(sheet.Texture, new Vector2((manager.ScreenRect.Width / 2) - (sheet.SourceRectangle(3).Width / 2), 960 - (720 * animationMove.Position)), sheet.SourceRectangle(3), FadeColor * animationGlow.Position);
                    spriteBatch.Draw(sheet.Texture, new Vector2((manager.ScreenRect.Width / 2) - (sheet.SourceRectangle(0).Width / 2), -600 + (660 * animationMove.Position)), sheet.SourceRectangle(0), FadeColor);
                    spriteBatch.Draw(sheet.Texture, new Vector2((manager.ScreenRect.Width / 2) - (sheet.SourceRectangle(2).Width / 2), 960 - (720 * animationMove.Position)), sheet.SourceRectangle(2), FadeColor);
                }
                finally
                {
                    spriteBatch.End();
                }
            }
            else
            {
                // Layer order: the supernova first, the explosion behind the image until state 3,
                // then the projected image, then the explosion in front from state 3 on.
                DrawSuperNova(spriteBatch);

                if (_state < 3)
                {
                    explosion.Draw(spriteBatch);
                }

                TextEffect.Texture = renderTarget;
                SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, null, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, TextEffect);
                // The origin (640, 385) puts that pixel of the target at the world origin, which
                // is the pivot for the tilt and the jitter scale.
                spriteBatch.Draw(renderTarget, Vector2.Zero, null, Color, 0f, new Vector2(640f,
                    385f), 1f, SpriteEffects.None, 0f);

                spriteBatch.End();

                if (_state >= 3)
                {
                    explosion.Draw(spriteBatch);
                }
            }
        }

        protected void DrawSuperNova(SpriteBatch spriteBatch)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // Drawing at pos plus origin, with the center as origin, keeps the supernova
                // spinning about its own center, horizontally centered at y 80 for its top edge.
                Vector2 origin = new Vector2(sheet.SourceRectangle(4).Width / 2, sheet.SourceRectangle(4).Height / 2);
                Vector2 pos = new Vector2((manager.ScreenRect.Width / 2) - (sheet.SourceRectangle(4).Width / 2), 80);
                // Two copies spin in opposite directions at 2x and 3x the animated scale, sharing
                // the same fade.
                spriteBatch.Draw(sheet.Texture, pos + origin, sheet.SourceRectangle(4), FadeColor * (1 - animationNovaFade.Position), MathHelper.ToRadians(360 * animationSuperNovaRot.Position), origin, 2 * animationSuperNovaScale.Position, SpriteEffects.None, 0);
                spriteBatch.Draw(sheet.Texture, pos + origin, sheet.SourceRectangle(4), FadeColor * (1 - animationNovaFade.Position), MathHelper.ToRadians(-360 * animationSuperNovaRot.Position), origin, 3 * animationSuperNovaScale.Position, SpriteEffects.None, 0);

                // Glitter is drawn inside the supernova's batch, so it uses the same default Begin
                // settings.
                glitter.Draw(spriteBatch);
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
