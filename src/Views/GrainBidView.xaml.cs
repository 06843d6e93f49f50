/*
 * Lets the user set a five-digit zip and see grain bids for it. The constructor binds a new
 * GrainBidViewModel, loads the stored zip when it is still 00000, and shows it in the entry.
 * Setting a zip stores it on App and runs the model's load command; each Items change toggles the
 * no-results notice, and selecting an item opens its detail page.
 */
using PriraZo.Pages;
using PriraZo.Models.Barchart;
using PriraZo.ViewModels;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GrainBidView : ContentView
    {
        GrainBidViewModel viewModel;

        public GrainBidView()
        {
            InitializeComponent();

            BindingContext = viewModel = new GrainBidViewModel();
            viewModel.Navigation = Navigation;

            if (App.ZipCode == "00000")
            {
                // Wait blocks the constructor until the zip is loaded, so the next line can show
                // it.
                App.LoadCurrentZip().Wait();
            }

            ZipDisplay.Text = App.ZipCode;

            viewModel.PropertyChanged += Items_Changed;
        }

        void Items_Changed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The view model replaces Items on each load, so the notice follows each new list.
            if (e.PropertyName == nameof(viewModel.Items))
                NoResults.IsVisible = viewModel.Items.Count == 0;
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var bid = args.SelectedItem as Elevator;
            if (bid == null)
                return;
            await Navigation.PushAsync(new GrainBidDetailPage(new GrainBidDetailViewModel(bid)));

            // Manually deselect item.
            ItemsListView.SelectedItem = null;
        }

        void ZipDisplay_TextChanged(object sender, TextChangedEventArgs e)
        {
            var EntryBox = (Entry)sender;
            if (EntryBox.Text.Length > 5)
            {
                // The handler is detached while the old text is restored, so that assignment does
                // not re-enter it.
                EntryBox.TextChanged -= ZipDisplay_TextChanged;
                EntryBox.Text = e.OldTextValue;
                EntryBox.TextChanged += ZipDisplay_TextChanged;
            }
        }

        void SetZip_Clicked(object sender, EventArgs e)
        {
            SetZip.IsEnabled = !viewModel.IsBusy;

            // D5 pads the parsed number back to five digits, so 01234 parses to 1234 and is stored
            // as 01234.
            if ((ZipDisplay.Text.Length == 5) && int.TryParse(ZipDisplay.Text, out var zipCode))
            {
                App.ZipCode = zipCode.ToString("D5");
                viewModel.LoadItemsCommand.Execute(null);
            }

            SetZip.IsEnabled = !viewModel.IsBusy;
        }
    }
}
