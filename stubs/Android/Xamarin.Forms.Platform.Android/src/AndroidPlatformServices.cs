// Stand-in for Xamarin.Forms.Platform.Android's platform services and system resources: Forms' main thread is the device's main looper.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The display's frames: while animations run, their tweeners get a signal on the main looper
    /// every 16 ms.
    /// </summary>
    internal sealed class FrameTicker : Ticker
    {
        private Timer _timer;

        protected override void EnableTimer()
        {
            _timer = new Timer(_ => new Handler(Looper.MainLooper).Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired
        {
            get { return Looper.MainLooper?.IsCurrentThread == false; }
        }

        public string RuntimePlatform
        {
            get { return Device.Android; }
        }

        /// <summary>
        /// Always Light in this stub; Xamarin.Forms on Android reads the theme from the device's UI
        /// mode.
        /// </summary>
        public OSAppTheme RequestedTheme
        {
            get { return OSAppTheme.Light; }
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            new Handler(Looper.MainLooper).Post(action);
        }

        /// <summary>
        /// The callback runs on the main looper every interval for as long as it returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(t => BeginInvokeOnMainThread(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }));
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        /// <summary>
        /// Android's font sizes (sp) of the named sizes.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        }

        public Ticker CreateTicker()
        {
            return new FrameTicker();
        }

        /// <summary>
        /// This and the following services throw in this stub. Xamarin.Forms on Android fetches the
        /// stream over HTTP, opens a URI with a view intent and measures a native size through the
        /// element's renderer.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            throw new NotSupportedException("images are not loaded on the device's text screen");
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            throw new NotSupportedException("no isolated storage on the device");
        }

        public void OpenUriAction(Uri uri)
        {
            throw new NotSupportedException("no browser on the device");
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            throw new NotSupportedException("no native views on the device's text screen");
        }

        public void QuitApplication()
        {
            throw new NotSupportedException("Forms apps on Android do not quit themselves");
        }
    }

    /// <summary>
    /// The device defines no system styles.
    /// </summary>
    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }
}
