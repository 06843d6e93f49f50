/*
 * Shows account details through a new MyAccountViewModel each time the page is built.
 */
using PriraZo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAccountPage : ContentPage
    {
        public MyAccountPage()
        {
            InitializeComponent();
            BindingContext = new MyAccountViewModel();
        }
    }
}
