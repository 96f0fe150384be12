// Stand-in for android.os (Xamarin.Android binding): bundles, Build, Environment, Process, loopers, handlers and messages.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Runtime;
using Android.StandIn;

namespace Android.OS
{
    public class BaseBundle
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void PutString(string key, string value)
        {
            _values[key] = value;
        }

        public string GetString(string key)
        {
            return _values.TryGetValue(key, out object value) ? value as string : null;
        }

        /// <summary>
        /// Stand-in only: the string values (what a PersistableBundle keeps of a job).
        /// </summary>
        internal Dictionary<string, string> Strings
        {
            get { return _values.Where(v => v.Value is string).ToDictionary(v => v.Key, v => (string)v.Value); }
        }

        protected void Put(string key, object value)
        {
            _values[key] = value;
        }

        protected T Get<T>(string key) where T : class
        {
            return _values.TryGetValue(key, out object value) ? value as T : null;
        }
    }

    public class Bundle : BaseBundle
    {
        public void PutInt(string key, int value)
        {
            Put(key, value);
        }

        public void PutByteArray(string key, byte[] value)
        {
            Put(key, value);
        }

        public byte[] GetByteArray(string key)
        {
            return Get<byte[]>(key);
        }
    }

    public sealed class PersistableBundle : BaseBundle
    {
    }

    public enum BuildVersionCodes
    {
        O = 26,
        Q = 29
    }

    /// <summary>
    /// The simulated device: an Android 10 phone.
    /// </summary>
    public static class Build
    {
        public const string Manufacturer = "StandIn";
        public const string Model = "Phone";
        public const string Product = "standin_phone";

        public static class VERSION
        {
            public const string Codename = "REL";
            public const string Incremental = "1";
            public const string Release = "10";
            public const BuildVersionCodes SdkInt = BuildVersionCodes.Q;
        }
    }

    public static class Environment
    {
        /// <summary>
        /// "mounted" while the device's root folder exists.
        /// </summary>
        public static string ExternalStorageState
        {
            get { return Directory.Exists(Device.Root) ? "mounted" : "removed"; }
        }
    }

    public static class Process
    {
        public static int MyPid()
        {
            return System.Environment.ProcessId;
        }

        /// <summary>
        /// Killing the app's own process ends the app on the device (its main looper stops); the
        /// .NET process, which is the device, goes on.
        /// </summary>
        public static void KillProcess(int pid)
        {
            if (pid == MyPid())
                AppProcess.End();
        }
    }

    public enum ThreadPriority
    {
        UrgentAudio = -19
    }

    /// <summary>
    /// A thread's message queue. Loop runs the queued work in order on the calling thread, with a
    /// SynchronizationContext posting back to it, until Quit.
    /// </summary>
    public sealed class Looper
    {
        [ThreadStatic]
        private static Looper _current;
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private volatile bool _running;

        private Looper()
        {
            Queue = new MessageQueue(this);
        }

        public static Looper MainLooper { get; private set; }

        public MessageQueue Queue { get; }

        public bool IsCurrentThread
        {
            get { return _current == this; }
        }

        public static void Prepare()
        {
            _current = new Looper();
        }

        public static void PrepareMainLooper()
        {
            Prepare();
            MainLooper = _current;
        }

        public static Looper MyLooper()
        {
            return _current;
        }

        /// <summary>
        /// An exception of the queued work goes to AndroidEnvironment.UnhandledExceptionRaiser and
        /// then ends the loop (the app crashes).
        /// </summary>
        public static void Loop()
        {
            Looper looper = _current;
            SynchronizationContext.SetSynchronizationContext(new LooperContext(looper));
            foreach (Action action in looper._queue.GetConsumingEnumerable())
            {
                try
                {
                    looper._running = true;
                    action();
                }
                catch (Exception ex)
                {
                    AndroidEnvironment.Raise(ex);
                    throw;
                }
                finally
                {
                    looper._running = false;
                }
            }
        }

        public void Quit()
        {
            _queue.CompleteAdding();
        }

        internal bool Post(Action action)
        {
            try
            {
                _queue.Add(action);
                return true;
            }
            catch (InvalidOperationException)
            {
                // Work posted after Quit never runs, as in an ended process. It is kept rather
                // than dropped since the .NET process goes on: a dropped await continuation would
                // leave its failed task to the finalizer, which reports it as unobserved to the
                // handlers of the apps started later.
                NeverRun.Add(action);
                return false;
            }
        }

        private static readonly ConcurrentBag<Action> NeverRun = new ConcurrentBag<Action>();

        public sealed class MessageQueue
        {
            private readonly Looper _looper;

            internal MessageQueue(Looper looper)
            {
                _looper = looper;
            }

            /// <summary>
            /// Nothing is running or waiting to run.
            /// </summary>
            public bool IsIdle
            {
                get { return _looper._queue.Count == 0 && !_looper._running; }
            }
        }

        private sealed class LooperContext : SynchronizationContext
        {
            private readonly Looper _looper;

            public LooperContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                _looper.Post(() => d(state));
            }
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly ICallback _callback;

        public interface ICallback
        {
            bool HandleMessage(Message msg);
        }

        public Handler(Looper looper) : this(looper, null)
        {
        }

        public Handler(Looper looper, ICallback callback)
        {
            Looper = looper;
            _callback = callback;
        }

        public Looper Looper { get; }

        public bool Post(Action action)
        {
            return Looper.Post(action);
        }

        public bool SendMessage(Message msg)
        {
            return Looper.Post(() => _callback?.HandleMessage(msg));
        }
    }

    /// <summary>
    /// A thread running its own looper.
    /// </summary>
    public class HandlerThread : Java.Lang.Object
    {
        private readonly Thread _thread;
        private readonly ManualResetEventSlim _prepared = new ManualResetEventSlim();
        private Looper _looper;

        public HandlerThread(string name, ThreadPriority priority)
        {
            _thread = new Thread(run) { Name = name, IsBackground = true };
        }

        public Looper Looper
        {
            get
            {
                _prepared.Wait();
                return _looper;
            }
        }

        public void Start()
        {
            _thread.Start();
        }

        public bool Quit()
        {
            _looper?.Quit();
            return _looper != null;
        }

        private void run()
        {
            Looper.Prepare();
            _looper = Looper.MyLooper();
            _prepared.Set();
            Looper.Loop();
        }
    }

    public sealed class Message
    {
        public int What { get; set; }
        public int Arg1 { get; set; }
        public int Arg2 { get; set; }
        public Messenger ReplyTo { get; set; }
        public Bundle Data { get; set; }

        public static Message Obtain(Handler h, int what, int arg1, int arg2)
        {
            return new Message { What = what, Arg1 = arg1, Arg2 = arg2 };
        }
    }

    public interface IBinder
    {
    }

    /// <summary>
    /// Sends messages to a handler, also across processes (here: to the device's services) through
    /// its binder.
    /// </summary>
    public sealed class Messenger : Java.Lang.Object
    {
        private readonly Handler _target;

        public Messenger(Handler target)
        {
            _target = target;
        }

        public Messenger(IBinder target)
        {
            _target = ((MessengerBinder)target).Target;
        }

        public IBinder Binder
        {
            get { return new MessengerBinder(_target); }
        }

        public void Send(Message message)
        {
            _target.SendMessage(message);
        }

        private sealed class MessengerBinder : IBinder
        {
            public MessengerBinder(Handler target)
            {
                Target = target;
            }

            public Handler Target { get; }
        }
    }
}
