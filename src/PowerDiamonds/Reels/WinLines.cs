/*
 * Runs the win-line presentation after a spin. One WinLine exists per pay line, and PlayAnimation
 * gathers the won ones into drawList. Update steps through drawList on the "winline_duration"
 * timer, raising OnWinLineAnimation for each line. After the last line it switches to a slower
 * loop and raises OnAnimationStartLoop. WinSound's final callback raises OnPlayWin and, when more
 * than one line won, shows a summary of all of them. Expiry of "winline_finished", or an abort,
 * leads to OnAnimationFinished once. StartLoading loads textures and sounds, and StopAnimation
 * unloads them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using PowerDiamonds.Logic;
using PowerDiamonds.Objects;
using System.Threading;

namespace PowerDiamonds.Reels
{
  public class WinLines : Widget
  {
    private List<WinLine> items;

    private List<WinLine> drawList;

    private Slotmachine slotmachine;

    private List<PayLine> winLines;

    private PayLines payLines;

    private SlotAnimations slotAnimator;

    /// <summary>
    /// -1 means no line has been shown yet in the current pass.
    /// </summary>
    private int lineIndex = 0;

    private bool active;

    private bool loop;

    private bool noLooping;

    private bool summary;

    private bool finished;

    private bool aborted;

    private bool abortFinished;

    private const string timerName = "winline_duration";

    private const string timerFinished = "winline_finished";

    private const string timerSound = "winline_sound";

    private WinSound winSound;

    /// <summary>
    /// Show indexes this by items, so it holds visibility for up to 11 pay lines.
    /// </summary>
    private bool[] saveValues = new bool[11];

    internal Slotmachine slotMachine;

    internal Texture2D textureLight;

    private bool isLoading;

    internal DepthStencilState stencilMask;

    internal DepthStencilState stencilTexture;

    private double winsound_duration;

    private double summaryDuration = 1500;

    protected ITimerController Timers
    {
      get { return manager.Timer; }
    }


    public bool Feature { get; set; }


    public event EventHandler OnPlayWin;


    protected void ShowSummary()
    {
      // Needs at least two drawn lines. Every line is made visible with a stencil built from all
      // pay lines, its lights are set and its marker is enabled without disabling the others. Then
      // the step timer is restarted for 1500 ms.
      if (drawList.Count > 1)
      {
        summary = true;

        slotmachine.SwitchLight(false);

        foreach (WinLine item in drawList)
        {
          item.PreProcessLine(true);
          item.Visible = true;
          slotmachine.SwitchLightByLine(item.PayLine, false);
          slotmachine.WinLinePoints.SwitchEnabled(item.PayLine.Line - 1, false);
        }

        Timers.StopTimer(timerName);
        Timers.StartTimer(timerName, TimeSpan.FromMilliseconds(summaryDuration));
      }
    }


    public WinLines(IWidgetManager manager, IWidget parent, PayLines payLines,
      SlotAnimations slotAnimator, Slotmachine slotmachine)
      : base(manager, parent)
    {
      this.slotAnimator = slotAnimator;
      this.slotMachine = slotmachine;
      items = new List<WinLine>();
      drawList = new List<WinLine>();
      this.payLines = payLines;
      // The parent must be a Slotmachine, or this cast throws.
      this.slotmachine = (Slotmachine)parent;

      Timers.AddTimer(timerName, TimeSpan.FromSeconds(1));
      Timers.AddTimer(timerFinished, TimeSpan.Zero);
      Timers.AddTimer("abort_wait", TimeSpan.FromMilliseconds(400));
      Timers.AddTimer(timerSound, TimeSpan.Zero);

      InitWinLines(payLines, slotmachine.SlotLines);

      winSound = new WinSound(manager);
      winSound.OnPlayFinal += new EventHandler(winSound_OnPlayFinal);

      ManualLoading = true;
    }


    private void winSound_OnPlayFinal(object sender, EventArgs e)
    {
      if (OnPlayWin != null)
        OnPlayWin(this, EventArgs.Empty);

      if (winLines.Count > 1)
        ShowSummary();
    }


    public override void Update(GameTime gameTime)
    {
      if (isLoading)
        return;

      if (active)
      {
        
        foreach (WinLine item in drawList)
          item.Update(gameTime);

        winSound.Update(gameTime);

        // Finishing runs once per play, guarded by abortFinished, and only after CheckTimer
        // reports "abort_wait". On abort, timerFinished is forced to its finished state first.
        if (Timers.CheckTimerState(timerFinished) || aborted)
        {
          if (!abortFinished)
          {
            // we need wait a little bit to play sound after aborting...

            if (!Timers.CheckTimer("abort_wait"))
              return;

            if (aborted)
              Timers.SetTimerState(timerFinished);

            Timers.StopTimer(timerSound);
            DoAnimationFinished();
            aborted = false;
            abortFinished = true;
            return;
          }
        }

        // Sound expiry stops the win sound. After an abort it is skipped, since AbortAnimation
        // already stopped the sound.
        if (Timers.CheckTimerState(timerSound) && !aborted)
          winSound.StopWinSound();

        // Trace with three lines: ticks show index 0, 1, then 2. On the next tick the index
        // reaches 3, drawList[0] starts, loop turns on and the index becomes -1. The following
        // tick moves back to 0, and the cycle continues.
        if (Timers.CheckTimer(timerName))
        {
          if (loop && noLooping)
            return;

          if (lineIndex - 1 >= 0)
            drawList[lineIndex - 1].Stop();

          lineIndex++;

          if (loop && lineIndex >= drawList.Count)
            lineIndex = -1;

          if (lineIndex >= drawList.Count)
          {
            lineIndex = -1;
            drawList[0].Start();
            loop = true;

            DoAnimationStartLoop();
          }

          if (active && lineIndex >= 0)
          {
            // With a single won line, UpdateAnimation is not called once looping begins, so that
            // line stays as started above.
            if (drawList.Count > 1 || !loop)
            {
              drawList[lineIndex].Start();
              UpdateAnimation(lineIndex);
            }
          }

        }
      }
      base.Update(gameTime);
    }


    public void DrawEx(SpriteBatch batch, bool drawBorder)
    {
      if (isLoading)
        return;

      if (!active) return;

      // Draws from items rather than drawList, so any visible line is drawn, including every line
      // during the summary.
      for (int i = 0; i < items.Count; i++)
        if (items[i].Visible)
          items[i].DrawEx(batch, drawBorder);
    }


    public override void LoadContent(ContentManager content)
    {
      if (CanLoadContent)
      {
        textureLight = content.Load<Texture2D>("Core/Textures/blank");

        // items is indexed in step with payLines, so only lines that won load their textures.
        for (int i = 0; i < payLines.Count; i++)
          if (payLines[i].LineWon)
            items[i].LoadContent(content);
      }

      // create render state objects...

      InitRenderStateObjects();
    }


    public override void UnLoadContent()
    {
      // delete textures...

      for (int i = 0; i < items.Count; i++)
        items[i].UnLoadContent();

      winSound.UnloadContent();

      // release render state objects...
      ReleaseRenderStateObjects();

      base.UnLoadContent();
    }


    public void UpdateWinLines(PayLines payLines, List<SlotLine> slotLines)
    {
      InitWinLines(payLines, slotLines);
    }


    protected void InitWinLines(PayLines payLines, List<SlotLine> slotLines)
    {
      // Rebuilt whenever the pay-line set changes, keeping items parallel to payLines.
      items.Clear();

      for (int i = 0; i < payLines.Count; i++)
      {
        WinLine winLine = new WinLine(manager, this, this,
          payLines[i], payLines, slotLines);
        winLine.Visible = false;
        items.Add(winLine);
      }
    }


    public void PlayAnimation()
    {
      if (!active)
      {
        // perform play animation
        winLines = payLines.GetWinLines();

        drawList.Clear();

        // drawList keeps pay-line order. UpdateAnimation reads winLines with the same index, so
        // GetWinLines must return the won lines in this order.
        for (int i = 0; i < payLines.Count; i++)
        {
          if (payLines[i].LineWon)
          {
            drawList.Add(items[i]);
          }
        }

        lineIndex = -1;
        active = true;
        loop = false;

        Visible = true;
        noLooping = false;
        summary = false;
        finished = false;
        aborted = false;
        abortFinished = false;
      }
    }


    public void StopAnimation()
    {
      active = false;
      manager.Timer.StopTimer(timerName);

      // disable winlines
      for (int i = 0; i < drawList.Count; i++)
      {
        if (drawList[i].Visible && drawList[i].State != WidgetState.TransitionOff)
        {
          drawList[i].Visible = false;
        }
      }

      drawList.Clear();

      // Content is unloaded here, so StartLoading must run again before the next play.
      UnLoadContent();
 
      slotmachine.WinLinePoints.ResetEnabled();
    }


    public void AbortAnimation(bool autostart)
    {
      if (active)
      {
        winSound.StopWinSound();
        aborted = true;
        abortFinished = false;
        if (autostart)
          Timers.StartTimer("abort_wait");
        // During the summary, stopping the step timer keeps the lines from advancing while the
        // abort completes.
        if (summary)
          Timers.StopTimer(timerName);
      }
    }


    public event EventHandler<WinLineEventArgs> OnWinLineAnimation;


    public event EventHandler OnAnimationFinished;


    public event EventHandler OnAnimationStartLoop;


    public void StartLoading()
    {
        ThreadLoadingContent();
    }


    protected void ThreadLoadingContent()
    {
      isLoading = true;

      ContentManager content = manager.ContentByName("winanimation");

      ManualLoadContent(content);

      // The sound needs the win count, the alert flag and the total win, which it divides by 100
      // to pick a payout sound.
      winSound.LoadContent(content, payLines.WinCount, payLines.WinAlert, payLines.CalcTotalWin());

      isLoading = false;
    }


    public void Show(bool value)
    {
      for (int i = 0; i < items.Count; i++)
      {
        if (!value)
        {
          // Show(false) remembers each item's visibility, and Show(true) restores only the items
          // that were visible. Either call sets active directly.
          saveValues[i] = items[i].Visible;
          items[i].Visible = false;
        }
        else if (saveValues[i])
          items[i].Visible = true;
      }
      active = value;
    }


    protected void UpdateAnimation(int index)
    {
      // hide other lines

      for (int i = 0; i < drawList.Count; i++)
      {
        if (i != lineIndex && drawList[i].Visible)
          drawList[i].Visible = false;
      }

      // update animation...

      WinLine item = drawList[index];
      item.PreProcessLine(false);
      item.Visible = true;

      DoOnWinLineAnimation(winLines[index]);

      // The first pass shows each line for 285 ms and the last line for 600 ms; the loop uses 1000
      // ms. WinSound uses the same 285 and 600 to size its sound.
      if (!loop)
      {
        // last item does not display long...
        if (lineIndex == drawList.Count - 1)
          Timers.StartTimer(timerName, TimeSpan.FromMilliseconds(600));
        else
          Timers.StartTimer(timerName, TimeSpan.FromMilliseconds(285));
      }
      else
      {
        Timers.StartTimer(timerName, TimeSpan.FromMilliseconds(1000));
      }

      // lighten diamond borders...

      if (!loop)
      {
        slotmachine.SwitchLightByLine(item.PayLine, true);
        slotmachine.WinLinePoints.SwitchEnabled(item.PayLine.Line - 1, true);
      }
    }


    protected void DoOnWinLineAnimation(PayLine payLine)
    {
      if (OnWinLineAnimation != null)
        OnWinLineAnimation(this, new WinLineEventArgs(payLine, loop, finished));
    }


    protected void DoAnimationFinished()
    {
      finished = true;
      if (OnAnimationFinished != null)
        OnAnimationFinished(this, EventArgs.Empty);
    }


    protected void DoAnimationStartLoop()
    {
      if (OnAnimationStartLoop != null)
        OnAnimationStartLoop(this, EventArgs.Empty);
    }


    public void PlayWinLineSound()
    {
      // The sound timer ends at the computed duration, and the finished timer 600 ms after that.
      winsound_duration = winSound.PlayWinSound() + 
        WinLineHelper.WinAnimationDuration(slotmachine.PayLines);

      Timers.StartTimer(timerFinished, TimeSpan.FromMilliseconds(winsound_duration + 600));
      Timers.StartTimer(timerSound, TimeSpan.FromMilliseconds(winsound_duration));
    }


    protected void InitRenderStateObjects()
    {
      // The mask state writes 1 wherever a sprite is drawn. The texture state keeps the stencil
      // and passes only pixels where the stencil is not 1.
      stencilMask = new DepthStencilState();
      stencilMask.StencilEnable = true;
      stencilMask.StencilFunction = CompareFunction.Always;
      stencilMask.StencilPass = StencilOperation.Replace;
      stencilMask.ReferenceStencil = 1;


      stencilTexture = new DepthStencilState();
      stencilTexture.StencilEnable = true;
      stencilTexture.StencilPass = StencilOperation.Keep;
      stencilTexture.StencilFunction = CompareFunction.NotEqual;
      stencilTexture.ReferenceStencil = 1;
    }


    protected void ReleaseRenderStateObjects()
    {
      if (stencilMask != null && !stencilMask.IsDisposed)
        stencilMask.Dispose();
      stencilMask = null;

      if (stencilTexture != null && !stencilTexture.IsDisposed)
        stencilTexture.Dispose();
      stencilTexture = null;
    }


  }

  public class WinLinePointsCanClickArgs:EventArgs
  {
    public bool CanClick;
    public int Lines;
  }
}
