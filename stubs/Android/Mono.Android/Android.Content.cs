// Stand-in for android.content (Xamarin.Android binding): Context, what platform services are asked for.
namespace Android.Content
{
    public class Context
    {
    }
}
