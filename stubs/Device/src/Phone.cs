// Stands in for the phone's system: starts the app's launcher activity on its main thread and carries out what the user does.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.Nfc;
using Android.OS;
using Android.StandIn;
using daldelor.HAL;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing.Mobile;
using Application = Xamarin.Forms.Application;

namespace pelsalin.Device
{
    /// <summary>
    /// The simulated phone with the app installed. Start runs the app; Command does what the user
    /// types (see README) and gives the screen afterwards.
    /// </summary>
    public sealed class Phone
    {
        private const int WaitSeconds = 20;
        private static Thread _lastMainThread;

        private Activity _activity;
        private Handler _main;
        private Exception _crash;

        /// <summary>
        /// root: the device's folder (created when missing).
        /// </summary>
        public Phone(string root)
        {
            Root = Path.GetFullPath(root);
        }

        public string Root { get; }

        /// <summary>
        /// The app's process has ended, or its activity has finished.
        /// </summary>
        public bool Closed
        {
            get { return !AppProcess.Running || _activity?.IsFinishing == true; }
        }

        /// <summary>
        /// Starts the app: its main thread, then the launcher activity's OnCreate, OnStart and
        /// OnResume. Gives the screen.
        /// </summary>
        public string Start()
        {
            Directory.CreateDirectory(Root);
            Android.StandIn.Device.Root = Root;
            HAL.DriverPath = AppContext.BaseDirectory;
            Type launcher = Assembly.Load("pelsalin.Android").GetTypes()
                .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            StartProcess();
            OnMain(() =>
            {
                _activity = (Activity)Activator.CreateInstance(launcher);
                var instrumentation = new Instrumentation();
                instrumentation.CallActivityOnCreate(_activity, null);
                instrumentation.CallActivityOnStart(_activity);
                instrumentation.CallActivityOnResume(_activity);
            });
            return Screen();
        }

        /// <summary>
        /// Starts the app's process: its main thread running the main looper.
        /// </summary>
        private void StartProcess()
        {
            var prepared = new ManualResetEventSlim();
            var mainThread = new Thread(() =>
            {
                Looper.PrepareMainLooper();
                prepared.Set();
                try
                {
                    Looper.Loop();
                }
                catch (Exception ex)
                {
                    _crash = ex;
                }
                AppProcess.End();
            });
            mainThread.IsBackground = true;
            // The main thread of the app that ran before ends its process on leaving: it must be
            // gone before the next process starts.
            _lastMainThread?.Join(TimeSpan.FromSeconds(10));
            _lastMainThread = mainThread;
            AppProcess.Start();
            mainThread.Start();
            prepared.Wait();
            _main = new Handler(Looper.MainLooper);
        }

