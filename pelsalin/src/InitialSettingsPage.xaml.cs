/*
 * Xamarin.Forms page built from compiled XAML, whose bindings resolve against the IInitialSettings
 * controller.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace pelsalin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InitialSettingsPage : BasePage<IInitialSettings>
    {

        public InitialSettingsPage ()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent before the controller becomes the binding
        /// context.
        /// </summary>
        public InitialSettingsPage(IInitialSettings controller) : this()
        {
            BindingContext = controller;
        }
    }
}
