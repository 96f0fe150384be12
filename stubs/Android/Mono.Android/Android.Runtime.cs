// Stand-in for Android.Runtime (Xamarin.Android runtime): the unhandled-exception event, binding attributes, resource ids.
using System;

namespace Android.Runtime
{
    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    public static class AndroidEnvironment
    {
        /// <summary>
        /// Raised for an exception the app's main looper did not handle, before the app crashes.
        /// </summary>
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static void Raise(Exception exception)
        {
            UnhandledExceptionRaiser?.Invoke(null, new RaiseThrowableEventArgs(exception));
        }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }

    /// <summary>
    /// The ids of Resource.designer.cs are final here; there is no library resource to renumber.
    /// </summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
