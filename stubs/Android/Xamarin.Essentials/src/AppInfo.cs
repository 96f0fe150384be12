// Stand-in for Xamarin.Essentials.AppInfo (only ShowSettingsUI).
using Android.App;
using Android.Content;
using Android.Provider;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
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
