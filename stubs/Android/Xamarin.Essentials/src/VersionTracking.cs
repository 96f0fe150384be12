// Stand-in for Xamarin.Essentials.VersionTracking (only Track, which the app calls at start).
namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        /// <summary>
        /// The app reads none of the tracked versions, so nothing is kept.
        /// </summary>
        public static void Track()
        {
        }
    }
}