        /// <summary>
        /// Carries out one typed command and gives the screen afterwards.
        /// </summary>
        public string Command(string line)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            string problem = null;
            string system = SystemCommand(words[0], rest);
            if (system != null)
                return system;
            if (Closed)
                return Screen();
            switch (words[0])
            {
                case "press":
                    problem = OnMainUser(() =>
                    {
                        Button button = Find<Button>(b => b.IsVisible && b.IsEnabled && Named(b, rest));
                        button?.SendClicked();
                        return button != null;
                    }, "no button " + rest);
                    break;
                case "type":
                    problem = Fill<Entry>(rest, (entry, text) =>
                    {
                        entry.Text = text;
                        return true;
                    });
                    break;
                case "pick":
                    problem = Fill<Picker>(rest, (picker, item) =>
                    {
                        int index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => i.Equals(item, StringComparison.OrdinalIgnoreCase)));
                        if (index >= 0)
                            picker.SelectedIndex = index;
                        return index >= 0;
                    });
                    break;
                case "check":
                    problem = Fill<RadioButton>(rest, (radio, value) => radio.IsChecked = true);
                    break;
                case "swipe":
                    problem = OnMainUser(() => Swipe(rest), "no carousel item to the " + rest);
                    break;
                case "answer":
                    problem = OnMainUser(() => Answer(rest), "no dialog button " + rest);
                    break;
                case "grant":
                case "deny":
                    PermissionRequest request = Android.StandIn.Device.PermissionRequest;
                    if (request == null)
                        problem = "no permission request";
                    else
                        request.Answer(words[0] == "grant");
                    break;
                case "tap":
                    NfcAdapter.GetDefaultAdapter(Android.App.Application.Context).TapCard(rest);
                    break;
                case "lift":
                    NfcAdapter.GetDefaultAdapter(Android.App.Application.Context).LiftCard();
                    break;
                case "scan":
                    if (!MobileBarcodeScanner.Show(rest))
                        problem = "no scanner open";
                    break;
                case "back":
                    OnMain(() => _activity.OnBackPressed());
                    break;
                case "wait":
                    if (!WaitFor(rest))
                        problem = "not shown within " + WaitSeconds + " s";
                    break;
                case "show":
                    break;
                case "quit":
                    AppProcess.End();
                    break;
                default:
                    problem = "commands: press <button>, type <entry> <text>, pick <picker> <item>, check <radio>, swipe left|right, answer <button>, grant, deny, tap <card file>, lift, scan <text>, back, wait <text>, show, quit, jobs, runjobs [hours], notifications";
                    break;
            }
            Idle();
            return (problem == null ? "" : "? " + problem + "\n") + Screen();
        }

        /// <summary>
        /// The commands of the phone's system, with the app open or closed: "jobs" lists the
        /// scheduled jobs, "runjobs [hours]" runs those due now or within that many hours (as if
        /// that time had passed; with the app closed in a process of their own), "notifications"
        /// lists the shown notifications. Gives the screen, null for any other command.
        /// </summary>
        private string SystemCommand(string command, string rest)
        {
            Directory.CreateDirectory(Root);
            Android.StandIn.Device.Root = Root;
            switch (command)
            {
                case "jobs":
                    return string.Concat(Jobs.List().Select(j => j + "\n")) + Screen();
                case "runjobs":
                    bool closed = !AppProcess.Running;
                    if (closed)
                        StartProcess();
                    Jobs.RunDue(DateTime.Now.AddHours(rest.Length > 0 ? double.Parse(rest, CultureInfo.InvariantCulture) : 0), Assembly.Load("pelsalin.Android"));
                    if (closed)
                        AppProcess.End();
                    else
                        Idle();
                    return Screen();
                case "notifications":
                    return string.Concat(((NotificationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.NotificationService)).Active.Select(n => "notification " + n + "\n")) + Screen();
                default:
                    return null;
            }
        }

        /// <summary>
        /// The screen as text: the page, the open dialogs and requests, what the system showed
        /// since the last look, and whether the app has closed.
        /// </summary>
        public string Screen()
        {
            string screen = string.Empty;
            if (AppProcess.Running)
                OnMain(() => screen = PageText.Of(_activity as FormsAppCompatActivity));
            while (Android.StandIn.Device.Notices.TryDequeue(out string notice))
                screen += notice + "\n";
            if (_crash != null)
                screen += "app crashed: " + _crash + "\n";
            if (Closed)
                screen += "app closed\n";
            return screen;
        }

        private static bool Named(Button button, string name)
        {
            return string.Equals(button.Text, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals((button.ImageSource as FileImageSource)?.File, name, StringComparison.OrdinalIgnoreCase);
        }

        private static T Find<T>(Func<T, bool> match) where T : Element
        {
            return PageText.Elements(Application.Current?.MainPage).OfType<T>().FirstOrDefault(match);
        }

        /// <summary>
        /// rest: "&lt;index or name&gt; &lt;value&gt;"; the control of that 1-based index among the
        /// visible ones of its kind, or whose name (PageText.NameOf) starts with the word. set gives
        /// false when the control has no such value.
        /// </summary>
        private string Fill<T>(string rest, Func<T, string, bool> set) where T : VisualElement
        {
            string[] parts = rest.Split(' ', 2);
            string value = parts.Length > 1 ? parts[1] : string.Empty;
            string problem = null;
            OnMainUser(() =>
            {
                T[] controls = PageText.Elements(Application.Current?.MainPage).OfType<T>().Where(c => c.IsVisible && c.IsEnabled).ToArray();
                T control = int.TryParse(parts[0], out int index) && index > 0 && index <= controls.Length
                    ? controls[index - 1]
                    : controls.FirstOrDefault(c => PageText.NameOf(c).StartsWith(parts[0], StringComparison.OrdinalIgnoreCase));
                if (control == null)
                    problem = "no " + typeof(T).Name.ToLowerInvariant() + " " + parts[0];
                else if (!set(control, value))
                    problem = "no item " + value;
                return true;
            }, null);
            return problem;
        }

        /// <summary>
        /// Swipes the carousel: left shows the next item, right the one before.
        /// </summary>
        private static bool Swipe(string direction)
        {
            CarouselView carousel = Find<CarouselView>(c => c.ItemsSource is System.Collections.IList);
            if (carousel == null)
                return false;
            var items = (System.Collections.IList)carousel.ItemsSource;
            int index = items.IndexOf(carousel.CurrentItem) + (direction == "left" ? 1 : direction == "right" ? -1 : 0);
            if (index < 0 || index >= items.Count || direction != "left" && direction != "right")
                return false;
            carousel.Position = index;
            carousel.CurrentItem = items[index];
            return true;
        }

        private bool Answer(string button)
        {
            var activity = (FormsAppCompatActivity)_activity;
            Xamarin.Forms.Internals.AlertArguments alert;
            lock (activity.Alerts)
                alert = activity.Alerts.FirstOrDefault();
            if (alert == null || !string.Equals(button, alert.Accept, StringComparison.OrdinalIgnoreCase) && !string.Equals(button, alert.Cancel, StringComparison.OrdinalIgnoreCase))
                return false;
            lock (activity.Alerts)
                activity.Alerts.Remove(alert);
            alert.SetResult(string.Equals(button, alert.Accept, StringComparison.OrdinalIgnoreCase));
            return true;
        }

        /// <summary>
        /// A touch of the user on the main thread: the activity hears of the interaction first.
        /// Gives the problem when action found nothing to touch.
        /// </summary>
        private string OnMainUser(Func<bool> action, string problem)
        {
            bool done = false;
            OnMain(() =>
            {
                _activity.OnUserInteraction();
                done = action();
            });
            return done ? null : problem;
        }

        /// <summary>
        /// Runs action on the app's main thread and waits for it (up to 10 s).
        /// </summary>
        private void OnMain(Action action)
        {
            var done = new ManualResetEventSlim();
            if (_main.Post(() =>
            {
                try
                {
                    action();
                }
                finally
                {
                    done.Set();
                }
            }))
                done.Wait(TimeSpan.FromSeconds(10));
        }

        /// <summary>
        /// Waits until the screen shows text (up to WaitSeconds), for what the app does off the
        /// main thread (HTTP, timers).
        /// </summary>
        private bool WaitFor(string text)
        {
            DateTime until = DateTime.UtcNow.AddSeconds(WaitSeconds);
            bool shown = false;
            while (AppProcess.Running && DateTime.UtcNow < until)
            {
                OnMain(() => shown = PageText.Of(_activity as FormsAppCompatActivity).Contains(text));
                if (shown)
                    break;
                Thread.Sleep(50);
            }
            return shown;
        }

        /// <summary>
        /// Waits until the main thread has nothing more to do.
        /// </summary>
        private void Idle()
        {
            for (int i = 0; i < 100 && AppProcess.Running; i++)
            {
                OnMain(() => { });
                if (_main.Looper.Queue.IsIdle)
                    return;
            }
        }
    }
}
