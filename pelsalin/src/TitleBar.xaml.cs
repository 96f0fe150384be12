/*
 * Code-behind for a StackLayout whose layout and children come from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace pelsalin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TitleBar : StackLayout
    {
        public TitleBar()
        {
            // Loads the paired XAML; the XAML-declared children exist only after this call.
            InitializeComponent();
        }
    }
}
