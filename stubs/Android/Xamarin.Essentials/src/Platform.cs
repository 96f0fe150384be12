// Stand-in for Xamarin.Essentials.Platform (the activity callbacks the head forwards).
using Android.App;
using Android.Content.PM;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// None of the Essentials members the app calls waits for an activity to resume.
        /// </summary>
        public static void OnResume(Activity activity)
        {
        }

        /// <summary>
        /// None of the Essentials members the app calls requests permissions.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
