using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

using RENNONEX.Core;
using RENNONEX.Core.Animation;
using RENNONEX.Core.Timer;
using RENNONEX.Core.Widgets;
using RENNONEX.Core.UI;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.UI2;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Localization;
using RENNONEX.Core.SpriteBatchExt;

using RENNONEX.Core.Store;
using Button = RENNONEX.Core.UI2.Button;

namespace RENNONEX.Menu
{
  public class MainMenuDialog : Widget2
  {
    public event EventHandler OnShow;
    public event EventHandler OnHide;
    public event EventHandler OnCloseMenu;
    public event EventHandler OnNewGame;
    
    public bool InAnimation {
      get { return animation.Enabled; }
    }
    
    public bool CanClose {
      get { return canclose; }
    }
    
    
    
    // Variables
    private Texture2D texture;
    private bool enabled;
    private TimeBasedAnimation animation = new TimeBasedAnimation();
    private SimpleTimer timer = new SimpleTimer();
    private int _state = -1;
    private bool canclose = true;
    
    // UI
    private MainMenuButton btnNewGame, btnSound, btnMusic, btnBack;
    private MainMenuButton btnFullversion;
    private Button btnFacebook;
    private SimpleText textPurchased;
    private SimpleText textExpired;
    
    // loading
    public volatile bool IsLoading;
    
    
    public MainMenuDialog(IWidgetManager manager, IWidget parent)
      : base(manager, parent)
    {
      manager.CreateContent("menu", "Content");
      ManualLoading = true;
      CreateControls();
      StoreManager.OnPurchased += StoreManager_OnPurchased;
    }
    
    protected override void DoLoadContent(ContentManager content)
    {
      texture = content.Load<Texture2D>("Menu/menudlg");
    }
    
    public override void UnLoadContent()
    {
      texture = null;
      manager.ContentByName("menu").Unload();
      GC.Collect();
      GC.WaitForPendingFinalizers();
      base.UnLoadContent();
    }
    
    protected override void DoUpdate(GameTime gameTime)
    {
      if (enabled)
      {
        switch (_state)
        {
          case 0:
            {
              // show going up
              if (UpdateAnimation(gameTime))
              {
                TopLeft = new Vector2(0, MathHelper.SmoothStep(620, 40, animation.Position));
              }
              else
              {
                TopLeft = new Vector2(0,40);
                animation.Start(TimeSpan.FromMilliseconds(100),1);
                _state = 1;
                timer.Start(TimeSpan.FromMilliseconds(40));
              }
            }
            break;
          case 1:
            {
              // show going down
              if (CheckTimer(gameTime))
              {
                if (UpdateAnimation(gameTime))
                {
                  TopLeft = new Vector2(0, MathHelper.SmoothStep(40, 100, animation.Position));
                }
                else
                {
                  TopLeft = new Vector2(0, 100);
                  _state = -1;
                  if (OnShow != null)
                    OnShow(this,EventArgs.Empty);
                }
              }
            }
            break;
          case 2:
            {
              // hide going up
              if (UpdateAnimation(gameTime))
              {
                TopLeft = new Vector2(0, MathHelper.SmoothStep(100, 40, animation.Position));
              }
              else
              {
                TopLeft = new Vector2(0,40);
                animation.Start(TimeSpan.FromMilliseconds(150),1);
                timer.Start(TimeSpan.FromMilliseconds(90));
                _state = 3;
              }
            }
            break;
          case 3:
            {
              // hide going down
              if (CheckTimer(gameTime))
              {
                if (UpdateAnimation(gameTime))
                {
                  TopLeft = new Vector2(0, MathHelper.SmoothStep(40, 740, animation.Position));
                }
                else
                {
                  _state = 4;
                }
              }
            }
            break;
          case 4:
            {
              _state = -1;
              Visible = false;
              UnLoadContent();
              if (OnHide != null)
                OnHide(this,EventArgs.Empty);
            }
            break;
        }
      }
    }
    
    protected override void DoDraw(SpriteBatch spriteBatch, Color color) 
    {
      if (enabled)
      {
        SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null);
        try
        {
          spriteBatch.Draw(texture, new Rectangle((int)Position.X, (int)Position.Y, manager.ScreenRect.Width, texture.Height), color);
        }
        finally
        {
          spriteBatch.End();
        }
      }
    }
    
