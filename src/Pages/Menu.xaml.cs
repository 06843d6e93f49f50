using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Menu : FlyoutPage
    {
        public Menu()
        {
            // Builds Flyout and Detail from the XAML; a FlyoutPage needs both before it is shown.
            InitializeComponent();

            // change the default behavior of the flyout so that it 
            // pops over the detail page
            FlyoutLayoutBehavior = FlyoutLayoutBehavior.Popover;
        }
    }
}
