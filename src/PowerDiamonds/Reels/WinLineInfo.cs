/*
 * Shows a single info texture at a fixed spot over the reels. StartLoading loads it on a
 * thread-pool worker into the content manager named "winlineinfo", and that manager is emptied
 * again after the widget's out transition. While loading, both the static IsLoading flag and the
 * manager's InGameLoading are set, so the game thread can poll them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using PowerDiamonds.Logic;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Animation;
using System.Threading;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;


namespace PowerDiamonds.Reels
{
  public class WinLineInfo:Widget
  {
    private Texture2D texture;

    /// <summary>
    /// volatile because the pool thread writes it while the game thread reads it.
    /// </summary>
    private static volatile bool isLoading = false;

    public static bool IsLoading
    {
      get {  return isLoading; }
    }


    public WinLineInfo(IWidgetManager manager, IWidget parent)
      : base(manager, parent)
    {
      ManualLoading = true;
      // Registers the content manager that ThreadLoadContent and DoAfterOutTransition later fetch
      // by the same name.
      manager.CreateContent("winlineinfo", "Content");
    }


    public void StartLoading()
    {
      manager.InGameLoading = true;

      isLoading = true;

      System.Threading.ThreadPool.QueueUserWorkItem(
        new WaitCallback(ThreadLoadContent));
    }


    protected void ThreadLoadContent(object stateInfo)
    {
      // Runs on the worker thread. The flags below are cleared only after this call returns.
      ManualLoadContent(manager.ContentByName("winlineinfo"));

      manager.InGameLoading = false;

      isLoading = false;
    }



    protected override void DoAfterOutTransition()
    {
      UnLoadContent();
      // Unloading the named manager releases everything loaded through it. The garbage collection
      // that follows reclaims the released texture.
      manager.ContentByName("winlineinfo").Unload();
      System.GC.Collect();
      base.DoAfterOutTransition();
    }


    public override void LoadContent(ContentManager content)
    {
      if (CanLoadContent)
      {
        texture = content.Load<Texture2D>("Games/Fruits/Textures/Winlines/winlineinfo");
      }
      base.LoadContent(content);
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
        // Fixed position (37, 60), shifted by the shared reel offset.
        spriteBatch.Draw(texture, new Vector2(37, 60) + 
          ReelInfo.ReelOffset, FadeColor);
      }
      finally
      {
        spriteBatch.End();
      }

      base.Draw(spriteBatch);
    }


    protected override void DoInitWidget()
    {
      base.DoInitWidget();
    }

  }
}
