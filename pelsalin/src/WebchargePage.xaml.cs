/*
 * XAML-compiled page whose binding context can be set to an IWebcharge controller.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace pelsalin
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WebchargePage : BasePage<IWebcharge>
	{
		public WebchargePage()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Chaining this() loads the layout before the controller is bound.
        /// </summary>
        public WebchargePage(IWebcharge controller) : this()
        {
            BindingContext = controller;
        }
    }
}
