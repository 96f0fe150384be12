// Stand-in for Xamarin.Essentials.AppInfo (BuildString and ShowSettingsUI).
using Android.App;
using Android.Content;
using Android.Provider;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>
        /// The installed app's build number, its manifest's versionCode.
        /// </summary>
        public static string BuildString
        {
            get
            {
                Context context = Application.Context;
                return context.PackageManager.GetPackageInfo(context.PackageName, Android.Content.PM.PackageInfoFlags.MetaData).VersionCode.ToString();
            }
        }

        /// <summary>
        /// Starts the system's settings page of this app.
        /// </summary>
        public static void ShowSettingsUI()
        {
            Context context = Application.Context;
            context.StartActivity(new Intent(Settings.ActionApplicationDetailsSettings)
                .SetData(Android.Net.Uri.FromParts("package", context.PackageName, null))
                .SetFlags(ActivityFlags.NewTask));
        }
    }
}