    public void BeginLoading()
    {
      IsLoading = true;
      System.Threading.ThreadPool.QueueUserWorkItem(ThreadLoadContent);
    }
    
    protected void ThreadLoadContent(object state)
    {
      ManualLoadContent(manager.ContentByName("menu"));
      IsLoading = false;
    }
    
    
    public void Show()
    {
      UpdateControls();
      TopLeft = new Vector2(0, 620);
      animation.Start(TimeSpan.FromMilliseconds(200),1);
      _state = 0;
      enabled = true;
      Visible = true;
    }
    
    public void Hide()
    {
      Visible = true;
      animation.Start(TimeSpan.FromMilliseconds(100),1);
      _state = 2;
    }
    
    // Private
    protected bool UpdateAnimation(GameTime gameTime)
    {
      animation.Update(gameTime);
      return animation.Enabled;
    }
    
    protected bool CheckTimer(GameTime gameTime)
    {
      timer.Update(gameTime);
      return !timer.Enabled;
    }
    
    protected void CreateControls()
    {
      btnNewGame = new MainMenuButton(manager, this);
      btnNewGame.Visible = false;
      btnNewGame.OnClick += btnNewGame_OnClick;
      
      btnSound = new MainMenuButton(manager, this);
      btnSound.Visible = true;
      btnSound.OnClick += btnSound_OnClick;
      
      btnMusic = new MainMenuButton(manager, this);
      btnMusic.Visible = true;
      btnMusic.OnClick += btnMusic_OnClick;
      
      btnBack = new MainMenuButton(manager, this);
      btnBack.Visible = true;
      btnBack.OnClick += btnBack_OnClick;
      
      btnFullversion = new MainMenuButton(manager, this);
      btnFullversion.Visible = true;
      btnFullversion.OnClick += btnFullversion_OnClick;
      
      btnFacebook = new Button(manager, this, "Menu/btnFacebook", false);
      btnFacebook.Visible = true;
      btnFacebook.OnClick += btnFacebook_OnClick;
      btnFacebook.TopLeft = new Vector2(1300, 348);
      
      textPurchased = new SimpleText(manager, this);
      textPurchased.FontName = "Menu/fontMenu";
      textPurchased.Alignment = TextAlignment.taCenter;
      textPurchased.TextColor = Color.White;
      textPurchased.Spacing = -5.0f;
      textPurchased.Visible = false;
    
      textExpired = new SimpleText(manager, this);
      textExpired.FontName = "Menu/fontMenu";
      textExpired.Alignment = TextAlignment.taCenter;
      textExpired.TextColor = Color.White;
      textExpired.Spacing = -5.0f;
      textExpired.Visible = false;
    }
      
    protected void UpdateControls()
    {
      int y = 83;
      // buttons
      btnNewGame.Visible = !PlayerAccount.Instance.Trial;
      btnNewGame.Caption = MultiLanguageSupport.GetLocalizedString("menu_newgame");
      btnNewGame.TopLeft = new Vector2(manager.ScreenRect.Width / 2, y);
      if (!PlayerAccount.Instance.Trial)
        y+=80;
      
      btnSound.Visible = true;
      btnSound.Caption = GameSettings.SoundOn ? MultiLanguageSupport.GetLocalizedString("menu_sound_on") : MultiLanguageSupport.GetLocalizedString("menu_sound_off");
      btnSound.TopLeft = new Vector2(manager.ScreenRect.Width / 2, y);
      y+=80;
      
      btnMusic.Visible = true;
      btnMusic.Caption = GameSettings.MusicOn ? MultiLanguageSupport.GetLocalizedString("menu_music_on") : MultiLanguageSupport.GetLocalizedString("menu_music_off");
      btnMusic.TopLeft = new Vector2(manager.ScreenRect.Width / 2, y);
      y+=80;
      
      btnBack.Visible = true;
      btnBack.Caption = MultiLanguageSupport.GetLocalizedString("menu_back");
      btnBack.TopLeft = new Vector2(manager.ScreenRect.Width / 2, y);
      y+=80;
      
      // Fullversion
      btnFullversion.Caption = MultiLanguageSupport.GetLocalizedString("menu_fullversion");
      btnFullversion.Visible = PlayerAccount.Instance.Trial;
      btnFullversion.TopLeft = new Vector2(manager.ScreenRect.Width / 2, y);
      btnFullversion.Enabled = StoreManager.Available;
      
      // Text
      textPurchased.Visible = false;
      textExpired.Visible = false;
      
      canclose = true;
      
      if(PlayerAccount.Instance.InternetIsNeeded)
        SwitchNoConnectionControls();
    }
    
