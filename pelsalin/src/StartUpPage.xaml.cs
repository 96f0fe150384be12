/*
 * Builds a XAML-compiled start-up page whose bindings resolve against an IStartUp controller.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace pelsalin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartUpPage : BasePage<IStartUp>
    {
        public StartUpPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs InitializeComponent through this() first, then makes the controller the binding
        /// context.
        /// </summary>
        public StartUpPage(IStartUp controller) : this()
        {
            BindingContext = controller;
        }
    }
}
