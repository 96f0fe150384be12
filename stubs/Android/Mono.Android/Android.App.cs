// Stand-in for android.app (Xamarin.Android binding): the application context and Activity.
using Android.Content;

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
    }
}
