/*
 * Shows the view model's web view in a page whose binding context is that same view model.
 */
namespace PriraZo.Pages {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class WebPage : global::Xamarin.Forms.ContentPage {
        
        public WebPage(PriraZo.ViewModels.WebPageViewModel viewModel) {
            this.InitializeComponent();
            this.BindingContext = viewModel;

            // WebContent is filled in by InitializeComponent, so the web view can only be added
            // after that call.
            WebContent.Children.Add(viewModel.webView);
        }
    }
}
