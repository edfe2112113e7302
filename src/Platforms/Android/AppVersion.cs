/*
 * Reports the Android version as the API level followed by the release string, in the form "level
 * (release)".
 */
using SOLDETRO;
using Android.OS;
using Microsoft.Maui;

namespace SOLDETRO.Platforms.Android
{
    public class AppVersion : IDeviceInfo
    {
        public AppVersion() { }
        public string GetOSVersion()
        {
            return $"{(int)Build.VERSION.SdkInt} ({Build.VERSION.Release})";
        }
    }
}
