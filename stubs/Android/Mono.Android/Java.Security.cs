// Stand-in for java.security (Xamarin.Android binding): the key interface and the unknown-algorithm error.
namespace Java.Security
{
    public interface IKey
    {
        byte[] GetEncoded();
    }

    public class NoSuchAlgorithmException : Java.Lang.Exception
    {
        public NoSuchAlgorithmException(string message) : base(message) { }
    }
}
