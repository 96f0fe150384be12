// Stand-in for android.content (Xamarin.Android binding): Context, Intent, ComponentName, bound services.
using System;
using System.IO;
using Android.App;
using Android.App.Job;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.StandIn;

namespace Android.Content
{
    public class Context
    {
        public const string JobSchedulerService = "jobscheduler";
        public const string NotificationService = "notification";

        public string PackageName
        {
            get { return PackageManager.Installed.PackageName; }
        }

        public Context ApplicationContext
        {
            get { return Application.Context; }
        }

        public PackageManager PackageManager
        {
            get { return PackageManager.Instance; }
        }

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Resources Resources { get; } = new Resources();

        /// <summary>
        /// The app's folder of that type on the external storage,
        /// Android/data/&lt;package&gt;/files/&lt;type&gt; under the device root; created when missing.
        /// </summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            string path = Device.PathOf(Path.Combine("Android", "data", PackageName, "files", type));
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        /// <summary>
        /// Only these two names give a service here and every other name gives null, while Android
        /// also supplies its other system services.
        /// </summary>
        public object GetSystemService(string name)
        {
            switch (name)
            {
                case JobSchedulerService:
                    return JobScheduler.Instance;
                case NotificationService:
                    return NotificationManager.Instance;
                default:
                    return null;
            }
        }

        public Permission CheckSelfPermission(string permission)
        {
            return PackageManager.CheckPermission(permission);
        }

        /// <summary>
        /// The started activity is shown to the user (Device.Notices).
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            // No activity is launched here, unlike Android; the intent is only recorded as a
            // notice.
            Device.Notices.Enqueue("activity started: " + intent);
        }

        /// <summary>
        /// Binds a service of the device (BoundServices); false when there is none of that name.
        /// The connection is told on the main looper.
        /// </summary>
        public bool BindService(Intent service, IServiceConnection conn, Bind flags)
        {
            // The flags are ignored here, so AutoCreate changes nothing, unlike Android.
            IBinder binder = BoundServices.Bind(service.Component);
            if (binder == null)
                return false;
            new Handler(Looper.MainLooper).Post(() => conn.OnServiceConnected(service.Component, binder));
            return true;
        }

        /// <summary>
        /// Empty here; Android releases the binding and throws for a connection that is not bound.
        /// </summary>
        public void UnbindService(IServiceConnection conn)
        {
        }
    }

    public sealed class ContentResolver
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NewTask = 0x10000000
    }

    public enum Bind
    {
        AutoCreate = 1
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public sealed class ComponentName
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public ComponentName(Context pkg, string cls) : this(pkg.PackageName, cls)
        {
        }

        public string PackageName { get; }

        public string ClassName { get; }

        public override string ToString()
        {
            return PackageName + "/" + ClassName;
        }
    }

    public class Intent
    {
        public const string ActionInstallPackage = "android.intent.action.INSTALL_PACKAGE";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }
        public ComponentName Component { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public override string ToString()
        {
            // Flags never show in this text, while Android's text adds flg= for nonzero flags.
            return "Intent { " + (Action == null ? "" : "act=" + Action + " ") + (Data == null ? "" : "dat=" + Data + " ")
                + (Type == null ? "" : "typ=" + Type + " ") + (Component == null ? "" : "cmp=" + Component + " ") + "}";
        }
    }
}
