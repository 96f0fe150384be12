// Stand-in for android.net (Xamarin.Android binding): Uri.
namespace Android.Net
{
    public sealed class Uri
    {
        private readonly string _uri;

        internal Uri(string uri)
        {
            _uri = uri;
        }

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri("file://" + file.AbsolutePath);
        }

        public static Uri FromParts(string scheme, string ssp, string fragment)
        {
            // Parts are joined unencoded here; Android encodes them.
            return new Uri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment));
        }

        public override string ToString()
        {
            return _uri;
        }
    }
}
