/*
 * Only loads its XAML layout; the class adds no behaviour of its own beyond that.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZenlariaFooterDisclaimer : ContentView
    {
        public ZenlariaFooterDisclaimer()
        {
            InitializeComponent();
        }
    }
}
