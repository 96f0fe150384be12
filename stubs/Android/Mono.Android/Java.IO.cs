// Stand-in for java.io (Xamarin.Android binding): File, and IOException, the failure of a tag or socket.
namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    public class File
    {
        public File(string pathname)
        {
            Path = pathname;
        }

        public string Path { get; }

        public string AbsolutePath
        {
            get { return System.IO.Path.GetFullPath(Path); }
        }

        public string Parent
        {
            get { return System.IO.Path.GetDirectoryName(Path); }
        }
    }
}
