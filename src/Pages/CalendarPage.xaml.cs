/*
 * Code-behind for a compiled XAML page whose constructor records an analytics event and then
 * builds its XAML-defined controls.
 */
using Microsoft.AppCenter.Analytics;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage : ContentPage
    {
        public CalendarPage()
        {
            Analytics.TrackEvent($"Opened Calendar Page"); InitializeComponent();
        }
    }
}
