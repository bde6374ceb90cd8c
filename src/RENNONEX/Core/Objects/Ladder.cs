/*
 * Runs a gamble ladder mini-game: a column of fourteen rungs, from 12000 at the top to 0 at the
 * bottom, with two playoff rungs, on which a won amount moves up or down. Start puts the stake on
 * a rung and blinks it against the rung it could win and the rung it could fall to. Each Push
 * draws from a shuffled list of 60 losses and 40 wins and climbs or drops. Falling to the last
 * rung ends the game. Update drives the per-state timers, the scroll easing and the button
 * enabling, and events report stop, loss and collect to the owner.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Objects;
using RENNONEX.Core.Particles;
using RENNONEX.Core.RNG;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;

#endregion

namespace RENNONEX.Core.Objects
{
    internal class Ladder : Widget
    {
        #region Fields

        /// <summary>
        /// Rungs ordered top to bottom: index 0 is the top prize and the last index is the losing
        /// rung. InitItems rebuilds them on each load and UnLoadContent clears them.
        /// </summary>
        private LadderItemList items = new LadderItemList();
        private Texture2D      texture;
        private string         textureName;
        /// <summary>
        /// Half the texture width, because the sheet holds normal rungs in the left column and
        /// highlighted rungs in the right.
        /// </summary>
        private int            itemWidth;
        private Vector2        position;
        /// <summary>
        /// Vertical scroll added to position by Position; UpdateScroll eases it toward destScrollY.
        /// </summary>
        private Vector2        offset = Vector2.Zero;
        private bool           active;
        private LadderState    ladderState;

        private Texture2D      winborder;

        private int            selectedIndex;
        /// <summary>
        /// The rung lit in the current blink; it alternates between switchFirstIndex, the rung
        /// reached on a win, and switchLastIndex, the rung reached on a loss.
        /// </summary>
        private int            switchIndex;
        private int            switchFirstIndex;
        private int            switchLastIndex;
        /// <summary>
        /// Offset, from -1 to -4, of the rung the playoff animation lights above selectedIndex; it
        /// keeps its value from one playoff to the next.
        /// </summary>
        private int            payoffIndex;

        /// <summary>
        /// Scroll target; ScrollTo restarts the animation only when this changes.
        /// </summary>
        private int            destScrollY;

        private SimpleTimer    timerSwitch = new SimpleTimer();
        private SimpleTimer    timerPlayoff = new SimpleTimer();
        /// <summary>
        /// Delays the fade-out after a collect (400 ms) or a loss (1000 ms).
        /// </summary>
        private SimpleTimer timerState = new SimpleTimer();
        /// <summary>
        /// Short debounce after each Push; Push does nothing while it runs.
        /// </summary>
        private SimpleTimer timerClick = new SimpleTimer();

        private TimeBasedAnimation timerScroll = new TimeBasedAnimation();

        private TimeSpan       switchInterval = TimeSpan.FromMilliseconds(220);
        private TimeSpan       playoffInterval = TimeSpan.FromMilliseconds(20);

        /// <summary>
        /// Current winnings. They follow only Number rungs, so on a playoff rung they keep the last
        /// number, and they are zeroed on loss or stop.
        /// </summary>
        private int            punkte;

        /// <summary>
        /// True only until the first CalculateSwitchIndexes after Start, so a low starting rung can
        /// drop to its neighbour instead of straight to the bottom.
        /// </summary>
        private bool           start;

        private LadderButton btnGamble;
        private LadderButton btnCollect;

        private ParticleFireWorks fireworks;
        /// <summary>
        /// Name of the playoff sound played last; empty until the first playoff.
        /// </summary>
        private string playoff_asset = "";

        /// <summary>
        /// Static and volatile because the pool thread started by BeginLoading clears it while
        /// Update reads it on the game thread to keep both buttons disabled.
        /// </summary>
        public static volatile bool IsLoading;

        #endregion

        #region Properties

        public bool Active
        {
            get { return active; }
        }

        public override Vector2 Position
        {
            get { return position + offset; }
            set { position = value; }
        }

        public int Punkte
        {
            get { return punkte; }
        }

        public bool GameWon;

        public bool CanCollect
        {
            get
            {
                // Collecting is blocked after a loss and while the ladder is still scrolling.
                return ladderState != LadderState.GameOver && !timerScroll.Enabled;
            }
        }

        public bool GameOver
        {
            get
            {
                return ladderState == LadderState.GameOver;
            }
        }
        #endregion

        #region Events

        public event EventHandler OnStop;
        public event EventHandler OnLoose;
        public event EventHandler AfterLoose;

        public event EventHandler OnClickGamble;
        public event EventHandler OnClickCollect;
        #endregion

        /// <summary>
        /// ManualLoading is set here, and content is later loaded through ManualLoadContent in
        /// ThreadLoadContent. The chance list is built once and kept for the widget's lifetime.
        /// </summary>
        public Ladder(IWidgetManager manager, IWidget parent, string textureName) : base(manager, parent)
        {
            ManualLoading = true;
            this.textureName = textureName;
            this.position = new Vector2(711, -752);

            btnGamble = new LadderButton(manager, this);
            btnGamble.ButtonType = LadderButtonType.Gamble;
            btnGamble.Visible = false;
            btnGamble.Position = new Vector2(166, 450);
            btnGamble.OnClick += btnGamble_OnClick;

            btnCollect = new LadderButton(manager, this);
            btnCollect.ButtonType = LadderButtonType.Collect;
            btnCollect.Visible = false;
            btnCollect.Position = new Vector2(946, 450);
            btnCollect.OnClick += btnCollect_OnClick;

            fireworks = new ParticleFireWorks(manager, this); 

            InitChances();
        }

        /// <summary>
        /// Same effect as tapping the collect button, including its state change and 400 ms delay.
        /// </summary>
        public void Collect()
        {
            btnCollect_OnClick(this, EventArgs.Empty);
        }

        /// <summary>
        /// Plays the collect sound, enters Collect state, lights only the current rung and starts
        /// the 400 ms delay that Update turns into fade-out and OnClickCollect.
        /// </summary>
        private void btnCollect_OnClick(object sender, EventArgs e)
        {
            manager.SoundManager.PlayMusic("ladder_collect", false);
            ladderState = LadderState.Collect;
            ResetHot();
            items[selectedIndex].Hot = true;
            timerState.Start(TimeSpan.FromMilliseconds(400));
        }

        /// <summary>
        /// The ladder itself does not move here; a rung change needs a call to Push.
        /// </summary>
        private void btnGamble_OnClick(object sender, EventArgs e)
        {
            if (OnClickGamble != null)
                OnClickGamble(this, EventArgs.Empty);
        }

        public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            if (CanLoadContent)
            {
                fireworks.LoadContent(content);

                btnGamble.LoadContent(content);
                btnCollect.LoadContent(content);

                texture = content.Load<Texture2D>(textureName);

                winborder = content.Load<Texture2D>(@"Core/Textures/ladder/ladderwinborder");

                // InitItems builds its source rectangles from this width, so it can run only after
                // the texture is loaded.
                itemWidth = texture.Width / 2;

                InitItems();
            }
            base.LoadContent(content);
        }

        public override void UnLoadContent()
        {
            // Cleared so the next LoadContent can rebuild the rungs without duplicates.
            this.items.Clear();
            fireworks.UnLoadContent();

            texture = null;
            winborder = null;

            btnGamble.UnLoadContent();
            btnCollect.UnLoadContent();
            
            base.UnLoadContent();
        }

        public override void FadeInTransition(TimeSpan time)
        {
            btnCollect.FadeInTransition(time);
            btnGamble.FadeInTransition(time);
            fireworks.FadeInTransition(time);
 
            base.FadeInTransition(time);
        }

        public override void FadeOutTransition(TimeSpan time)
        {
            btnCollect.FadeOutTransition(time);
            btnGamble.FadeOutTransition(time);
            fireworks.FadeOutTransition(time);
 
            base.FadeOutTransition(time);
        }

        /// <summary>
        /// After fading out, the ladder is stopped, and its sounds and the shared ladder content
        /// are released until loaded again.
        /// </summary>
        protected override void DoAfterOutTransition()
        {
            this.Stop();
            ReleaseContent();
            base.DoAfterOutTransition();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            try
            {
                // Rungs are stacked downward by their own heights, and a hot rung is drawn from
                // the right column.
                int dy = 0;
                foreach (LadderItem item in items)
                {
                    spriteBatch.Draw(texture, Position + new Vector2(0, dy), item.Hot ? item.SourceRectHot : item.SourceRect, FadeColor);
                    dy += item.Height;
                }
            }
            finally
            {
                spriteBatch.End();
            }

            if (ladderState == LadderState.TopWin)
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);
                try
                {
                    spriteBatch.Draw(winborder, Position - new Vector2(16, 18), FadeColor);
                    // A second copy with a small random shift each frame makes the additive border
                    // shimmer on a top win.
                    spriteBatch.Draw(winborder, Position - new Vector2(16, 18) + new Vector2(CasinoRNG.GetNumberRange(-5, 5), CasinoRNG.GetNumberRange(-5, 5)), FadeColor);
                }
                finally
                {
                    spriteBatch.End();
                }
            }

            btnGamble.Draw(spriteBatch);
            btnCollect.Draw(spriteBatch);
            fireworks.Draw(spriteBatch);
        }

        public override void Update(GameTime gameTime)
        {
            this.UpdateScroll(gameTime);
            this.timerClick.Update(gameTime);
            btnCollect.Update(gameTime);
            // Button availability is recomputed every frame from loading, scroll and state. Gamble
            // stays usable while scrolling but is off after a top win, where only collect remains.
            btnCollect.Enabled = !IsLoading && this.CanCollect && !GameOver && !(ladderState == LadderState.Collect);
            btnGamble.Enabled = !IsLoading &&  !GameOver &&  ladderState != LadderState.Collect && !(ladderState == LadderState.TopWin);
            btnGamble.Update(gameTime);
            fireworks.Update(gameTime);

            switch (ladderState)
            {
                case LadderState.Playoff:
                    this.UpdatePayoffAnimation(gameTime);
                    break;

                case LadderState.Switch:
                    this.UpdateSwitching(gameTime);
                    break;

                // Waits for the 1000 ms timer started at the loss, then fades out and raises
                // AfterLoose; OnLoose was already raised when the loss happened.
                case LadderState.GameOver:
                    if (timerState.Enabled)
                    {
                        timerState.Update(gameTime);
                        if (!timerState.Enabled)
                        {
                            FadeOutTransition(TimeSpan.FromMilliseconds(200));
                            if (AfterLoose != null)
                                AfterLoose(this, EventArgs.Empty);
                        }
                    }
                    break;

                // Waits for the 400 ms timer started by the collect click, then fades out and
                // raises OnClickCollect.
                case LadderState.Collect:
                    if (timerState.Enabled)
                    {
                        timerState.Update(gameTime);
                        if (!timerState.Enabled)
                        {
                            FadeOutTransition(TimeSpan.FromMilliseconds(200));
                            if (OnClickCollect != null)
                                OnClickCollect(this, EventArgs.Empty);
                        }
                    }
                    break;

                case LadderState.None:
                    break;

            }
            
            base.Update(gameTime);
        }

        /// <summary>
        /// Input goes only to the two buttons; rung moves come from Push.
        /// </summary>
        public override void HandleInput(TouchCollection touchState, List<GestureSample> gestures)
        {
            btnGamble.HandleInput(touchState, gestures);
            btnCollect.HandleInput(touchState, gestures);
        }

        /// <summary>
        /// Puts the stake on the rung found by FindIndex and starts blinking between its two
        /// targets. The scroll is chosen from the upper target: 780 for rungs 0–3, 396 for rungs
        /// 4–7, none below that.
        /// </summary>
        public void Start(int value)
        {
            FadeInTransition(TimeSpan.FromMilliseconds(200));
            this.position = new Vector2(470, -752);
            this.offset = Vector2.Zero;
            this.destScrollY = 0;

            // Marks the first switch calculation, so a low starting rung drops to its neighbour
            // rather than to the bottom.
            this.start = true;

            punkte = value;

            selectedIndex = FindIndex(value);

            timerSwitch.Start(switchInterval);
            CalculateSwitchIndexes(ref switchFirstIndex, ref switchLastIndex, false);

            // Switch state makes Update blink between the two targets.
            ladderState = LadderState.Switch;

            if (switchFirstIndex <= 3)
            {
                ScrollTo(780);
            }
            else if (switchFirstIndex < 8)
            {
                ScrollTo(396);
            }
            active = true;

            manager.SoundManager.PlayMusic("ladder_suspense", true);
        }

        /// <summary>
        /// Ignored when inactive, after a loss (which has its own fade-out path) or while
        /// scrolling. Otherwise it resets state, points, highlights and sounds and raises OnStop.
        /// </summary>
        public void Stop()
        {
            if (!active)
                return;

            if (ladderState == LadderState.GameOver)
                return;

            if (this.timerScroll.Enabled)
                return;

            active = false;

            this.ladderState = LadderState.None;

            timerSwitch.Stop();
            timerPlayoff.Stop();

            punkte = 0;
            ResetHot();
            fireworks.Stop();

            Stop_PlayOff();

            manager.SoundManager.StopMusic("ladder_suspense");
            manager.SoundManager.StopSong();

            if (OnStop != null)
                OnStop(this, EventArgs.Empty);
        }

        /// <summary>
        /// Moves the stake one step for a gamble; ignored when inactive, while scrolling or within
        /// 80 ms of the previous push.
        /// </summary>
        public void Push()
        {
            if (!active)
                return;

            if (this.timerScroll.Enabled)
                return;

            if (this.timerClick.Enabled)
                return;

            // A push succeeds when the draw hits a 1, and always when the stake sits on a playoff
            // rung, which then decides its own jump.
            bool chance = CheckChance();

            if (chance || items[selectedIndex].ItemType == LadderItemType.Playoff)
            {
                // A win from rung 1 reaches the top prize at index 0 and enters TopWin, where
                // gamble is disabled and only collect remains.
                if (selectedIndex == 1)
                {
                    selectedIndex = 0;
                    ResetHot();
                    items[0].Hot = true;
                    this.ladderState = LadderState.TopWin;
                    UpdatePunkte();
                    fireworks.Start();
                    manager.SoundManager.StopMusic("ladder_suspense");
                    manager.SoundManager.PlaySong("ladder_win", false, 0.45f);
                }
                else if (items[selectedIndex].ItemType == LadderItemType.Playoff)
                {
                    // pushed a playoff
                    selectedIndex = selectedIndex - CasinoRNG.GetNumberRange(1, selectedIndex == 4 ? 4 : 5);
                    
                    // The stake has just moved up from the playoff rung by a random count, with a
                    // smaller cap from index 4; for example, a draw of 3 from index 8 lands on
                    // index 5 (1500). Both timers stop before the next animation is chosen.
                    timerPlayoff.Stop();
                    timerSwitch.Stop();
                    
                    // Check, maybe new index is a playoff too
                    if (items[selectedIndex].ItemType == LadderItemType.Playoff)
                    {
                        // Start playoff animation
                        timerPlayoff.Start(playoffInterval);
                        // Landing on a playoff again (index 4 from 8) restarts the playoff
                        // animation, and the scroll target depends on which section the rung is
                        // in.
                        ladderState = LadderState.Playoff;
                        ResetHot();
                        items[selectedIndex].Hot = true;

                        if (selectedIndex == 8 || selectedIndex == 7)
                        {
                            ScrollTo(398);
                        }

                        if (selectedIndex == 4 || selectedIndex == 3)
                        {
                            ScrollTo(780);
                        }

                        manager.SoundManager.StopMusic("ladder_suspense");
                        Play_PlayOff();
                        manager.SoundManager.PlayMusicNew("ladder_up");
                    }
                    else
                    {
                        // Start switching animation
                        timerSwitch.Start(switchInterval);
                        // The targets are recalculated from the new rung with down false, so the
                        // rung directly above is used even if it is a playoff.
                        CalculateSwitchIndexes(ref switchFirstIndex, ref switchLastIndex, false);
                        ladderState = LadderState.Switch;

                        ResetHot();
                        items[selectedIndex].Hot = true;

                        UpdatePunkte();
                        Stop_PlayOff();
                        manager.SoundManager.PlayMusicNew("ladder_up");
                        manager.SoundManager.PlayMusic("ladder_suspense", true);
                    }
                }
                else
                {
                    // A normal win moves one rung up, to the win target computed earlier.
                    selectedIndex = switchFirstIndex;

                    // Set new hot button
                    if (items[selectedIndex].ItemType == LadderItemType.Playoff)
                    {
                        // Start playoff animation
                        timerPlayoff.Start(playoffInterval);
                        ladderState = LadderState.Playoff;
                        ResetHot();
                        items[selectedIndex].Hot = true;

                        // Only the two playoff rungs can be reached here: rung 8 scrolls to 398
                        // and rung 4 scrolls to 780.
                        if (selectedIndex == 8)
                        {
                            ScrollTo(398);
                        }

                        if (selectedIndex == 4)
                        {
                            ScrollTo(780);
                        }

                        manager.SoundManager.StopMusic("ladder_suspense");
                        Play_PlayOff();
                        manager.SoundManager.PlayMusicNew("ladder_up");
                    }
                    else
                    {
                        // Start switching animation
                        timerPlayoff.Stop();
                        // The blink timer is restarted so the new targets begin with a full 220 ms
                        // interval.
                        timerSwitch.Stop();
                        timerSwitch.Start(switchInterval);
                        ladderState = LadderState.Switch;
                        
                        ResetHot();
                        items[selectedIndex].Hot = true;
                        CalculateSwitchIndexes(ref switchFirstIndex, ref switchLastIndex, false);
                        UpdatePunkte();

                        // The scroll target follows the new rung: 398 at rung 7, 780 at rung 3.
                        if (selectedIndex == 7)
                        {
                            ScrollTo(398);
                        }

                        if (selectedIndex == 3)
                        {
                            ScrollTo(780);
                        }

                        Stop_PlayOff();
                        manager.SoundManager.PlayMusicNew("ladder_up");
                        manager.SoundManager.PlayMusic("ladder_suspense", true);
                    }
                }
            }
            else
            {
                // On a failed push the stake falls to the precomputed loss target.
                ResetHot();

                selectedIndex = switchLastIndex;
                items[selectedIndex].Hot = true;

                // Falling onto the last rung (value 0) loses: points are cleared, OnLoose is
                // raised at once, and the 1000 ms timerState leads to fade-out and AfterLoose in
                // Update.
                if (selectedIndex == this.items.Count - 1)
                {
                    // player is loosing
                    timerSwitch.Stop();
                    timerPlayoff.Stop();

                    ladderState = LadderState.GameOver;
                    active = false;

                    punkte = 0;

                    if (OnLoose != null)
                        OnLoose(this, EventArgs.Empty);

                    timerState.Start(TimeSpan.FromMilliseconds(1000));

                    manager.SoundManager.StopMusic("ladder_suspense");
                    manager.SoundManager.PlayMusic("ladder_loose", false);
                }
                else
                {
                    timerPlayoff.Stop();
                    timerSwitch.Start(switchInterval);
                    // Recalculated with down true, so a playoff directly above the new rung is
                    // skipped as the win target; for example, falling to index 9 gives a win
                    // target of 7, not the playoff at 8.
                    CalculateSwitchIndexes(ref switchFirstIndex, ref switchLastIndex, true);

                    UpdatePunkte();

                    ladderState = LadderState.Switch;

                    // The scroll follows the new win target: 0 for rungs 7–8 and 398 for rungs
                    // 3–4.
                    if (switchFirstIndex == 8 || switchFirstIndex == 7)
                    {
                        ScrollTo(0);
                    }

                    if (switchFirstIndex == 4 || switchFirstIndex == 3)
                    {
                        ScrollTo(398);
                    }

                    manager.SoundManager.PlayMusicNew("ladder_down");
                    manager.SoundManager.PlayMusic("ladder_suspense", true);
                }
            }

            // Each push that gets this far starts the 80 ms debounce; the early returns leave it
            // untouched.
            timerClick.Start(TimeSpan.FromMilliseconds(80));
        }

        /// <summary>
        /// Linear search from the top by rung value; returns -1 when no rung has that value.
        /// </summary>
        public int IndexOfValue(int value)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Value == value)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Sets the loading flags, which keep both buttons disabled, and loads the ladder content
        /// and sounds on a thread-pool thread; ThreadLoadContent clears the flags when it is done.
        /// </summary>
        public void BeginLoading()
        {
            IsLoading = true;
            manager.InGameLoading = true;

            System.Threading.ThreadPool.QueueUserWorkItem(ThreadLoadContent);
        }

        protected void ReleaseContent()
        {
            manager.SoundManager.RemoveMusic("ladder_collect");
            manager.SoundManager.RemoveMusic("ladder_down");
            manager.SoundManager.RemoveMusic("ladder_loose");
            manager.SoundManager.RemoveMusic("ladder_playoff");
            manager.SoundManager.RemoveMusic("ladder_playoff2");
            manager.SoundManager.RemoveMusic("ladder_suspense");
            manager.SoundManager.RemoveMusic("ladder_up");
            manager.SoundManager.RemoveSong("ladder_win");
            UnLoadContent();

            // Unloads the shared ladder content manager, then forces a garbage collection to
            // reclaim the released assets.
            this.manager.ContentByName("ladder").Unload();
            GC.Collect();
        }

        protected void ThreadLoadContent(object stateInfo)
        {
            ContentManager mySharedContent = manager.ContentByName("ladder");

            ManualLoadContent(mySharedContent);

            manager.SoundManager.LoadMusic(mySharedContent, "Core/Sounds/Ladder/ladder_collect");
            manager.SoundManager.LoadMusic(mySharedContent, "Core/Sounds/Ladder/ladder_down");
            manager.SoundManager.LoadMusic(mySharedContent, "Core/Sounds/Ladder/ladder_loose");
            manager.SoundManager.LoadMusic(mySharedContent, "Core/Sounds/Ladder/ladder_playoff");
            // The playoff sound is loaded a second time under another name, so Play_PlayOff can
            // alternate between the two copies.
            manager.SoundManager.LoadMusic(mySharedContent, "Core/Sounds/Ladder/ladder_playoff", "ladder_playoff2");
            manager.SoundManager.LoadMusic(mySharedContent, "Core/Sounds/Ladder/ladder_suspense");
            manager.SoundManager.LoadMusic(mySharedContent, "Core/Sounds/Ladder/ladder_up");
            manager.SoundManager.LoadSong(mySharedContent, "Core/Sounds/Ladder/ladder_win");

            // The flags are cleared only after every asset has loaded.
            manager.InGameLoading = false;
            IsLoading = false;
        }

        #region LadderMechanic

        /// <summary>
        /// Builds the fourteen rungs from fixed tables. Rows sit one below another in the texture,
        /// so each rung's source rectangle starts where the previous one ended; for example, rung 2
        /// starts at y = 124 + 123 = 247.
        /// </summary>
        protected void InitItems()
        {
            // Win per step, negative values are playoff steps
            int[] values = new int[14]
            {
                12000, 6500, 4000, 2500, -2, 1500, 1000, 500, -1, 240, 160, 80, 40, 0
            };

            int[] heights = new int[14]
            {
                124, 123, 116, 112, 107, 102, 97, 93, 89, 84, 79, 74, 69, 84
            };

            int posy = 0;
            for (int i = values.GetLowerBound(0); i <= values.GetUpperBound(0); i++)
            {
                LadderItem item = new LadderItem();
                // Negative entries mark the two playoff rungs at indexes 4 and 8; their Value is
                // not set here.
                if (values[i] >= 0)
                {
                    item.Value = values[i];
                    item.ItemType = LadderItemType.Number;
                }
                else if (values[i] < 0)
                {
                    item.ItemType = LadderItemType.Playoff;
                }
                item.Hot = false;
                item.SourceRect = new Rectangle(0, posy, itemWidth, heights[i]);
                item.SourceRectHot = new Rectangle(itemWidth, posy, itemWidth, heights[i]);
                item.Height = heights[i];
                this.items.Add(item);

                posy = posy + heights[i];
            }
        }

        /// <summary>
        /// Every 20 ms the playoff lights the selected rung plus one rung 1 to 4 above it, cycling
        /// through -1, -2, -3, -4 and back to -1; from index 8 that lights rungs 7, 6, 5 and 4 in
        /// turn.
        /// </summary>
        protected void UpdatePayoffAnimation(GameTime gameTime)
        {
            timerPlayoff.Update(gameTime);
            if (!timerPlayoff.Enabled)
            {
                // Check next index
                payoffIndex--;

                if (payoffIndex < -4)
                    payoffIndex = -1;

                ResetHot();
                items[selectedIndex].Hot = true;
                items[selectedIndex + payoffIndex].Hot = true;
                timerPlayoff.Start(playoffInterval);
            }
        }

        /// <summary>
        /// Every 220 ms the lit target toggles between the win rung and the loss rung while the
        /// selected rung stays lit; a switchIndex that matches neither moves to the win rung.
        /// </summary>
        protected void UpdateSwitching(GameTime gameTime)
        {
            timerSwitch.Update(gameTime);
            if (!timerSwitch.Enabled)
            {
                if (switchIndex == switchFirstIndex)
                {
                    switchIndex = switchLastIndex;
                }
                else
                {
                    switchIndex = switchFirstIndex;
                }

                ResetHot();
                items[selectedIndex].Hot = true;
                items[switchIndex].Hot = true;
                timerSwitch.Start(switchInterval);
            }
        }

        protected void ResetHot()
        {
            foreach (LadderItem item in items)
            {
                item.Hot = false;
            }
        }

        /// <summary>
        /// Computes the two rungs a push can reach: first is the rung above, with a playoff skipped
        /// only when moving down, and last is where a failed push drops. For example, from index 2
        /// first is 1 and last is forced to 5; from index 11 after the first call, last is the
        /// bottom rung 13.
        /// </summary>
        protected void CalculateSwitchIndexes(ref int first, ref int last, bool down)
        {
            // Von
            first = selectedIndex - 1;
            if (down && items[first].ItemType == LadderItemType.Playoff)
                first = first - 1;

            // The default loss target is the next rung down, clamped to the list and stepped past
            // a playoff. It is kept only for rungs 7 and 8, and for lower rungs on the first call
            // after Start.
            int lineup = selectedIndex + 1;
            // Posibility to walk out to the end
            if (lineup > items.Count-1)
                lineup = items.Count - 1;

            // Line up is not a number
            if (items[lineup].ItemType != LadderItemType.Number)
                lineup = lineup + 1;

            // Below index 8 a loss drops straight to the last rung, except on the first call after
            // Start. In the top section (rungs 0–3) a loss falls to rung 5 (1500), and for rungs
            // 4–6 it falls to rung 9 (240).
            if (selectedIndex > 8 && !start)
            {
                lineup = this.items.Count - 1;
            }
            else if (selectedIndex < 4)
            {
                lineup = 5;
            }
            else if (selectedIndex < 7)
            {
                lineup = 9;
            }

            last = lineup;

            start = false;
        }

        /// <summary>
        /// Maps a stake to a rung by scanning up from the bottom for the first rung worth at least
        /// the value. An exact match returns that rung; otherwise it returns the rung just below,
        /// skipping a playoff. For example, 100 finds 160 at index 10 and returns 11 (80). A stake
        /// above every rung returns the second-to-last index.
        /// </summary>
        protected int FindIndex(int value)
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i].Value >= value)
                {
                    if (items[i].Value == value)
                        return i;
                    else
                    {
                        //Check for Playoff index
                        int newIdx = i + 1;
                        if (newIdx < items.Count)
                        {
                            if (items[newIdx].ItemType == LadderItemType.Playoff)
                            {
                                return newIdx + 1;
                            }
                            else
                            {
                                return newIdx;
                            }
                        }
                        else
                        {
                            return i;
                        }
                    }
                }
            }
            return this.items.Count - 2;
        }
        #endregion

        #region Scroll

        /// <summary>
        /// Eases the offset to y over 500 ms; a call with the current target is ignored, so
        /// repeated calls do not restart the motion.
        /// </summary>
        protected void ScrollTo(int y)
        {
            if (destScrollY != y)
            {
                destScrollY = y;
                this.timerScroll.Start(TimeSpan.FromMilliseconds(500), 1);
            }
        }

        protected void UpdateScroll(GameTime gameTime)
        {
            if (this.timerScroll.Enabled)
            {
                this.timerScroll.Update(gameTime);
                if (!timerScroll.Enabled)
                {
                    this.offset = new Vector2(0.0f, destScrollY); ;
                }
                else
                {
                    // SmoothStep starts from the current offset each frame rather than the
                    // starting offset, so the motion closes in gradually; the final frame snaps
                    // exactly to the target.
                    this.offset = new Vector2(0.0f, MathHelper.SmoothStep(this.offset.Y, destScrollY, timerScroll.Position));
                }
            }
        }
        #endregion

        /// <summary>
        /// On a playoff rung the previous amount is kept.
        /// </summary>
        protected void UpdatePunkte()
        {
            if (this.items[selectedIndex].ItemType == LadderItemType.Number)
                punkte = items[selectedIndex].Value;
        }

        #region  Music

        /// <summary>
        /// The first playoff plays ladder_playoff; each later one stops the current copy and plays
        /// the other name, so the two loaded copies alternate.
        /// </summary>
        protected void Play_PlayOff()
        {
            if (playoff_asset == "")
            {
                playoff_asset = "ladder_playoff";
                manager.SoundManager.PlayMusic(playoff_asset, false);
                return;
            }

            manager.SoundManager.StopMusic(playoff_asset);
            if (playoff_asset == "ladder_playoff")
                playoff_asset = "ladder_playoff2";
            else
                playoff_asset = "ladder_playoff";
            manager.SoundManager.PlayMusic(playoff_asset, false);
        }

        protected void Stop_PlayOff()
        {
            manager.SoundManager.StopMusic(this.playoff_asset);
        }

        #endregion
        #region Chance List

        /// <summary>
        /// Adds 60 zeros and 40 ones and shuffles them in place with a Fisher–Yates pass;
        /// CheckChance reads random entries, so the 40-in-100 ratio is what counts.
        /// </summary>
        protected void InitChances()
        {
            for (int i = 1; i <= 60; i++)
            {
                chanceList.Add(0);
            }
            for (int i = 1; i <= 40; i++)
            {
                chanceList.Add(1);
            }

            int n = chanceList.Count;
            while (n > 1)
            {
                n--;
                int k = CasinoRNG.GetNumberRange(0, n + 1);
                int value = chanceList[k];
                chanceList[k] = chanceList[n];
                chanceList[n] = value;
            }
        }

        /// <summary>
        /// As a field initializer it exists before the constructor calls InitChances.
        /// </summary>
        List<int> chanceList = new List<int>();

        /// <summary>
        /// A drawn 1 means the push climbs.
        /// </summary>
        protected bool CheckChance()
        {
            int idx = CasinoRNG.GetNumberRange(0, chanceList.Count);
            return chanceList[idx] == 1;
        }

        #endregion
    }
}
