// Stand-in for Android's Android.Content.Context, which the ads SDK is initialised with
// (AdMobInterstitial.Initialize); on the desktop there is no Android context, so it carries nothing.
namespace Android.Content
{
    public class Context
    {
    }
}
