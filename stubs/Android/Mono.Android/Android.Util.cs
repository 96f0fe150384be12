// Stand-in for android.util (Xamarin.Android binding): Log, the system log (here: standard error), units, attribute sets.
namespace Android.Util
{
    public static class Log
    {
        public static int Error(string tag, string msg)
        {
            System.Console.Error.WriteLine("E/" + tag + ": " + msg);
            return 0;
        }
    }

    public enum ComplexUnitType
    {
        Px = 0
    }

    public interface IAttributeSet
    {
    }
}
