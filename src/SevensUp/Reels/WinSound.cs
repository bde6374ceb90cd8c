/*
 * Wraps the win music for the win-line presentation using the manager's SoundManager. LoadContent
 * fixes the loop and stop asset names and loads them, plus the alert and cash-rain sounds when
 * winalert is set. PlayWinSound starts the loop and returns a fixed duration in milliseconds,
 * which callers use to schedule stopping. StopWinSound ends the loop and plays the stop asset
 * once. UnloadContent removes what LoadContent loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core;

namespace SevensUp.Reels
{
    public class WinSound
    {
        IWidgetManager manager;

        private string winAsset;
        private string stopAsset;
        private static string[] assets = new string[] { "win1", "win2", "win3", "win4", "win5", "win6", "win7" };
        /// <summary>
        /// Each duration pairs with the asset at the same index, and both getters read that index.
        /// </summary>
        private static float[] duration = new float[] { 1015, 1766, 2721, 3785, 5039, 17682, 40588 };

        protected string getAssetName(int index)
        {
            return assets[index];
        }

        protected float getAssetDuration(int index)
        {
            return duration[index];
        }

        bool enabled;

        int counter;
        int wincount;
        bool big;

        public WinSound(IWidgetManager manager)
        {
            this.manager = manager;
        }

        public double PlayWinSound()
        {
            this.enabled = true;
            
            // The music starts looping, so it only ends when StopWinSound is called.
            this.manager.SoundManager.PlayMusic(this.winAsset, true);
            return 13278;
        }

        public void StopWinSound()
        {
            // The enabled guard makes stopping idempotent. The stop asset plays once per
            // PlayWinSound.
            if (enabled)
            {
                this.enabled = false;
                this.manager.SoundManager.StopMusic(this.winAsset);
                this.manager.SoundManager.PlayMusic(this.stopAsset, false);
            }
        }

        public void Update(GameTime gameTime)
        {
            if (enabled)
            {             
            }
        }
        
        public void LoadContent(ContentManager content, int wincount, bool winalert, int payout)
        {
            this.wincount = wincount;
            this.big = winalert;
            this.counter = wincount;

            // The asset names are fixed whatever wincount, winalert or payout are.
            winAsset = "winsoundlong2";
            stopAsset = "winsoundlongstop2";

            this.manager.SoundManager.LoadMusic(content, "Games/Fruits/Sounds/winsounds/"+stopAsset);
            this.manager.SoundManager.LoadMusic(content, "Games/Fruits/Sounds/winsounds/"+winAsset);
            
            
            if (winalert)
            {
                this.manager.SoundManager.LoadSound(content, "Games/Fruits/Sounds/winalert");
                this.manager.SoundManager.LoadSound(content, "Games/Fruits/Sounds/cashrain");
            }          
        }

		public void UnloadContent()
		{
			// The null checks cover calls made before LoadContent has set the names.
			if (winAsset != null)
				this.manager.SoundManager.RemoveMusic(winAsset);

			if (stopAsset != null)
				this.manager.SoundManager.RemoveMusic(stopAsset);

			this.manager.SoundManager.RemoveSound("winalert");
            this.manager.SoundManager.RemoveSound("cashrain");
		}
    }
}
