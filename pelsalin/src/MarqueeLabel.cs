using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// A label whose text scrolls endlessly; the Android head renders it (MaqueeTextRenderer).
    /// </summary>
    public class MarqueeLabel : Label
    {
    }
}
