/*
 * Xamarin.Forms page whose compiled XAML layout binds to a supplied controller.
 */
using Xamarin.Forms;

using Calletia.Aux;
using Xamarin.Forms.Xaml;

namespace pelsalin
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfigPage : BasePage<IConfig>
	{
		public ConfigPage ()
		{
			InitializeComponent ();
		}

        /// <summary>
        /// Chaining to this() builds the XAML elements first, so their bindings resolve once the
        /// controller is assigned.
        /// </summary>
        public ConfigPage(IConfig controller) : this()
        {
            BindingContext = controller;
        }
	}
}
