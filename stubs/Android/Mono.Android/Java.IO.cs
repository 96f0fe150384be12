// Stand-in for java.io (Xamarin.Android binding): IOException, the failure of a tag or socket.
namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }
}
