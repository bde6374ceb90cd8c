/*
 * Shows full-screen interstitial ads on request. Initialize creates the ad and wires the listener
 * events. ShowAd starts a load and marks a request as in flight. The ad is shown as soon as it
 * loads, and closing it or a failed load ends the request.
 */
using System;

using Android.Gms.Ads;


namespace RENNONEX.Core.AdNetworks.AdMob
{
    public class AdMobInterstitial
    {
        static InterstitialAd ad;
        static adListener listener;
        static bool active;
        static int counter = 0;

        public static void Initialize(Android.Content.Context context, string adId)
        {
            ad = new InterstitialAd(context);
            ad.AdUnitId = adId;
            listener = new adListener();
            listener.AdLoaded += Listener_AdLoaded;
            listener.AdClosed += listener_AdClosed;
            // A failed load clears active the same way a close does, so the next ShowAd can try
            // again.
            listener.AdFailedToLoad += listener_AdClosed;
            ad.AdListener = listener;
        }

        static void listener_AdClosed(object sender, EventArgs e)
        {
            active = false;
        }

        static void Listener_AdLoaded(object sender, EventArgs e)
        {
            if (ad.IsLoaded)
                ad.Show();
        }

        public static void ShowAd()
        {
            if (active) return;

            AdRequest.Builder builder = new AdRequest.Builder();
            AdRequest request = builder.Build();
            ad.LoadAd(request);

            active = true;
            counter++;
        }

        /// <summary>
        /// Reading this has a side effect: each read that sees a positive counter returns true and
        /// uses up one count. After two accepted ShowAd calls, reads give true, true, then false.
        /// </summary>
        public static bool IsActive 
        {
            get{ 
                bool ret = (counter > 0);
                
                if (counter > 0) 
                    counter--;
                
                return ret;
            }
    }
  }
}
