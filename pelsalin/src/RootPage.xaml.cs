/*
 * Builds a XAML-compiled page and binds it to an IBaseController supplied by the caller.
 */
using pelsalin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace pelsalin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPage : BasePage<IBaseController>
    {
        public RootPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() loads the XAML before the controller is bound.
        /// </summary>
        public RootPage(IBaseController controller) : this()
        {
            BindingContext = controller;
        }

    }
}
