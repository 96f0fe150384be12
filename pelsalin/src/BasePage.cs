using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Base of the pages; T is the controller interface the page's XAML binds.
    /// </summary>
    public class BasePage<T> : ContentPage
    {
    }
}
