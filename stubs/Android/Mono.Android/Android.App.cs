// Stand-in for android.app (Xamarin.Android binding): the application context, Activity, Service and their manifest attributes.
using System;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
        public bool Enabled { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Permission { get; set; }
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    public class Activity : Context
    {
        public Window Window { get; } = new Window();

        /// <summary>
        /// Setting it only stores the value here; Android also applies it to the activity's screen
        /// orientation.
        /// </summary>
        public ScreenOrientation RequestedOrientation { get; set; }

        public bool IsFinishing { get; private set; }

        /// <summary>
        /// The activity's class name (its [Activity] Name) without the package name.
        /// </summary>
        public string LocalClassName
        {
            get
            {
                string name = GetType().GetCustomAttribute<ActivityAttribute>()?.Name ?? GetType().FullName;
                return name.StartsWith(PackageName + ".") ? name.Substring(PackageName.Length + 1) : name;
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        public virtual void OnUserInteraction()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>
        /// Finish here only sets IsFinishing; Android also goes on to pause, stop and destroy the
        /// activity.
        /// </summary>
        public virtual void Finish()
        {
            IsFinishing = true;
        }

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                new Handler(Looper.MainLooper).Post(action);
        }

        /// <summary>
        /// Runtime permissions not granted yet open the device's permission dialog
        /// (Device.PermissionRequest); without any, the results come at once.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var request = new PermissionRequest(this, permissions, requestCode);
            if (request.Asked.Any())
                Device.PermissionRequest = request;
            else
                request.Answer(false);
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        internal void PerformStart() => OnStart();

        internal void PerformResume() => OnResume();
    }

    /// <summary>
    /// How the system drives an activity's lifecycle.
    /// </summary>
    public class Instrumentation
    {
        public void CallActivityOnCreate(Activity activity, Bundle icicle)
        {
            activity.PerformCreate(icicle);
        }

        public void CallActivityOnStart(Activity activity)
        {
            activity.PerformStart();
        }

        public void CallActivityOnResume(Activity activity)
        {
            activity.PerformResume();
        }
    }

    public class Service : Context
    {
        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }
}