    protected void PlayMenuSound()
    {
      manager.SoundManager.PlaySoundNew("click");
    }
    
    protected void SwitchPurchasedControls()
    {
      btnFullversion.Visible = false;
      btnMusic.Visible = false;
      btnSound.Visible = false;
      textExpired.Visible = false;
      
      textPurchased.Lines = MultiLanguageSupport.GetLocalizedStringList("menu_purchase_complete");
      textPurchased.Multiline = true;
      textPurchased.Visible = true;
      textPurchased.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 105);
      
      btnBack.Visible = true;
      btnBack.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 325);
      
      canclose = true;
    }
    
    protected void SwitchExpiredControls()
    {
      btnMusic.Visible = false;
      btnSound.Visible = false;
      btnBack.Visible = false;
      
      textExpired.Lines = MultiLanguageSupport.GetLocalizedStringList("menu_expired");
      textExpired.Multiline = true;
      textExpired.Visible = true;
      textExpired.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 105);
      
      btnFullversion.Caption = MultiLanguageSupport.GetLocalizedString("menu_purchase");
      btnFullversion.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 325);
      btnFullversion.Enabled = StoreManager.Available;
    
      canclose = false;
    }
    
    protected void SwitchNoConnectionControls()
    {
      btnMusic.Visible = false;
      btnSound.Visible = false;
      btnBack.Visible = false;
      
      textExpired.Lines = MultiLanguageSupport.GetLocalizedStringList("menu_offline");
      textExpired.Multiline = true;
      textExpired.Visible = true;
      textExpired.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 105);
      
      btnFullversion.Caption = MultiLanguageSupport.GetLocalizedString("menu_purchase");
      btnFullversion.TopLeft = new Vector2(manager.ScreenRect.Width / 2, 325);
      btnFullversion.Enabled = StoreManager.Available;
      
      canclose = false;
    }
    
    // Event handlers
    
    private void btnFullversion_OnClick(object sender, EventArgs e)
    {
      PlayMenuSound();
      StoreManager.PurchaseFullversion();
    }
    
    private void btnBack_OnClick(object sender, EventArgs e)
    {
      if (OnCloseMenu != null)
        OnCloseMenu(this,EventArgs.Empty);
      PlayMenuSound();
    }
    
    private void btnMusic_OnClick(object sender, EventArgs e)
    {
      GameSettings.MusicOn = !GameSettings.MusicOn;
      manager.SoundManager.MusicOn = GameSettings.MusicOn;
      UpdateControls();
      PlayMenuSound();
    }
    
    private void btnSound_OnClick(object sender, EventArgs e)
    {
      GameSettings.SoundOn = !GameSettings.SoundOn;
      manager.SoundManager.SoundOn = GameSettings.SoundOn;
      UpdateControls();
      PlayMenuSound();
    }
    
    private void btnNewGame_OnClick(object sender, EventArgs e)
    {
      PlayMenuSound();
      if (OnNewGame != null)
        OnNewGame(this,EventArgs.Empty);
    }
    
    private void btnFacebook_OnClick(object sender, EventArgs e)
    {
#if PLATFORM_ANDROID
      var uri = Android.Net.Uri.Parse ("http://www.facebook.com/ExampleGames");
      var intent = new Android.Content.Intent (Android.Content.Intent.ActionView, uri);
      Microsoft.Xna.Framework.Game.Activity.StartActivity (intent);
#else
      System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://www.facebook.com/ExampleGames") { UseShellExecute = true });
#endif
    }
    
    private void StoreManager_OnPurchased(object sender, PurchasedEventArgs e)
    {
      SwitchPurchasedControls();
      manager.SoundManager.PlaySound("cash", false);
    }
  }
}
