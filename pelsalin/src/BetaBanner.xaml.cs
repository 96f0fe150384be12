/*
 * A StackLayout whose child views are declared in its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace pelsalin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BetaBanner : Xamarin.Forms.StackLayout
    {
        public BetaBanner()
        {
            // Builds the XAML-declared child views into this layout.
            InitializeComponent();
        }
    }
}
