/*
 * Code-behind for a StackLayout whose child views are declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace pelsalin {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrintSettings : StackLayout {
        public PrintSettings () {
            // Builds the views from the XAML; they don't exist before this call.
            InitializeComponent ();
        }
    }
}
