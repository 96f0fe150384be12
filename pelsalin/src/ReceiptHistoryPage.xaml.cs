/*
 * Xamarin.Forms page with compiled XAML whose bindings resolve against the given controller.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace pelsalin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptHistoryPage : BasePage<IReceiptHistory>
    {
        public ReceiptHistoryPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Chains to the parameterless constructor so the XAML is loaded before BindingContext is
        /// set.
        /// </summary>
        public ReceiptHistoryPage(IReceiptHistory controller) : this()
        {
            BindingContext = controller;
        }
    }
}
