/*
 * Main launcher activity. On first creation it installs global exception handlers, starts
 * Xamarin.Forms and logging, runs the HAL driver scan, registers platform services in the
 * DependencyService, then loads the Forms app. As IPlatformHelper it gives shared code NFC
 * reader-mode control, QR scanning, permission requests, system-bar hiding and installation of
 * downloaded APKs from the packages folder. NFC tags arrive through the reader callback, go to the
 * HAL RFID driver, and are announced on the EventBroker. CloseApplication applies any pending icon
 * alias before Finish, which then kills the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Android.Nfc;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using daldelor.HAL;
using daldelor.Logging;
using Java.Text;
using Java.Util;
using Calletia.Aux;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;
using static Java.Text.DateFormat;
using String = System.String;
using Xamarin.Essentials;
using Environment = System.Environment;
using ThreadPriority = System.Threading.ThreadPriority;

namespace pelsalin
{
    /// <summary>
    /// The activity name is the base name AppCustomizationService uses for its aliases, so icon
    /// switching enables and disables this component and its alias components.
    /// </summary>
    [Activity(Name = "profi.MainActivity", MainLauncher = true, Enabled = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity, NfcAdapter.IReaderCallback, IPlatformHelper, IComparer<FileInfo>
    {
        /// <summary>
        /// Applied as the requested orientation in OnCreate. Because ConfigurationChanges covers
        /// orientation and screen size, rotation does not recreate the activity.
        /// </summary>
        public ScreenOrientation Orientation = ScreenOrientation.Portrait;

        /// <summary>
        /// Set once in Init from whether a default NFC adapter exists; ActivateNfc and
        /// DeactivateNfc do nothing while it is false.
        /// </summary>
        public bool CanControlNfc { get; private set; } = false;
        // IReaderCallback
        public void OnTagDiscovered(Tag tag)
        {
            string callsite = "MainActivity.OnTagDiscovered()";
            // Reader-mode callbacks run on a thread other than the UI thread. Activity is
            // signalled before the tag is handled, so it is raised even if handling then throws.
            Xamarin.Forms.DependencyService.Resolve<EventBroker>().Raise(this, new NotifyActivity());
            try
            {
                // Name and priority are only assigned when not already set, so repeated callbacks
                // on the same thread skip these assignments.
                if (System.Threading.Thread.CurrentThread.Name == null)
                    System.Threading.Thread.CurrentThread.Name = "TagDiscovered";
                if (System.Threading.Thread.CurrentThread.Priority != ThreadPriority.Highest)
                    System.Threading.Thread.CurrentThread.Priority = ThreadPriority.Highest;

                // sende Tag an globalen Handler weiter
                Log.OnLog(LogLevel.Critical, $"{tag}", callsite);
                // The driver is picked by GetBest with an interface-version comparer. NewTag is
                // raised only if OnNewTag returns without throwing.
                HAL.GetBest<IRfid_3>(new InterfaceVersionComparer<IRfid_3>()).OnNewTag(tag);
                Xamarin.Forms.DependencyService.Resolve<EventBroker>().Raise(this, new NewTag());
            }
            catch (System.Exception ex)
            {
                Log.OnLog(LogLevel.Error, ex.Message, callsite);
            }
        }

        public void ActivateNfc()
        {
            if (CanControlNfc == false)
                return;
            activateNfc();
        }

        public void DeactivateNfc()
        {
            if (CanControlNfc == false)
                return;
            deactivateNfc();
        }

        public void NfcSettings()
        {
            StartActivity(new Intent(Android.Provider.Settings.ActionNfcSettings));
        }

        private bool checkNfcAdapter()
        {
            try
            {
                // GetDefaultAdapter returns null on devices without NFC hardware, which leaves
                // CanControlNfc false.
                var adapter = NfcAdapter.GetDefaultAdapter(this);
                if (adapter != null)
                    return true;
            }
            catch (System.Exception ex)
            {
                Log.OnLog(LogLevel.Error, ex.Message, "MainActivity.checkNfcAdapter()");
            }

            return false;
        }

        private void activateNfc()
        {
            try
            {
                var adapter = NfcAdapter.GetDefaultAdapter(this);
                if (adapter != null)
                {
                    Bundle options = new Bundle();
                    // The presence check delay is in milliseconds: the system checks every 5000 ms
                    // whether the tag is still in the field.
                    options.PutInt(NfcAdapter.ExtraReaderPresenceCheckDelay, 5000);

                    // Reader mode sends only NFC-A tags to OnTagDiscovered and mutes the platform
                    // sounds. It works only while this activity is in the foreground.
                    adapter.EnableReaderMode(this, this, NfcReaderFlags.NfcA | NfcReaderFlags.NoPlatformSounds, options);
                }
            }
            catch (System.Exception ex)
            {
                Log.OnLog(LogLevel.Error, ex.Message, "MainActivity.activateNfc()");
            }
        }

        private void deactivateNfc()
        {
            try
            {
                var adapter = NfcAdapter.GetDefaultAdapter(this);
                if (adapter != null)
                {
                    adapter.DisableReaderMode(this);
                }
            }
            catch (System.Exception ex)
            {
                Log.OnLog(LogLevel.Error, ex.Message, "MainActivity.deactivateNfc()");
            }
        }


        public string AppDataDirectory { get; private set; }

        public void HideSystemBar()
        {
            // The new flags are ORed into the current ones rather than replacing them.
            // ImmersiveSticky lets a swipe show the bars briefly before they hide again.
            var uiOptions = (int)Window.DecorView.SystemUiVisibility;
            uiOptions |= (int)SystemUiFlags.LowProfile;
            uiOptions |= (int)SystemUiFlags.Fullscreen;
            uiOptions |= (int)SystemUiFlags.HideNavigation;
            uiOptions |= (int)SystemUiFlags.ImmersiveSticky;
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)uiOptions;
        }

        public bool UninstalledPackagesExist()
        {
            string callsite = "MainActivity.UninstalledPackagesExist()";
            try
            {
                // kopierte paketdateien löschen
                string pattern = "profi*.apk";
                // AppDataDirectory comes from Init. If the packages folder is missing, GetFiles
                // throws and the outer catch returns false.
                var directory = new DirectoryInfo(Path.Combine(this.AppDataDirectory, "packages"));
                FileInfo[] files = directory.GetFiles(pattern);
                {
                    if (files.Length == 0)
                        return false;

                    // delete files, if package is installed or equal to our version
                    PackageInfo installedPackage = Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.PackageName, PackageInfoFlags.MetaData);
                    foreach (var file in files)
                    {
                        file.Refresh();
                        if (file.Exists)
                        {
                            try
                            {
                                // GetPackageArchiveInfo returns null for a file it cannot read as
                                // a package, and such files are deleted like older ones.
                                PackageInfo packageArchive = Application.Context.ApplicationContext.PackageManager.GetPackageArchiveInfo(file.FullName, PackageInfoFlags.MetaData);
                                Log.OnLog(LogLevel.Info, $"{file.FullName} package: {packageArchive?.PackageName ?? "?"} {packageArchive?.VersionName ?? "?"} {packageArchive?.VersionCode ?? 0}", callsite);

                                // Only archives with a higher version code are kept: with 41
                                // installed, archives 40 and 41 are deleted and 42 stays. A
                                // failure on one file is logged and the loop goes on.
                                if (packageArchive == null || packageArchive.VersionCode <= installedPackage.VersionCode)
                                {
                                    Log.OnLog(LogLevel.Info, $"delete...", callsite);
                                    file.Delete();
                                }
                            }
                            catch (System.Exception ex)
                            {
                                Log.OnLog(LogLevel.Error, ex.Message, callsite);
                            }
                        }
                    }

                    // The folder is listed again after deleting, so true means at least one newer
                    // archive remains for InstallPackage.
                    files = directory.GetFiles(pattern);
                    if (files.Length == 0)
                        return false;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                Log.OnLog(LogLevel.Error, ex.Message, callsite);
            }

            return false;
        }

        public void InstallPackage()
        {
            string callsite = "MainActivity.InstallPackage()";
            try
            {
                string pattern = "profi*.apk";
                var directory = new DirectoryInfo(Path.Combine(this.AppDataDirectory, "packages"));
                FileInfo[] files = directory.GetFiles(pattern);
                {
                    if (files.Length == 0)
                        return;

                    try
                    {
                        // Compare sorts by name in descending order, so files[0] is the file whose
                        // name sorts last.
                        Array.Sort(files, this);
                        Java.IO.File file = new Java.IO.File(files[0].FullName);
                        Log.OnLog(LogLevel.Info, file.AbsolutePath, callsite);
                        Android.Net.Uri uri = Android.Net.Uri.FromFile(file);
                        if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
                        {
                            uri = AndroidX.Core.Content.FileProvider.GetUriForFile(this.ApplicationContext, this.ApplicationContext.PackageName + ".provider", file);
                        }
                        Intent installIntent = new Intent(Intent.ActionInstallPackage);
                        installIntent.SetDataAndType(uri, "application/vnd.android.package-archive");
                        // GrantReadUriPermission lets the installer read the content URI behind
                        // the intent.
                        installIntent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);
                        Log.OnLog(LogLevel.Info, $"start ActionInstallPackage...", callsite);
                        this.StartActivity(installIntent);
                        // The app closes right after the installer starts, and CloseApplication
                        // also applies any pending icon alias.
                        CloseApplication();
                    }
                    catch (System.Exception ex)
                    {
                        Log.OnLog(LogLevel.Error, ex, callsite);
                        // A toast has to be shown on the UI thread; it shows the full exception
                        // text.
                        this.RunOnUiThread(() => 
                        {
                            Toast.MakeText(this, $"{ex}", ToastLength.Long).Show();
                        });
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.OnLog(LogLevel.Error, ex.Message, callsite);
            }
        }

        public void Scan()
        {
            // The built-in overlay is used with empty top and bottom text.
            var scanner = new MobileBarcodeScanner
            {
                UseCustomOverlay = false,
                TopText = string.Empty,
                BottomText = string.Empty
            };
            var options = new MobileBarcodeScanningOptions
            {
                PossibleFormats = { BarcodeFormat.QR_CODE },
                PureBarcode = false
            };

            // Scanning is cancelled on the first callback, so each Scan call handles at most one
            // result. Non-empty text is raised on the EventBroker as a plain string.
            scanner.ScanContinuously(this, options, (ZXing.Result result) => 
            {
                scanner.Cancel();
                if(result != null && string.IsNullOrEmpty(result.Text) == false)
                {
                    Log.OnLog(LogLevel.Info, $"{result.BarcodeFormat} {result.RawBytes} {result.Text} {result.Timestamp}", "MainActivity.Scan()");
                    Xamarin.Forms.DependencyService.Resolve<EventBroker>().Raise(this, result.Text);
                }
            });

        }

        public void CloseApplication()
        {
            string callsite = "MainActivity.CloseApplication()";
            Log.OnLog(LogLevel.Info, "-", callsite);
            try
            {
                // The as-cast yields null if another IAppCustomizationService is registered. The
                // call then throws, the exception is caught and logged, and Finish still runs.
                // With a debugger attached the alias switch is skipped and stays pending.
                var customizationService = Xamarin.Forms.DependencyService.Resolve<IAppCustomizationService>() as AppCustomizationService;
                if (Debugger.IsAttached == false)
                    customizationService.EnableComponentIfPending();
            }
            catch (System.Exception ex)
            {
                Log.OnLog(LogLevel.Error, ex.Message, callsite);
            }
            Finish();
        }

        public int Compare(FileInfo x, FileInfo y)
        {
            // The arguments are swapped so that Array.Sort orders file names from greatest to
            // smallest.
            return y.Name.CompareTo(x.Name);
        }

        #region override

        protected override void OnCreate(Bundle savedInstanceState)
        {
            string callsite = "MainActivity.OnCreate()";

            base.OnCreate(savedInstanceState);

            // callback für unbehandelte Exceptions
            if (global::Xamarin.Forms.Forms.IsInitialized == false)
            {
                // mainThread benennen
                System.Threading.Thread.CurrentThread.Name = "MainThread";

                // This setup runs only while Forms is not yet initialized, so an activity
                // recreated in the same process does not register the handlers or services twice.
                // Each handler logs the exception to Android's log and to the app logger.
                Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) =>
                {
                    var ex = args.Exception;
                    Android.Util.Log.Error(callsite, ex.Message);
                    Android.Util.Log.Error(callsite, ex.StackTrace);
                    Log.OnLog(LogLevel.Error, ex, "AndroidEnvironment.UnhandledExceptionRaiser");
                };
                System.AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
                {
                    var ex = (System.Exception)e.ExceptionObject;
                    Android.Util.Log.Error(callsite, ex.Message);
                    Android.Util.Log.Error(callsite, ex.StackTrace);
                    Log.OnLog(LogLevel.Error, ex, callsite + "AppDomain.CurrentDomain.UnhandledException");
                    Log.OnLog(LogLevel.Error, $"AppDomain.CurrentDomain.UnhandledException {e.IsTerminating} {e.ExceptionObject}", callsite + "2");
                };
                TaskScheduler.UnobservedTaskException += (sender, e) =>
                {
                    Android.Util.Log.Error(callsite, e.Exception.Message);
                    Android.Util.Log.Error(callsite, e.Exception.StackTrace);
                    Log.OnLog(LogLevel.Error, e.Exception, "TaskScheduler.UnobservedTaskException");
                    throw e.Exception;
                };

                // enable Xamarin CollectionView
                Xamarin.Forms.Forms.SetFlags("CollectionView_Experimental");
                // Xamarin
                global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

                // android hal und log
                Init();

                // IPlatformHelper registrieren
                Xamarin.Forms.DependencyService.RegisterSingleton<IPlatformHelper>(this);

                // Init and the IPlatformHelper registration run first, so both are in place when
                // App is constructed.
                LoadApplication(new App());

                // The orientation is applied after the app is loaded, and the system bar is hidden
                // once now and again on every OnResume.
                this.RequestedOrientation = this.Orientation;
                HideSystemBar();
            }

            // Logged on every OnCreate, including runs where initialisation was skipped.
            Log.OnLog(LogLevel.Critical, string.Empty, callsite);
        }

        void Init()
        {
            string callsite = "MainActivity.init()";

            // The parent of the external log folder is the app's external files root. Asking for
            // data and packages makes the system create those folders.
            AppDataDirectory = Android.App.Application.Context.GetExternalFilesDir("log").Parent;
            Android.App.Application.Context.GetExternalFilesDir("data");
            Android.App.Application.Context.GetExternalFilesDir("packages");

            ILogger logger = new FileLogger(Path.Combine(AppDataDirectory, "log", "profiShop_{0}.log"), 15 * 60 * 1000, 40);
            // With a debugger attached, entries also go to the debug logger through a MultiLogger
            // that wraps the file logger.
            if (Debugger.IsAttached)
            {
                var multiLogger = new MultiLogger(logger);
                multiLogger.Attach(new DebugLogger());
                logger = multiLogger;
            }
            Xamarin.Forms.DependencyService.RegisterSingleton<ILogger>(logger);


            logger.Write(LogLevel.Info, Environment.OSVersion.Platform.ToString(), callsite);
            logger.Write(LogLevel.Info, Environment.OSVersion.Version.ToString(), callsite);
            logger.Write(LogLevel.Info, Environment.MachineName, callsite);
            logger.Write(LogLevel.Info, Environment.Version.ToString(), callsite); // processor architecture!

            logger.Write(LogLevel.Info, Android.App.Application.Context.PackageName, callsite);
            var pi = this.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, PackageInfoFlags.MetaData);
            logger.Write(LogLevel.Info, pi.VersionName, callsite);
            logger.Write(LogLevel.Info, this.LocalClassName, callsite);

            SimpleDateFormat sdf = new SimpleDateFormat("yyyy.MM.dd HH:mm:ss");
            logger.Write(LogLevel.Info, sdf.Format(new Date(pi.FirstInstallTime)), callsite);
            logger.Write(LogLevel.Info, sdf.Format(new Date(pi.LastUpdateTime)), callsite);
            logger.Write(LogLevel.Info, Android.OS.Build.VERSION.Codename, callsite);
            logger.Write(LogLevel.Info, Android.OS.Build.VERSION.Incremental, callsite);
            logger.Write(LogLevel.Info, Android.OS.Build.VERSION.Release, callsite);
            logger.Write(LogLevel.Info, Android.OS.Build.VERSION.SdkInt.ToString(), callsite);
            logger.Write(LogLevel.Info, ((int)Android.OS.Build.VERSION.SdkInt).ToString(), callsite);
            logger.Write(LogLevel.Info, Android.OS.Build.Product, callsite);
            logger.Write(LogLevel.Info, Android.OS.Build.Model, callsite);
            logger.Write(LogLevel.Info, Android.OS.Build.Manufacturer, callsite);
            logger.Write(LogLevel.Info, Android.OS.Environment.ExternalStorageState, callsite);
            logger.Write(LogLevel.Info, Assembly.GetExecutingAssembly().GetName().Version.ToString(), callsite);
            logger.Write(LogLevel.Info, (this.Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask).ToString(), callsite);
            logger.Write(LogLevel.Info, DeviceDisplay.MainDisplayInfo.ToString(), callsite);

            // Both settings read as 0 if they are absent.
            int autoTime = Android.Provider.Settings.Global.GetInt(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Global.AutoTime, 0);
            int autoTimeZone = Android.Provider.Settings.Global.GetInt(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Global.AutoTimeZone, 0);
            logger.Write(LogLevel.Info, $"autoTime={autoTime} autoTimeZone={autoTimeZone}", callsite);

            string ntpServer = Android.Provider.Settings.Global.GetString(this.ContentResolver, "NTP_SERVER");
            logger.Write(LogLevel.Info, $"Settings.Global.NTP_SERVER={ntpServer}", callsite);


            // plattformspezifische bibliotheken zuordnen
            SQLitePCL.Batteries_V2.Init();

            // Logging in HAL integrieren
            HAL.Logger = logger;

            // spezfischen driver passend zu installiertet Bibliothek interprettieren
            HAL.DriverFilenamePatterns = new string[] { Path.GetFileName(Assembly.GetExecutingAssembly().GetName().CodeBase), "Calletia.HAL.RFID.Android.dll", "Calletia.HAL.Android.RFID.CCV.dll", "Calletia.HAL.BluetoothPrinter.Android.dll" };

            // HAL initialisieren
            HAL.PerformScan();

            // können wir NFC ein/ausschalten
            CanControlNfc = checkNfcAdapter();

            // HAL-AutowakeupAlarm
            Xamarin.Forms.DependencyService.RegisterSingleton<IAutoWakeupAlarm_2>(new AutowakeupAlarm());

            // PageLifecycle / MVVM
            Xamarin.Forms.DependencyService.Register<INotifyHelper, NotifyHelper>();

            Xamarin.Forms.DependencyService.RegisterSingleton<VersionsInfo>(new VersionsInfo(Assembly.GetExecutingAssembly()));

            // Icon
            Xamarin.Forms.DependencyService.RegisterSingleton<IAppCustomizationService>(new AppCustomizationService());

            // print ccv
            Xamarin.Forms.DependencyService.RegisterSingleton<IPrintService>(new CCVPrintService());
        }


        public override void OnUserInteraction()
        {
            // Every touch or key interaction raises NotifyActivity, the same event raised when a
            // tag arrives.
            base.OnUserInteraction();
            Log.OnLog(LogLevel.Debug, string.Empty, "MainActivity.OnUserInteraction()");
            Xamarin.Forms.DependencyService.Resolve<EventBroker>().Raise(this, new NotifyActivity());
        }

        public override void OnBackPressed()
        {
            // base is not called, so the back button never closes or leaves the activity.
            Log.OnLog(LogLevel.Critical, string.Empty, "MainActivity.OnBackPressed()");
        }

        protected override void OnResume()
        {
            // Xamarin.Essentials needs OnResume forwarded, and the system bar is hidden again each
            // time the activity returns to the foreground.
            base.OnResume();
            Xamarin.Essentials.Platform.OnResume(this);
            HideSystemBar();
        }

        public override void Finish()
        {
            Log.OnLog(LogLevel.Critical, string.Empty, "MainActivity.Finish()");
            // After the activity finishes, the whole process is killed, so any work still running
            // in this process ends with it.
            base.Finish();

            try
            {
                global::Android.OS.Process.KillProcess(global::Android.OS.Process.MyPid());
            }
            catch (System.Exception ex)
            {
                try
                {
                    Log.OnLog(LogLevel.Error, ex.Message, "MainActivity.Finish()");
                }
                catch { }
            }
        }

        /// <summary>
        /// The continuation for OnRequestPermissionsResult; each call to RequestedPermissions
        /// replaces the one stored before.
        /// </summary>
        private Action<List<string>> _continueAction = null;
        public void RequestedPermissions(Action<List<string>> continueAction)
        {
            string callsite = "RequestedPermissions()";

            _continueAction = continueAction;


            var neededPermissions = new List<string>();

            try
            {
                PackageInfo packageInfo = Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName,
                    PackageInfoFlags.Permissions);
                // Every permission the app declares as requested is checked against its current
                // grant state.
                foreach(var requestedPermission in packageInfo.RequestedPermissions)
                {
                    var permissionState = CheckSelfPermission(requestedPermission);
                    try
                    {
                        // Only the log needs the lookup, which throws for a permission this OS
                        // version does not define.
                        var permissionInfo = Android.App.Application.Context.ApplicationContext.PackageManager.GetPermissionInfo(requestedPermission, PackageInfoFlags.MetaData);
                        Log.OnLog(LogLevel.Info, $"{requestedPermission} {permissionState} {permissionInfo.Protection} {permissionInfo.ProtectionFlags} ", callsite);
                    }
                    catch { }

                    // Only denied permissions are requested; if none are denied, the continuation
                    // runs at once with an empty list.
                    if (permissionState == Permission.Denied)
                    {
                        neededPermissions.Add(requestedPermission);
                    }
                }

                // 23 is the request code that OnRequestPermissionsResult matches on.
                if (neededPermissions.Count > 0)
                    RequestPermissions(neededPermissions.ToArray(), 23);
                else
                {
                    _continueAction?.Invoke(neededPermissions);
                }
            }
            catch (System.Exception ex)
            {
                // On an exception the continuation is not invoked.
                Log.OnLog(LogLevel.Error, ex.Message, callsite);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            string callsite = "OnRequestPermissionsResult()";
            // Forwarded to Xamarin.Essentials so that its own permission requests can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            try
            {
                Log.OnLog(LogLevel.Info, $"requestCode={requestCode}", callsite);
            }
            catch { }

            // request given permissions
            var neededPermissions = new List<string>();
            // For any other request code the list stays empty, so the continuation receives no
            // missing permissions.
            if (requestCode == 23)
            {
                for (int i = 0; i < permissions.Length; i++)
                {
                    if (grantResults[i] != Permission.Granted)
                    {
                        try
                        {
                            Log.OnLog(LogLevel.Info, $"{permissions[i]} {grantResults[i]}", callsite);
                        }
                        catch { }

                        // These permissions are only shown in a toast when refused and are not
                        // passed on, so the continuation does not treat them as missing.
                        if (permissions[i] == Manifest.Permission.RequestInstallPackages ||
                            permissions[i] == Manifest.Permission.BluetoothPrivileged ||
                            permissions[i] == "android.permission.READ_PRIVILEGED_PHONE_STATE" ||
                            permissions[i] == Manifest.Permission.BindJobService ||
                            permissions[i] == Manifest.Permission.ChangeComponentEnabledState)
                        {
                            Toast.MakeText(this,$"{permissions[i]} {grantResults[i]}", ToastLength.Long).Show();
                        } else
                        {
                            neededPermissions.Add(permissions[i]);
                        }
                    }
                }
            }
            // Receives the refused permissions left after the filter; an empty list means nothing
            // else is missing.
            _continueAction?.Invoke(neededPermissions);
        }

        #endregion //override

    }
}
