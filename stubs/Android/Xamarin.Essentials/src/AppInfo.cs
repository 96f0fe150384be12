// Stand-in for Xamarin.Essentials.AppInfo (only ShowSettingsUI).
using System;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>
        /// Raised by ShowSettingsUI; the platform head opens the app's settings page on it.
        /// </summary>
        public static event Action SettingsUIRequested;

        public static void ShowSettingsUI()
        {
            SettingsUIRequested?.Invoke();
        }
    }
}
