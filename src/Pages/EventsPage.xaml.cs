/*
 * Lists events through EventsViewModel and reloads them every time the page appears, not only once
 * when it is built.
 */
using PriraZo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsPage : ContentPage
    {
        readonly EventsViewModel viewModel;

        public EventsPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new EventsViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.LoadEventsCommand.Execute(null);
        }
    }
}
