// Stand-in only (no Android counterpart): the simulated phone's storage, where card files, paired printers and printer output live.
using System;
using System.IO;

namespace Android.StandIn
{
    /// <summary>
    /// The simulated device. Relative card file paths, bluetooth/paired.json and the printer output
    /// files bluetooth/&lt;address&gt;.prn are taken from Root.
    /// </summary>
    public static class Device
    {
        /// <summary>
        /// The device's root folder: the environment variable ANDROID_DEVICE_ROOT, else the current
        /// directory.
        /// </summary>
        public static string Root { get; set; } = Environment.GetEnvironmentVariable("ANDROID_DEVICE_ROOT") ?? Directory.GetCurrentDirectory();

        internal static string PathOf(string path)
        {
            return Path.Combine(Root, path);
        }
    }
}
