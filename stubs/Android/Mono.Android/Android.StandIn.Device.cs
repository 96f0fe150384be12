// Stand-in only (no Android counterpart): the simulated phone: its storage, what it shows the user, the app's process.
using System;
using System.Collections.Concurrent;
using System.IO;
using Android.OS;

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
        public static string Root { get; set; } = System.Environment.GetEnvironmentVariable("ANDROID_DEVICE_ROOT") ?? Directory.GetCurrentDirectory();

        /// <summary>
        /// What the system shows the user in passing (toasts, started activities, notifications),
        /// one line each, for the device's screen to take.
        /// </summary>
        public static ConcurrentQueue<string> Notices { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// The open permission dialog, null when there is none.
        /// </summary>
        public static Android.Content.PM.PermissionRequest PermissionRequest { get; internal set; }

        internal static string PathOf(string path)
        {
            return Path.Combine(Root, path);
        }
    }

    /// <summary>
    /// The app's process: running from Start until it is killed (Process.KillProcess) or crashes.
    /// </summary>
    public static class AppProcess
    {
        public static bool Running { get; private set; }

        /// <summary>
        /// Raised when the process ends; what lives in the process (the Forms platform) resets.
        /// </summary>
        public static event Action Ended;

        public static void Start()
        {
            Running = true;
        }

        public static void End()
        {
            if (!Running)
                return;
            Running = false;
            Device.PermissionRequest = null;
            Looper.MainLooper?.Quit();
            Ended?.Invoke();
        }
    }
}
