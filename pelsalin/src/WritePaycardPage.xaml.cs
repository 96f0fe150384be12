/*
 * Compiled XAML page that builds its view and can bind a supplied controller as its data context.
 */
namespace pelsalin;

[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
public partial class WritePaycardPage : BasePage<IWritePaycard> {

    public WritePaycardPage() {
        InitializeComponent();
        }

    /// <summary>
    /// Chaining to this() loads the XAML first, so the controller is set only after the view
    /// exists.
    /// </summary>
    public WritePaycardPage(IWritePaycard controller) : this() {
        BindingContext = controller;
        }

    }
