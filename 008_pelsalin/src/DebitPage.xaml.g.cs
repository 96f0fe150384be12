namespace pelsalin {
    using System.Diagnostics.CodeAnalysis;
    using System.CodeDom.Compiler;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Pages\\DebitPage.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class DebitPage : global::pelsalin.BasePage<IDebit> {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::pelsalin.ActivityMessage xActivityMessage;
        
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::pelsalin.DebitPage));
            this.xActivityMessage = this.FindByName<global::pelsalin.ActivityMessage>("xActivityMessage");
        }
    }
}
