/*
 * Shows the notification lists, reloads them every time the page appears, and saves each
 * checkbox's read state through the view model.
 */
using PriraZo.Models;
using PriraZo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityPage : ContentPage
    {
        readonly ActivityViewModel viewModel;

        public ActivityPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new ActivityViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.RefreshListsCommand.Execute(null);
        }

        void Read_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // The comparison skips the update when the box already matches the item's Read value,
            // so setting the same value again writes nothing.
            if (((CheckBox)sender).BindingContext is Activity activity && activity.Read != e.Value)
            {
                activity.Read = e.Value;
                viewModel.UpdateActivityCommand.Execute(new ActivityUpdate { ID = activity.ID, Read = e.Value });
            }
        }
    }
}
