/*
 * Plays the payout sound for the win lines and, after a computed delay, the "creditrack" song
 * together with OnPlayFinal. LoadContent must run before PlayWinSound because it sets the win
 * count and loads the songs. PlayWinSound starts two one-shot timers, which fire only through
 * Update being called every frame. StopWinSound cancels them and fades out the playing song.
 */
using System;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Animation;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using System.Runtime.ConstrainedExecution;
using PowerDiamonds.Logic;

namespace PowerDiamonds.Reels
{
  public class WinSound
  {
    private IWidgetManager manager;

    private string winAsset;

    private string lineAsset;

    /// <summary>
    /// Parallel tables, read through getAssetName and getAssetDuration with the same index.
    /// </summary>
    private static string[] assets = new string[] { "win1", "win2", "win3",
      "win4", "win5", "win6", "win7" };
    
    private static float[] duration = new float[] { 1015, 1766, 2721,
      3785, 5039, 17682, 40588 };

    /// <summary>
    /// Equals the per-line step that WinLines uses in its first pass.
    /// </summary>
    private static float WinLineDuration = 285f;

    private bool enabled = false;

    private int counter = 0;

    private int wincount;

    private bool big;

    private TimeBasedAnimation timerMain = new TimeBasedAnimation();

    private TimeBasedAnimation timerLine = new TimeBasedAnimation();

    public event EventHandler OnPlayFinal;

    protected string getAssetName(int index)
    {
      return assets[index];
    }

    protected float getAssetDuration(int index)
    {
      return duration[index];
    }


    public WinSound(IWidgetManager manager)
    {
      this.manager = manager;
    }


    protected void PlayWin()
    {
      if (OnPlayFinal != null)
        OnPlayFinal(this, EventArgs.Empty);

      manager.SoundManager.PlaySong("creditrack", false, 0.5f);
    }


    // duration in ms
    public double PlayWinSound()
    {

      enabled = true;

      double max = 0;

      if (counter > 1)
      {
        // The total matches WinLines' first pass: 285 ms per line, with 600 ms for the last. For
        // counter = 4 this gives 855 + 315 = 1170 ms. A counter of 0 or 1 gives 485 ms.
        max += WinLineDuration * (counter - 1f);
        max += 600f - WinLineDuration;
      }
      else
        max = WinLineDuration + 200;

      timerLine.Start(TimeSpan.FromMilliseconds(WinLineDuration), 1);

      timerMain.Start(TimeSpan.FromMilliseconds(max), 1);

      // win line payout
      manager.SoundManager.PlaySong(lineAsset, false, 0.25f,
        TimeSpan.FromMilliseconds(WinLineSoundOffsets.output[20 - wincount]));

      return max;

    }


    public void StopWinSound()
    {
      if (enabled)
      {
        enabled = false;
        timerLine.Stop();
        timerMain.Stop();
        manager.SoundManager.FadeOutSong(true, false, 0.0f, TimeSpan.FromMilliseconds(100));

        // Fades the current song over 100 ms, then plays "stop".
        manager.SoundManager.PlayMusic("stop", false);
      }
    }


    public void Update(GameTime gameTime)
    {
      if (!enabled)
        return;

      if (timerMain.Enabled)
      {
        timerMain.Update(gameTime);
        if (!timerMain.Enabled)
        {
          // PlayWin raises OnPlayFinal, and the return skips the line timer for this frame.
          // enabled stays true, so a later StopWinSound still fades the sound.
          PlayWin();
          return;
        }
      }

      if (timerLine.Enabled)
      {
        timerLine.Update(gameTime);
        if (!timerLine.Enabled)
        {
          if (counter > 0)
          {
            // The line timer repeats while counter is above 0, using one step per restart. counter
            // is reset only by LoadContent.
            timerLine.Start(TimeSpan.FromMilliseconds(WinLineDuration), 1);
            counter--;
          }
        }

      }
    }

    public void LoadContent(ContentManager content, int wincount, bool winalert, int payout)
    {
      this.wincount = wincount;
      big = winalert;
      counter = wincount;

      // load main song
      winAsset = "creditrack";
      manager.SoundManager.LoadSong(content, "Games/Fruits/Sounds/winsounds/" + winAsset);

      // load pay info sound
      lineAsset = WinLineHelper.GetWinAnimationSoundAssetName(payout / 100);
      manager.SoundManager.LoadSong(content, "Games/Fruits/Sounds/winlines/" + lineAsset);

      // load winalert music and noisebox...

      if (winalert)
      {
        manager.SoundManager.LoadSound(content, "Games/Fruits/Sounds/winalert");
        manager.SoundManager.LoadSound(content, "Games/Fruits/Sounds/cashrain");
      }
    }


    public void UnloadContent()
    {	
      // unload all payouts
      if (lineAsset != null)
        manager.SoundManager.RemoveSong(lineAsset);

      // unload main loop
      if (winAsset != null)
        manager.SoundManager.RemoveSong(winAsset);

      // unload winalert and cashrain
      manager.SoundManager.RemoveSound("winalert");
      // Both alert sounds are removed even when they were not loaded.
      manager.SoundManager.RemoveSound("cashrain");
    }
  }
}
