// Stand-in for android.os (Xamarin.Android binding): Bundle, the options of NFC reader mode.
namespace Android.OS
{
    public class Bundle
    {
    }
}
