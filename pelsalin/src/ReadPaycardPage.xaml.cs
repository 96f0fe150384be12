/*
 * Builds a XAML-compiled page whose bindings resolve against an IBaseReadCardController passed in
 * by the caller.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace pelsalin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReadPaycardPage : BasePage<IBaseReadCardController>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadPaycardPage"/> class.
        /// </summary>
        public ReadPaycardPage()
        {
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// Chains to the parameterless constructor, so the XAML is loaded before the controller
        /// becomes the binding context.
        /// </summary>
        public ReadPaycardPage(IBaseReadCardController controller) : this()
        {
            BindingContext = controller;
        }
    }
}
