/*
 * Xamarin.Forms page with compiled XAML, whose controller constructor builds the layout first and
 * then binds the page to that controller.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace pelsalin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InitPaycardPage : BasePage<IInitPaycard>
    {
        public InitPaycardPage()
        {
            InitializeComponent();
        }

        public InitPaycardPage(IInitPaycard controller)
          : this()
        {
            // Bindings declared in the XAML resolve against the controller from this point.
            BindingContext = controller;
        }
    }
}
