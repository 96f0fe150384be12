using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using calvoVex.Library;

namespace pelsalin
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DebitPage : BasePage<IDebit>
	{
		public DebitPage()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Chains to the parameterless constructor so the XAML is loaded before BindingContext is
		/// set.
		/// </summary>
		public DebitPage(IDebit controller) : this()
		{
			BindingContext = controller;
		}
	}
}
