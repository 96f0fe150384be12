// Stand-in for android.text (Xamarin.Android binding): TextUtils.TruncateAt.
namespace Android.Text
{
    public static class TextUtils
    {
        public enum TruncateAt
        {
            Marquee = 4
        }
    }
}
