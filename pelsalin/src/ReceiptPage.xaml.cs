/*
 * Xamarin.Forms page for an IReceipt that loads its compiled XAML and can bind to a supplied
 * controller.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace pelsalin
{
    /// <summary>
    /// ReceiptPage XAML Code Behind
    /// </summary>
    /// <seealso cref="pelsalin.BasePage{T}" />
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ReceiptPage : BasePage<IReceipt>
    {
        public ReceiptPage()
        {
            InitializeComponent();
            
        }

        /// <summary>
        /// Chaining to this() builds the XAML first, so bindings then resolve against the
        /// controller.
        /// </summary>
        public ReceiptPage(IReceipt controller) : this()
        {
            BindingContext = controller;
        }
    }

}
