// Stand-in for the Google Mobile Ads SDK (Xamarin's Android.Gms.Ads), which exists only on Android: there is never an
// ad to show, so a requested interstitial never loads and its listener is never called.
namespace Android.Gms.Ads
{
    public class AdListener
    {
        public virtual void OnAdLoaded()
        {
        }

        public virtual void OnAdClosed()
        {
        }

        public virtual void OnAdFailedToLoad(int errorCode)
        {
        }

        public virtual void OnAdOpened()
        {
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class InterstitialAd
    {
        public InterstitialAd(Android.Content.Context context)
        {
        }

        public string AdUnitId { get; set; }

        public AdListener AdListener { get; set; }

        public bool IsLoaded
        {
            // Always false here; the real SDK gives true once an ad has loaded.
            get { return false; }
        }

        public void LoadAd(AdRequest request)
        {
        }

        public void Show()
        {
        }
    }
}
