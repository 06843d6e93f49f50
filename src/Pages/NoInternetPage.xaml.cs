/*
 * Code-behind for a compiled XAML page whose two constructors build its controls and record the
 * same analytics event.
 */
using Microsoft.AppCenter.Analytics;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class NoInternetPage : ContentPage
    {
        public NoInternetPage()
        {
            InitializeComponent();
            Analytics.TrackEvent("Opened \"Network Error\" page.");
        }

        public NoInternetPage(string message)
        {
            // This call must come first, since it creates the XAML-named Message and Frown
            // elements that are set below.
            InitializeComponent();
            Analytics.TrackEvent("Opened \"Network Error\" page.");
            this.Message.Text = message;
            this.Frown.FontSize = 70;
        }
    }
}
