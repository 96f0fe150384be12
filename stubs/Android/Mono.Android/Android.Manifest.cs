// Stand-in for Android.Manifest (Xamarin.Android binding): the permission names the app compares.
namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string BindJobService = "android.permission.BIND_JOB_SERVICE";
            public const string BluetoothPrivileged = "android.permission.BLUETOOTH_PRIVILEGED";
            public const string ChangeComponentEnabledState = "android.permission.CHANGE_COMPONENT_ENABLED_STATE";
            public const string RequestInstallPackages = "android.permission.REQUEST_INSTALL_PACKAGES";
        }
    }
}
