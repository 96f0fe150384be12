// Stand-in for Xamarin.Forms.Platform.Android's Forms class: initialises Forms on the simulated device.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static Forms()
        {
            // A new process starts uninitialised, without the last one's application.
            AppProcess.Ended += () =>
            {
                IsInitialized = false;
                Application.ClearCurrent();
            };
        }

        public static bool IsInitialized { get; private set; }

        public static void SetFlags(params string[] flags)
        {
            Device.SetFlags(new List<string>(flags));
        }

        /// <summary>
        /// Sets the platform services (the device's main looper, Android's named sizes) and the
        /// system resources provider, and registers the exported renderers.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Device.SetIdiom(TargetIdiom.Phone);
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices();
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }
}
