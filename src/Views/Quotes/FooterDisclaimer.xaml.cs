/*
 * Only loads its XAML layout; the class adds no behaviour of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Views.Quotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FooterDisclaimer : ContentView
    {
        public FooterDisclaimer()
        {
            InitializeComponent();
        }
    }
}
