/*
 * Runs the slot machine's win animations and the screens drawn around them. AnimationPlayer builds
 * one SlotAnimation per animation type when it is constructed. It loads their content on request
 * from the "winanimation" content manager and advances the enabled ones it has queued.
 * SlotAnimations places those shared instances in a grid of five SlotLines by three slots, taken
 * from pay lines. It draws the normal layer itself, and draws the overlay and win-alert borders
 * when SlotAnimationsOverlay calls DrawOverlay. Cells with the same type share one instance, so
 * enabling or disabling a cell also affects every other cell of that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.UI;
using RENNONEX.Core.Widgets;
using SpriteSheetRuntime;
using SevensUp.Logic;
using SevensUp.Reels;

namespace SevensUp.Objects
{
  // all animations belong to an animation player
  public class AnimationPlayer : Widget
  {
    /// <summary>
    /// Set only by LoadAll. Once it is true, StartLoading does nothing and UnloadAnimations stops
    /// releasing content.
    /// </summary>
    private bool allLoaded;
    /// <summary>
    /// Static, so every AnimationPlayer shares it. Update returns early while StartLoading holds it
    /// set.
    /// </summary>
    private static bool isLoading;
    /// <summary>
    /// Holds one instance per SlotAnimationType, indexed by the enum's integer value.
    /// CreateAnimations fills indexes 0 through 10, and GetAnimation throws for any type outside
    /// that range.
    /// </summary>
    private readonly SlotAnimation[] animations = new SlotAnimation[11];
    /// <summary>
    /// Holds the animations that Update ticks. AddAnimation keeps it free of duplicates, and
    /// UnloadAnimations empties it.
    /// </summary>
    private readonly List<SlotAnimation> updateList = new List<SlotAnimation>(); // use a list since the collection doesn't change that often
    /// <summary>
    /// Holds animations waiting to be loaded one per call by LoadNextFromLoadList. The other load
    /// paths drop an entry from it once they have loaded that animation.
    /// </summary>
    private readonly List<SlotAnimation> loadList = new List<SlotAnimation>();
    public int Multiplier = 1;

    public AnimationPlayer(IWidgetManager manager, IWidget parent) : base(manager, parent)
    {
      // Only creates the animations. Content is loaded later by StartLoading, LoadAnimationDirect,
      // LoadAll or LoadNextFromLoadList.
      CreateAnimations();
    }

    public override void Update(GameTime gameTime)
    {
      // play all animations in the updateList
      if (isLoading)
      {
        return;
      }
      foreach (SlotAnimation aniPlayListItem in updateList)
      {
        // An animation enabled by SlotAnimations but never queued through AddAnimation is not
        // advanced here.
        if (aniPlayListItem.Enabled)
        {
          aniPlayListItem.Update(gameTime);
        }
      }
    }

    public override void UnLoadContent()
    {
      // Disables and unqueues the active animations before the base widget unloads its content.
      UnloadAnimations();
      base.UnLoadContent();
    }

    public void AddAnimation(SlotAnimationType aniType)
    {
      SlotAnimation animation = GetAnimation(aniType);
      // Several win lines can produce the same type. Without this check the shared instance would
      // get Update twice in one frame.
      if (!updateList.Contains(animation))
      {
        updateList.Add(animation);
      }
    }

    public void AddFromPayLines(PayLines lines, Slotmachine slotmachine)
    {
      List<SlotAnimationType> animationTypes = new List<SlotAnimationType>();
      // ToAnimationList fills the list with the types for the winning lines. AddAnimation then
      // drops any type that is already queued.
      lines.ToAnimationList(animationTypes, slotmachine);
      foreach (SlotAnimationType animationType in animationTypes)
      {
        AddAnimation(animationType);
      }
    }

    public SlotAnimation GetAnimation(SlotAnimationType aniType)
    {
      // Returns the shared instance, not a copy. Changing its Enabled affects every grid cell that
      // holds this type.
      return animations[(int)aniType];
    }

    public void StartLoading()
    {
      // if the animation already has it's own content reference use that one. otherwise use the winanimations content manager from hlv
      if (!allLoaded && updateList.Count > 0)
      {
        // Brackets the loading loop so Update skips ticking while content is loaded synchronously.
        // The whole block is skipped after LoadAll or when nothing is queued.
        isLoading = true;
        foreach (SlotAnimation anim in updateList)
        {
          // Already loaded animations are left alone. Each one loaded here is also removed from
          // loadList, so LoadNextFromLoadList won't handle it again.
          if (!anim.isLoaded)
          {
            anim.LoadContent(manager.ContentByName("winanimation"));
            RemoveFromLoadList(anim);
          }
        }
        isLoading = false;
      }
    }

    public void LoadAnimationDirect(SlotAnimationType aniType)
    {
      // load an animation without putting it into the updatelist
      SlotAnimation animation = GetAnimation(aniType);
      // Uses the same load path as StartLoading, for an animation that must be ready even though
      // this player's Update doesn't tick it.
      if (!animation.isLoaded)
      {
        animation.LoadContent(manager.ContentByName("winanimation"));
        RemoveFromLoadList(animation);
      }
    }

    // loads all animations at this aniPlayer (for the prev/next mode) this means no unloading at all
    public void LoadAll()
    {
      // On low-memory devices nothing is preloaded and allLoaded stays false. StartLoading then
      // keeps loading on demand, and UnloadAnimations keeps freeing content.
      if (manager.IsLowMemoryDevice)
      {
        return;
      }
      for (int i = animations.GetLowerBound(0); i <= animations.GetUpperBound(0); i++)
      {
        // Unlike the other load paths, this calls LoadContent on every type without checking
        // whether it is already loaded.
        animations[i].LoadContent(manager.ContentByName("winanimation"));
      }
      // From here on StartLoading returns at once, and UnloadAnimations only disables animations
      // instead of releasing them.
      allLoaded = true;
    }

    public void LoadNextFromLoadList()
    {
      // loads one animation of the list of outstanding ones slated for loading
      if (loadList.Count > 0)
      {
        // Always takes the head of the queue, so animations load in the order they were queued,
        // one per call.
        int index = 0;
        SlotAnimation anim = loadList[index];
        // An entry that is already loaded is simply removed from the queue.
        if (!anim.IsLoaded)
        {
          anim.LoadContent(manager.ContentByName("winanimation"));
        }
        loadList.RemoveAt(index);
      }
    }

    public void UnloadAnimations()
    {
      // set all animations in the updatelist to disabled
      // if memory is limited, also free resources
      foreach (SlotAnimation anim in updateList)
      {
        // The SlotAnimations draw loops skip disabled instances, so these disappear from the reels
        // immediately.
        anim.Enabled = false;
        // Content is freed only on a low-memory device where LoadAll never ran. Otherwise it stays
        // loaded for the next win.
        if (manager.IsLowMemoryDevice && !allLoaded)
        {
          anim.ReleaseContent();
        }
      }
      // After this, Update ticks nothing until AddAnimation queues animations again.
      updateList.Clear();
    }

    protected void CreateAnimations()
    {
      for (int i = animations.GetLowerBound(0); i <= animations.GetUpperBound(0); i++)
      {
        // The loop index is cast to SlotAnimationType, so array slot i holds the factory's object
        // for type i.
        animations[i] = AnimationFactory.CreateAnimation((SlotAnimationType)i, manager);
      }
    }

    protected void RemoveFromLoadList(SlotAnimation animation)
    {
      if (loadList.Contains(animation))
      {
        loadList.Remove(animation);
      }
    }
  }

  // animates normal sized sprite animations (diamond explosion, exclamation mark etc)
  public class SlotAnimations : Widget
  {
    private AnimationPlayer aniPlayer;
    /// <summary>
    /// The first index selects one of the five SlotLines and the second one of its three slots. A
    /// null cell draws nothing.
    /// </summary>
    private readonly SlotAnimation[,] animations = new SlotAnimation[5, 3];
    /// <summary>
    /// These animations are drawn in DrawOverlay rather than in Draw.
    /// </summary>
    private readonly SlotAnimation[,] animationsOverlay = new SlotAnimation[5, 3];
    /// <summary>
    /// Holds a win-alert border per cell. DrawOverlay draws it after the overlay animation in the
    /// same cell.
    /// </summary>
    private readonly SlotAnimation[,] winalertborder = new SlotAnimation[5, 3];
    private List<SlotLine> slotLines;
    private Slotmachine slotmachine;
    /// <summary>
    /// Holds the top-left corner of each cell, as computed by InitDrawPositions.
    /// </summary>
    private readonly Vector2[,] drawPositions = new Vector2[5, 3];
    private bool enabled;

    public bool Enabled
    {
      get { return enabled; }
      set
      {
        enabled = value;
        if (value)
        {
          // Positions are recomputed whenever the widget is enabled, so they follow the SlotLines'
          // current coordinates.
          InitDrawPositions();
        }
      }
    }

    protected Slotmachine Slotmachine => ((Slotmachine)Parent);

    public SlotAnimations(IWidgetManager manager, IWidget parent, AnimationPlayer aniPlayer, List<SlotLine> slotLines, Slotmachine slotmachine) : base(manager, parent)
    {
      this.aniPlayer = aniPlayer;
      this.slotLines = slotLines;
      this.slotmachine = slotmachine;
      // Computing the positions in the constructor makes them valid before Enabled is first set.
      InitDrawPositions();
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      if (Enabled)
      {
        for (int line = 0; line < 5; line++)
        {
          for (int slot = 0; slot < 3; slot++)
          {
            SlotAnimation animation = animations[line, slot];
            if ((animation != null) && animation.Enabled)
            {
              Vector2 drawPosition = drawPositions[line, slot];
              // Passing batch = true lets each animation begin and end its own sprite batch, so it
              // can pick its own blend state.
              animation.Draw(spriteBatch, drawPosition, 1.0f, true);
            }
          }
        }
      }
    }

    public void DrawOverlay(SpriteBatch spriteBatch)
    {
      if (Enabled)
      {
        // One batch covers every overlay cell, so the animations are drawn with batch = false. The
        // finally block keeps Begin and End paired even if a draw throws.
        SpriteBatchExtension.Begin(spriteBatch);
        try
        {
          for (int line = 0; line < 5; line++)
          {
            for (int slot = 0; slot < 3; slot++)
            {
              SlotAnimation animation = animationsOverlay[line, slot];
              if ((animation != null) && animation.Enabled)
              {
                Vector2 drawPosition = drawPositions[line, slot];
                animation.Draw(spriteBatch, drawPosition, 1.0f, false);
              }
              animation = winalertborder[line, slot];
              if ((animation != null) && animation.Enabled)
              {
                // Drawn after the overlay animation so the border appears on top of it.
                animation.Draw(spriteBatch, drawPositions[line, slot], 1.0f, false);
              }

              // draw the light separately so it does not cover the animation (must use the case move animation because those
              // symbols are drawn after addition to the slot)
              animation = animations[line, slot];
              // The light is drawn only where the normal-layer animation in this cell is running
              // and the SlotLine reports Light(slot) as false.
              if ((animation != null) && animation.Enabled && !slotLines[line].Light(slot))
              {
                slotLines[line].DrawLight(spriteBatch, slot, false);
              }
            }
          }
        }
        finally
        {
          spriteBatch.End();
        }
      }
    }

    public void Animate(int line, int slot, SlotAnimationType aniType, bool overlay, bool winalert)
    {
      if (overlay)
      {
        animationsOverlay[line, slot] = aniPlayer.GetAnimation(aniType);
        // Enabled is set only when it is off. An instance already playing for another cell of the
        // same type is left as it is.
        if (!animationsOverlay[line, slot].Enabled)
        {
          animationsOverlay[line, slot].Enabled = true;
        }
      }
      else
      {
        animations[line, slot] = aniPlayer.GetAnimation(aniType);
        if (!animations[line, slot].Enabled)
        {
          animations[line, slot].Enabled = true;
        }
        if (winalert)
        {
          // A Diamond gets the large border only in slot 0. In slots 1 and 2 the cell keeps
          // whatever border it already held, which may be null.
          if (aniType == SlotAnimationType.Diamond)
          {
            if (slot == 0)
            {
              winalertborder[line, slot] = aniPlayer.GetAnimation(SlotAnimationType.WinalertBorderLarge);
            }
          }
          else
          {
            winalertborder[line, slot] = aniPlayer.GetAnimation(SlotAnimationType.WinalertBorder);
          }
          // The null check is needed because a Diamond in slot 1 or 2 can leave this cell empty.
          if (winalertborder[line, slot] != null)
            winalertborder[line, slot].Enabled = true;
        }
      }
    }

    public void Animate(PayLine winLine, bool feature)
    {
      int sympos = 0;
      // ToSlotMap fills this map. Cells with 0 or -2 are skipped, values above 1 get the win-alert
      // border and the second WinPatternToType choice, and any other nonzero value animates
      // without a border.
      int[,] slotMap = new int[5, 3];
      winLine.ToSlotMap(ref slotMap, true, feature); // use modify nudge: diamonds get squeezed to middle row
      for (int line = slotMap.GetLowerBound(0); line <= slotMap.GetUpperBound(0); line++)
      {
        for (int slot = slotMap.GetLowerBound(1); slot <= slotMap.GetUpperBound(1); slot++)
        {
          if ((slotMap[line, slot] != 0) && (slotMap[line, slot] != -2))
          {
            // For example, a cell value of 2 passes true to WinPatternToType and also requests a
            // border for that cell.
            SlotAnimationType aniType = AnimationHelper.WinPatternToType(winLine.Symbol(sympos), slotMap[line, slot] > 1);
            Animate(line, slot, aniType, false, slotMap[line, slot] > 1);
            // show the center reels as lit (animation make the spinning stop and the light goes out)
            slotLines[line].SetAnimation(slot, true);
            if (winLine.Line < 11)
            {
              sympos += 1;
            }
          }
          if (winLine.Line == 11)
          {
            sympos += 1;
          }
        }
      }
    }

    // stop animation so the spinning is visible/centers are lit up after the win loop is done
    public void StopAnimation()
    {
      for (int line = 0; line < 5; line++)
      {
        for (int slot = 0; slot < 3; slot++)
        {
          // Cells keep their references, unlike Reset. Because the instances are shared, every
          // other user of them stops as well.
          SlotAnimation animation = animations[line, slot];
          if (animation != null)
          {
            animation.Enabled = false;
          }
          animation = winalertborder[line, slot];
          if (animation != null)
          {
            animation.Enabled = false;
          }
          animation = animationsOverlay[line, slot];
          if (animation != null)
          {
            animation.Enabled = false;
          }
        }
      }
    }

    public void Reset()
    {
      // Turning the widget off first stops Draw and DrawOverlay. The cells are then cleared so the
      // next Animate starts from an empty grid.
      Enabled = false;
      for (int line = 0; line < 5; line++)
      {
        for (int slot = 0; slot < 3; slot++)
        {
          SlotAnimation animation = animations[line, slot];
          if (animation != null)
          {
            animation.Enabled = false;
            animations[line, slot] = null;
          }
          animation = winalertborder[line, slot];
          if (animation != null)
          {
            animation.Enabled = false;
            winalertborder[line, slot] = null;
          }
          animation = animationsOverlay[line, slot];
          if (animation != null)
          {
            animation.Enabled = false;
            animationsOverlay[line, slot] = null;
          }
        }
      }
    }

    protected void InitDrawPositions()
    {
      // positions the animationsOverlay exactly on top of the winning symbols
      for (int line = 0; line < 5; line++)
      {
        // Each column starts at its SlotLine's X and slot 0's Y. For example, with SlotY(0) = 100
        // and ReelInfo.Height = 150, the slots sit at Y 100, 250 and 400.
        Vector2 position = new Vector2(slotLines[line].SlotX, slotLines[line].SlotY(0));
        for (int slot = 0; slot < 3; slot++)
        {
          drawPositions[line, slot] = position;
          position.Y += ReelInfo.Height;
        }
      }
    }

    protected Vector2 DrawPosition(Vector2 position)
    {
      return position;
    }
  }

  // animatos large diamond animations
  public class SlotAnimationsOverlay : Widget
  {
    private SlotAnimations animations;

    public SlotAnimationsOverlay(IWidgetManager manager, IWidget parent, SlotAnimations animations) : base(manager, parent)
    {
      this.animations = animations;
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      // Lets the overlay be drawn as a widget of its own, separately from SlotAnimations.Draw.
      // DrawOverlay repeats this Enabled check itself.
      if (animations.Enabled)
      {
        animations.DrawOverlay(spriteBatch);
      }
    }
  }

  // draws a black bar on top of the background
  public class BackgroundLight : Widget
  {
    private Texture2D texture;     // background image
    /// <summary>
    /// Multiplies black, so the default 0.6 covers the screen with black at 60% alpha when the
    /// transition is complete.
    /// </summary>
    public float Opacity = 0.6f; // how bright is the background

    public BackgroundLight(IWidgetManager manager, IWidget parent) : base(manager, parent)
    {
    }

    public override void LoadContent(ContentManager content)
    {
      // This texture is stretched over the whole ScreenRect in Draw.
      texture = content.Load<Texture2D>("Core/Textures/blank");
    }

    public override void UnLoadContent()
    {
      texture = null;
      base.UnLoadContent();
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      SpriteBatchExtension.Begin(spriteBatch);
      try
      {
        // The inherited transitionPosition scales the darkness as well. For example, Opacity 0.6
        // with transitionPosition 0.5 gives black at 30% alpha.
        spriteBatch.Draw(texture, manager.ScreenRect, Color.Black * Opacity * transitionPosition);
      }
      finally
      {
        spriteBatch.End();
      }
    }
  }

  // tracks which diamonds are on the tower screen. shows rotating diamond
  public class SymbolWinAnimation : Widget
  {
    private SpriteSheet sheet;
    private bool enabled;
    private Vector2 position;
    /// <summary>
    /// Its Position is the alpha of the highlight sprite drawn over the symbol.
    /// </summary>
    private readonly TimeBasedAnimation animation = new TimeBasedAnimation();

    public SlotSymbol Symbol;
    public bool DirectWin;

    public override Vector2 Position
    {
      get { return position; }
      set { position = value; }
    }

    public bool Enabled
    {
      set
      {
        // Acts only on a change, so setting true again doesn't restart a running spin.
        if (enabled != value)
        {
          enabled = value;
          if (enabled)
          {
            animation.Start(TimeSpan.FromMilliseconds(100), 1); //spin one time
          }
          else
          {
            animation.Stop();
          }
        }
      }
      get { return enabled; }
    }

    public SymbolWinAnimation(IWidgetManager manager, IWidget parent) : base(manager, parent)
    {
    }

    public override void LoadContent(ContentManager content)
    {
      sheet = content.Load<SpriteSheet>("Games/Fruits/Textures/main_sheet");
    }

    public override void UnLoadContent()
    {
      sheet = null;
    }

    public override void Update(GameTime gameTime)
    {
      if (enabled)
      {
        animation.Update(gameTime);
      }

      base.Update(gameTime);
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      if (enabled)
      {
        // diamond on the background pulsing both directions at once
        spriteBatch.Draw(sheet.Texture, Position, sheet.SourceRectangle((int)Symbol), Color.White);

        // draw the highlight as required
        int offset = 5;  // strip the big diamond into highlighted and not highligted sprites
        // With DirectWin on a non-Skull symbol, the highlight is sprite Symbol + 9 for Wild and
        // Symbol + 10 otherwise. In every other case it is Symbol + 5. For example, a symbol value
        // of 3 on a direct win uses sprite 13.
        if (DirectWin && (Symbol != SlotSymbol.Skull))
        {
          if (Symbol == SlotSymbol.Wild)
          {
            offset = 9;   // different offset for wilds (they have a different spin animation)
          }
          else
          {
            offset = 10; // offset for diamonds
          }
        }

        if (DirectWin && (Symbol != SlotSymbol.Skull))
        {
          // spin one time
          spriteBatch.Draw(sheet.Texture, Position, sheet.SourceRectangle(((int)(Symbol)) + offset), Color.White * animation.Position);
        }
        else
        {
          spriteBatch.Draw(sheet.Texture, Position, sheet.SourceRectangle(((int)(Symbol)) + offset), Color.White * animation.Position);
        }
      }
    }
  }

  // display the symbol being wagered on
  public class Tower : Widget
  {
    private SpriteSheet sheet;
    private Vector2 position;
    private int level;
    public SlotSymbol Symbol;
    public int Bet;

    public int Level
    {
      get { return level; }
      set
      {
        // The setter clamps values above 7 but not below 0, so a negative level is kept as it is.
        if (level != value)
        {
          level = value;
        }
        if (level > 7)
        {
          level = 7;
        }
      }
    }

    /// <summary>
    /// Level 1 reads multiplier index 0 and level 7 reads index 6, multiplied by Bet and truncated
    /// to int.
    /// </summary>
    public int CurrentWin => (int)(OddsTable.GetMultiplierLevel(Symbol, level - 1) * Bet);

    public override Vector2 Position
    {
      get { return position; }
      set { position = value; }
    }

    public Tower(IWidgetManager manager, IWidget parent) : base(manager, parent)
    {
    }

    public override void LoadContent(ContentManager content)
    {
      sheet = content.Load<SpriteSheet>("Games/Fruits/Textures/main_sheet");
    }

    public override void UnLoadContent()
    {
      sheet = null;
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      SpriteBatchExtension.Begin(spriteBatch);

      try
      {
        // The top field is drawn up and to the left of Position.
        Vector2 off = Position - new Vector2(14, 60);
        // background
        if (level == 7)
        {
          spriteBatch.Draw(sheet.Texture, off, sheet.SourceRectangle((int)SheetType.TowerTopField_Hot), FadeColor);
        }
        else
        {
          spriteBatch.Draw(sheet.Texture, off, sheet.SourceRectangle((int)SheetType.TowerTopField), FadeColor);
        }

        // double up win amount
        int win = (int)(OddsTable.GetMultiplierLevel(Symbol, 6) * Bet * 0.4f);
        // The header shows 40% of the top multiplier times Bet, truncated. For example, multiplier
        // 50 with Bet 2 gives 40.
        if (level == 7)
        {
          TextHelper.DrawScore(spriteBatch, sheet, (int)SheetType.TowerFont_Hot, win, off + new Vector2(128, 26), 0, 1, TextAlignment.taCenter, Color.White, false); // title
        }
        else
        {
          TextHelper.DrawScore(spriteBatch, sheet, (int)SheetType.TowerFont, win, off + new Vector2(128, 26), 0, 1, TextAlignment.taCenter, Color.White, false); // title
        }

        // The scale starts below the arrow sprite's height plus 12 pixels.
        Vector2 off2 = new Vector2(0, sheet.SourceRectangle((int)SheetType.TowerArrow).Height + 12);
        // bottom of scale
        spriteBatch.Draw(sheet.Texture, Position + off2, sheet.SourceRectangle((int)SheetType.Tower), FadeColor);

        // the bars to pick
        if (Level > 0)
        {
          // Each rung is 64 pixels tall, counted from the top. Level 7 gives ofs 0 and Level 3
          // gives 256, so the hot image is cropped from the top and only the lowest Level rungs
          // glow.
          int ofs = (7 - Level) * 64;
          if (Level > 1)
          {
            Rectangle src = sheet.SourceRectangle((int)SheetType.Tower_Hot2);
            src.Y += ofs;
            src.Height -= ofs;
            spriteBatch.Draw(sheet.Texture, Position + new Vector2(14, 14 + ofs) + off2, src, FadeColor);
          }
          // The border marks the highest lit rung, at the same ofs as the cropped hot image.
          spriteBatch.Draw(sheet.Texture, Position - new Vector2(21, 0) + new Vector2(0, ofs + 8) + off2, sheet.SourceRectangle((int)SheetType.TowerBorder), FadeColor);
        }
        // current picked amounts
        for (int i = 0; i < 7; i++)
        {
          // Row i from the top shows multiplier 6 - i. For example, at Level 3 rows 4, 5 and 6
          // pass the test below and use the hot font.
          int wonCrdts = (int)(OddsTable.GetMultiplierLevel(Symbol, 6 - i) * Bet);
          if (7 - i <= Level)
          {
            TextHelper.DrawScore(spriteBatch, sheet, (int)SheetType.TowerFont_Hot, wonCrdts, Position + new Vector2(sheet.SourceRectangle((int)SheetType.Tower).Width / 2, 26 + (i * 64)) + off2, 0, 1, TextAlignment.taCenter, Color.White, false);
          }
          else
          {
            TextHelper.DrawScore(spriteBatch, sheet, (int)SheetType.TowerFont, wonCrdts, Position + new Vector2(sheet.SourceRectangle((int)SheetType.Tower).Width / 2, 26 + (i * 64)) + off2, 0, 1, TextAlignment.taCenter, Color.White, false);
          }
        }
        // title
        if (level == 7)
        {
          spriteBatch.Draw(sheet.Texture, Position + new Vector2(sheet.SourceRectangle((int)SheetType.Tower).Width / 2 - sheet.SourceRectangle((int)SheetType.TowerArrow).Width / 2, 21), sheet.SourceRectangle((int)SheetType.TowerArrow_Hot), FadeColor);
        }
        else
        {
          spriteBatch.Draw(sheet.Texture, Position + new Vector2(sheet.SourceRectangle((int)SheetType.Tower).Width / 2 - sheet.SourceRectangle((int)SheetType.TowerArrow).Width / 2, 21), sheet.SourceRectangle((int)SheetType.TowerArrow), FadeColor);
        }

        // draw "x2" title
        if (level == 7)
        {
          // This is the same arrow sprite drawn at half scale, 86 pixels above Position.
          spriteBatch.Draw(sheet.Texture, Position + new Vector2(sheet.SourceRectangle((int)SheetType.Tower).Width / 2 - sheet.SourceRectangle((int)SheetType.TowerArrow).Width / 2 + 40, -86), sheet.SourceRectangle((int)SheetType.TowerArrow_Hot), FadeColor, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
        }
        else
        {
          spriteBatch.Draw(sheet.Texture, Position + new Vector2(sheet.SourceRectangle((int)SheetType.Tower).Width / 2 - sheet.SourceRectangle((int)SheetType.TowerArrow).Width / 2 + 40, -86), sheet.SourceRectangle((int)SheetType.TowerArrow), FadeColor, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
        }

        // Only Seven, Bell and Bar get an icon at the base of the tower. Any other symbol draws
        // none.
        switch (Symbol)
        {
          case SlotSymbol.Seven:
            spriteBatch.Draw(sheet.Texture, Position + new Vector2(13, 575), sheet.SourceRectangle((int)SheetType.Icon_Seven), FadeColor);
            break;
          case SlotSymbol.Bell:
            spriteBatch.Draw(sheet.Texture, Position + new Vector2(13, 575), sheet.SourceRectangle((int)SheetType.Icon_Bell), FadeColor);
            break;
          case SlotSymbol.Bar:
            spriteBatch.Draw(sheet.Texture, Position + new Vector2(13, 575), sheet.SourceRectangle((int)SheetType.Icon_Bar), FadeColor);
            break;
        }
      }
      finally
      {
        spriteBatch.End();
      }
    }

    public override void Update(GameTime gameTime)
    {
      base.Update(gameTime);
    }

    public void Reset()
    {
      // Writes the field directly, which gives the same result as the setter for zero.
      level = 0;
    }
  }
}
