using System;
using System.Text;

namespace RENNONEX.Core.Info
{
    public class DeviceInfo
    {
        private static string gamePraefix = ":JS";
        private static Guid fallbackID = Guid.NewGuid();

        public static bool IsLowMemoryDevice
        {
            get
            {
                try
                {
                    return true;
                }
                catch (ArgumentOutOfRangeException)
                {
                    return false;
                }
            }
        }

        public static string ANID
        {
            get
            {
                try
                {
#if PLATFORM_ANDROID
                    string androidID = Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, "android_id");
#else
                    string androidID = null;
#endif
                    if (androidID == null || androidID == "")
                    {
                        return fallbackID.ToString() + gamePraefix;
                    }
                    else
                    {
                        return androidID + gamePraefix;
                    }
                }
                catch
                {
                    return fallbackID.ToString() + gamePraefix;
                }
            }
        }

        public static bool IsOnline
        {
            get
            {
#if PLATFORM_ANDROID
                Android.Net.ConnectivityManager connMgr = (Android.Net.ConnectivityManager) Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
                if (connMgr != null)
                {
                    Android.Net.NetworkInfo networkInfo = connMgr.ActiveNetworkInfo;
                    return networkInfo != null && networkInfo.IsConnected;
                }
                return false;
#else
                return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
#endif
            }
        }

        public static bool WifiConnection
        {
            get
            {
#if PLATFORM_ANDROID
                Android.Net.ConnectivityManager connMgr = (Android.Net.ConnectivityManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
                if (connMgr != null)
                {
                    Android.Net.NetworkInfo networkInfo = connMgr.ActiveNetworkInfo;
                    return networkInfo != null && networkInfo.Type == Android.Net.ConnectivityType.Wifi && networkInfo.IsConnected;
                }
                return false;
#else
                foreach (System.Net.NetworkInformation.NetworkInterface ni in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                    if (ni.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211 && ni.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                        return true;
                return false;
#endif

            }
        }
    }
}
