/*
 * Builds a compiled XAML page and binds it to an IPaycardInfo controller when one is passed in.
 */
using Xamarin.Forms;using System.Windows.Input;
using Xamarin.Forms.Xaml;

namespace pelsalin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaycardInfoPage : BasePage<IPaycardInfo>
    {
    	
        public PaycardInfoPage()
        {
            InitializeComponent();
            
        }
        
        /// <summary>
        /// Chaining to this() loads the XAML before BindingContext is set.
        /// </summary>
        public PaycardInfoPage(IPaycardInfo controller) : this(){ BindingContext = controller;}
    }
}
