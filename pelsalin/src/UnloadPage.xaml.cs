/*
 * Xamarin.Forms page, compiled from XAML, whose bindings resolve against an IUnload controller.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using daldelor;

namespace pelsalin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnloadPage : BasePage<IUnload>
    {
        public UnloadPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Chaining to this() builds the XAML elements before the controller becomes their binding
        /// context.
        /// </summary>
        public UnloadPage(IUnload controller) : this()
        {
            BindingContext = controller;
        }
    }
}
