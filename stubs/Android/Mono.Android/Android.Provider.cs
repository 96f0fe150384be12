// Stand-in for android.provider (Xamarin.Android binding): Settings actions and Settings.Global values.
using System.IO;
using System.Linq;
using Android.Content;
using Android.StandIn;

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionNfcSettings = "android.settings.NFC_SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";

        /// <summary>
        /// The device's global settings: system/settings.global under the device root, one
        /// "name=value" a line.
        /// </summary>
        public static class Global
        {
            public const string AutoTime = "auto_time";
            public const string AutoTimeZone = "auto_time_zone";

            public static int GetInt(ContentResolver cr, string name, int def)
            {
                return int.TryParse(GetString(cr, name), out int value) ? value : def;
            }

            public static string GetString(ContentResolver resolver, string name)
            {
                string path = Device.PathOf("system/settings.global");
                if (!File.Exists(path))
                    return null;
                return File.ReadAllLines(path).Select(l => l.Split('=', 2)).FirstOrDefault(p => p.Length == 2 && p[0] == name)?[1];
            }
        }
    }
}
