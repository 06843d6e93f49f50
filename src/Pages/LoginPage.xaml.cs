/*
 * Builds the login view model on the shared WordpressService from the locator. It tries an
 * automatic login every time the page appears, including when the user returns to it.
 */
using CommonServiceLocator;
using PriraZo.Services;
using PriraZo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        LoginViewModel viewModel;

        public LoginPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new LoginViewModel(ServiceLocator.Current.GetInstance<WordpressService>());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.TryAutoLoginCommand.Execute(null);
        }
    }
}
