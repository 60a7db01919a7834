// Stand-in for the phone's native plugin that DGNative calls (installed apps, OS version, locale,
// share sheet, review prompt). It prints each request and answers as an Android 9 phone in the US
// without the Facebook app.
using UnityEngine;

namespace NativePlugins
{
    public static class NativeDevice
    {
        public static string OSVersion { get { return "9.0"; } }
        public static string CountryCode { get { return "US"; } }

        public static bool IsAppInstalled(string package)
        {
            Host.Print("[device] app installed " + package + ": no");
            return false;
        }

        public static void RequestReview() { Host.Print("[device] review prompt"); }
        public static void ShareText(string text) { Host.Print("[device] share text: " + text); }
    }
}
