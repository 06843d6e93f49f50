/*
 * Code-behind for the grain bid page, which only loads its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GrainBidPage : ContentPage
    {
        public GrainBidPage()
        {
            InitializeComponent();
        }
    }
}
