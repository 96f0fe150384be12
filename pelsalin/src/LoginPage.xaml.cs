using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace pelsalin
{
	/// <summary>
	/// Login in den Client
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : BasePage<ILogin>
	{
		#region Constructor  
		/// <summary>
		/// Konstruktor
		/// </summary>
		public LoginPage()
		{
			// Must run before BindingContext is set, so the XAML bindings exist when the
			// controller arrives.
			InitializeComponent();
		}


		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="controller">Controller-Instanz</param>
		public LoginPage(ILogin controller) : this()
		{
			// The XAML binds every field and command to this controller.
			BindingContext = controller;
		}
		#endregion
	}
}
