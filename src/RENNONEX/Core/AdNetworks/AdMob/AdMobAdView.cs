/*
 * Places a banner ad above the running game on Android. Initialize wraps the game's own view and a
 * horizontal layout in a frame layout and makes that frame the activity's content. ShowAds then
 * builds a banner AdView, hooks up the listener events, adds the banner to that layout and
 * requests an ad. All state is static and shared, so Initialize must run before ShowAds.
 */
using System;

using Android.Gms.Ads;
using Android.Gms.Ads.Doubleclick;
using Android.Widget;
using Microsoft.Xna.Framework;

using Android.App;

namespace RENNONEX.Core.AdNetworks.AdMob
{
    public class AdMobAdView
    {
        static AdView ad;
        static adListener listener;
        static string adUnitId="";

        static FrameLayout frameLayout;
        static LinearLayout linearLayout;

        static AndroidGameActivity _activity;

        public static void Initialize(AndroidGameActivity activity, Game game, string adId)
        {
            _activity = activity;
            adUnitId = adId;

            
            frameLayout = new FrameLayout(activity);
            linearLayout = new LinearLayout(activity);
            linearLayout.Orientation = Orientation.Horizontal;
            // Top and centre-horizontal gravity puts the banner at the top middle of the screen.
            linearLayout.SetGravity(Android.Views.GravityFlags.Top | Android.Views.GravityFlags.CenterHorizontal);


            // The game view is added first, so the layout added after it is stacked above it in
            // the frame.
            frameLayout.AddView((Android.Views.View)game.Services.GetService(typeof(Android.Views.View)));
            frameLayout.AddView(linearLayout);

            activity.SetContentView(frameLayout);
        }

        public static void ShowAds()
        {
            ad = new AdView(_activity);
            ad.AdUnitId = adUnitId;
            ad.AdSize = AdSize.Banner;
            listener = new adListener();
            listener.AdLoaded += Listener_AdLoaded;
            listener.AdClosed += listener_AdClosed;
            listener.AdOpend += Listener_AdOpend;
            ad.AdListener = listener;
            linearLayout.AddView(ad);
            // Any exception from building or loading the request is caught and ignored, and the
            // banner stays empty.
            try
            {
                AdRequest request = new AdRequest.Builder().Build();
                ad.LoadAd(request);
            }
            catch { }
        }

        static void Listener_AdOpend(object sender, EventArgs e)
        {
        }

        static void listener_AdClosed(object sender, EventArgs e)
        {
        }
      

        static void Listener_AdLoaded(object sender, EventArgs e)
        {
            // Lays the banner out again once its ad content has arrived.
            ad.RequestLayout();
        }
    }
}
