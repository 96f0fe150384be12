// Stand-in for android.content.pm (Xamarin.Android binding): PackageManager over the app's AndroidManifest.xml, permissions, component states.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Android.OS;
using Android.StandIn;

namespace Android.Content.PM
{
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 0x1,
        MetaData = 0x80,
        Permissions = 0x1000,
        MatchDisabledComponents = 0x200
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum Protection
    {
        Normal = 0,
        Dangerous = 1,
        Signature = 2
    }

    [Flags]
    public enum ProtectionFlags
    {
        Privileged = 0x10,
        Appop = 0x40
    }

    public enum ComponentEnabledState
    {
        Enabled = 1,
        Disabled = 2
    }

    public enum ComponentEnableOption
    {
        DontKillApp = 1
    }

    public sealed class ApplicationInfo
    {
        /// <summary>
        /// The icon's resource id; 0 for none.
        /// </summary>
        public int Icon { get; set; }
    }

    public sealed class ActivityInfo
    {
        public string Name { get; set; }

        /// <summary>
        /// For an activity-alias the activity it starts, else null.
        /// </summary>
        public string TargetActivity { get; set; }
    }

    public sealed class PackageInfo
    {
        public string PackageName { get; set; }
        public int VersionCode { get; set; }
        public string VersionName { get; set; }
        public long FirstInstallTime { get; set; }
        public long LastUpdateTime { get; set; }
        public IList<string> RequestedPermissions { get; set; }
        public ActivityInfo[] Activities { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public sealed class PermissionInfo
    {
        public string Name { get; set; }
        public Protection Protection { get; set; }
        public ProtectionFlags ProtectionFlags { get; set; }
    }

    public class NameNotFoundException : Java.Lang.Exception
    {
        public NameNotFoundException(string message) : base(message) { }
    }

    /// <summary>
    /// The installed app is the AndroidManifest.xml beside the program (the head copies its
    /// manifest there). An .apk here is a zip archive holding an AndroidManifest.xml of the same
    /// plain XML form. The device keeps under system/ in its root: "installed" (the first install
    /// time, ms since 1970), "permissions" (the runtime permissions the user granted, one a line)
    /// and "components" (changed component states, "name=Enabled|Disabled" a line).
    /// </summary>
    public sealed class PackageManager
    {
        private static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        /// <summary>
        /// The protection levels of the platform's permissions the app may ask for: normal ones are
        /// granted at install, dangerous ones by the user, signature ones never to this app.
        /// </summary>
        private static readonly Dictionary<string, PermissionInfo> Platform = new Dictionary<string, PermissionInfo>
        {
            ["android.permission.INTERNET"] = new PermissionInfo { Protection = Protection.Normal },
            ["android.permission.ACCESS_NETWORK_STATE"] = new PermissionInfo { Protection = Protection.Normal },
            ["android.permission.NFC"] = new PermissionInfo { Protection = Protection.Normal },
            ["android.permission.BLUETOOTH"] = new PermissionInfo { Protection = Protection.Normal },
            ["android.permission.BLUETOOTH_ADMIN"] = new PermissionInfo { Protection = Protection.Normal },
            ["android.permission.RECEIVE_BOOT_COMPLETED"] = new PermissionInfo { Protection = Protection.Normal },
            ["android.permission.CAMERA"] = new PermissionInfo { Protection = Protection.Dangerous },
            ["android.permission.READ_EXTERNAL_STORAGE"] = new PermissionInfo { Protection = Protection.Dangerous },
            ["android.permission.WRITE_EXTERNAL_STORAGE"] = new PermissionInfo { Protection = Protection.Dangerous },
            ["android.permission.REQUEST_INSTALL_PACKAGES"] = new PermissionInfo { Protection = Protection.Signature, ProtectionFlags = ProtectionFlags.Appop },
            ["android.permission.BLUETOOTH_PRIVILEGED"] = new PermissionInfo { Protection = Protection.Signature, ProtectionFlags = ProtectionFlags.Privileged },
            ["android.permission.READ_PRIVILEGED_PHONE_STATE"] = new PermissionInfo { Protection = Protection.Signature, ProtectionFlags = ProtectionFlags.Privileged },
            ["android.permission.BIND_JOB_SERVICE"] = new PermissionInfo { Protection = Protection.Signature },
            ["android.permission.CHANGE_COMPONENT_ENABLED_STATE"] = new PermissionInfo { Protection = Protection.Signature, ProtectionFlags = ProtectionFlags.Privileged }
        };

        private PackageManager() { }

        internal static PackageManager Instance { get; } = new PackageManager();

        private static string ManifestPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"); }
        }

        internal static PackageInfo Installed
        {
            get { return Read(XDocument.Load(ManifestPath), PackageInfoFlags.Permissions); }
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            PackageInfo info = Read(XDocument.Load(ManifestPath), flags);
            if (info.PackageName != packageName)
                throw new NameNotFoundException(packageName);
            // The first install time is fixed by the first call of this method, not at
            // installation as in Android, and the last update time is the manifest file's write
            // time.
            string installed = Device.PathOf("system/installed");
            if (!File.Exists(installed))
                write(installed, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString());
            info.FirstInstallTime = long.Parse(File.ReadAllText(installed));
            info.LastUpdateTime = new DateTimeOffset(File.GetLastWriteTimeUtc(ManifestPath)).ToUnixTimeMilliseconds();
            return info;
        }

        /// <summary>
        /// The package of an .apk (a zip with AndroidManifest.xml); null when it cannot be read.
        /// </summary>
        public PackageInfo GetPackageArchiveInfo(string archiveFilePath, PackageInfoFlags flags)
        {
            try
            {
                using (ZipArchive apk = ZipFile.OpenRead(archiveFilePath))
                using (Stream manifest = apk.GetEntry("AndroidManifest.xml").Open())
                    return Read(XDocument.Load(manifest), flags);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public PermissionInfo GetPermissionInfo(string permName, PackageInfoFlags flags)
        {
            // Only the permissions in Platform are known here; Android knows every permission the
            // platform or an installed app defines and throws only for undefined ones.
            if (!Platform.TryGetValue(permName, out PermissionInfo info))
                throw new NameNotFoundException(permName);
            return new PermissionInfo { Name = permName, Protection = info.Protection, ProtectionFlags = info.ProtectionFlags };
        }

        public void SetComponentEnabledSetting(ComponentName componentName, ComponentEnabledState newState, ComponentEnableOption flags)
        {
            // The option is ignored and states are keyed by class name alone; Android keys them by
            // package and class and, without DontKillApp, stops the app.
            Dictionary<string, string> states = componentStates();
            states[componentName.ClassName] = newState.ToString();
            write(Device.PathOf("system/components"), string.Join("\n", states.Select(s => s.Key + "=" + s.Value)));
        }

        internal Permission CheckPermission(string permission)
        {
            if (!Platform.TryGetValue(permission, out PermissionInfo info) || !Installed.RequestedPermissions.Contains(permission))
                return Permission.Denied;
            if (info.Protection == Protection.Normal || info.Protection == Protection.Dangerous && grantedPermissions().Contains(permission))
                return Permission.Granted;
            return Permission.Denied;
        }

        internal static bool AsksUser(string permission)
        {
            return Platform.TryGetValue(permission, out PermissionInfo info) && info.Protection == Protection.Dangerous;
        }

        internal void Grant(string permission)
        {
            write(Device.PathOf("system/permissions"), string.Join("\n", grantedPermissions().Append(permission).Distinct()));
        }

        private static List<string> grantedPermissions()
        {
            string path = Device.PathOf("system/permissions");
            return File.Exists(path) ? File.ReadAllLines(path).Where(l => l.Length > 0).ToList() : new List<string>();
        }

        private static Dictionary<string, string> componentStates()
        {
            string path = Device.PathOf("system/components");
            return File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        }

        private static void write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private static PackageInfo Read(XDocument manifest, PackageInfoFlags flags)
        {
            XElement root = manifest.Root;
            // ApplicationInfo always has Icon 0 here and the MetaData flag is never read, while
            // Android fills in the manifest's icon and, with that flag, its meta-data.
            var info = new PackageInfo
            {
                PackageName = (string)root.Attribute("package"),
                VersionCode = (int)root.Attribute(A + "versionCode"),
                VersionName = (string)root.Attribute(A + "versionName"),
                ApplicationInfo = new ApplicationInfo()
            };
            if (flags.HasFlag(PackageInfoFlags.Permissions))
                info.RequestedPermissions = root.Elements("uses-permission").Select(p => (string)p.Attribute(A + "name")).ToList();
            if (flags.HasFlag(PackageInfoFlags.Activities))
            {
                Dictionary<string, string> states = componentStates();
                info.Activities = root.Elements("application").Elements()
                    .Where(a => a.Name == "activity" || a.Name == "activity-alias")
                    .Where(a => flags.HasFlag(PackageInfoFlags.MatchDisabledComponents)
                        || (states.TryGetValue((string)a.Attribute(A + "name"), out string state) ? state == nameof(ComponentEnabledState.Enabled) : (bool?)a.Attribute(A + "enabled") ?? true))
                    .Select(a => new ActivityInfo { Name = (string)a.Attribute(A + "name"), TargetActivity = (string)a.Attribute(A + "targetActivity") })
                    .ToArray();
            }
            return info;
        }
    }

    /// <summary>
    /// Stand-in only: the permission dialog of the device, asking the user for the runtime
    /// (dangerous) permissions an activity requested that are not granted yet.
    /// </summary>
    public sealed class PermissionRequest
    {
        private readonly Android.App.Activity _activity;
        private readonly int _requestCode;

        internal PermissionRequest(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            _activity = activity;
            Permissions = permissions;
            _requestCode = requestCode;
        }

        public string[] Permissions { get; }

        /// <summary>
        /// The permissions the dialog asks the user for.
        /// </summary>
        public IEnumerable<string> Asked
        {
            get { return Permissions.Where(p => PackageManager.AsksUser(p) && PackageManager.Instance.CheckPermission(p) == Permission.Denied); }
        }

        /// <summary>
        /// The user grants or denies the asked permissions; the activity gets the results on the
        /// main looper.
        /// </summary>
        public void Answer(bool grant)
        {
            if (Device.PermissionRequest == this)
                Device.PermissionRequest = null;
            if (grant)
                foreach (string permission in Asked.ToList())
                    PackageManager.Instance.Grant(permission);
            Permission[] results = Permissions.Select(p => PackageManager.Instance.CheckPermission(p)).ToArray();
            new Handler(Looper.MainLooper).Post(() => _activity.OnRequestPermissionsResult(_requestCode, Permissions, results));
        }
    }
}
