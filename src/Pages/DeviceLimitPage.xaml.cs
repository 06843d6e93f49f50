/*
 * Shows a list of registered devices, keeps the tapped one as the view model's selected device,
 * and highlights it by setting each item's SelectedColor. Remove asks the view model to delete the
 * selected device; success replaces the app's main page with a login page, while failure clears
 * every highlight. Cancel replaces the selection with a new empty device and clears the
 * highlights.
 */
using PriraZo.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceLimitPage : ContentPage
    {
        DeviceLimitViewModel viewModel;

        public DeviceLimitPage()
        {
            InitializeComponent();

            // The handlers use this same instance, so the SelectedDevice they set and read is the
            // one the page's bindings see.
            this.BindingContext = viewModel = new DeviceLimitViewModel();
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ListView listView = sender as ListView;

            if(listView != null)
            {
                var device = listView.SelectedItem as RegisteredDevice;

                // Setting SelectedItem to null below raises this event again with no item, and
                // this check ignores that call.
                if (device != null)
                {
                    viewModel.SelectedDevice = device;
                    foreach(var item in DeviceList.ItemsSource)
                    {
                        // Items are compared by reference, so only the tapped instance gets the
                        // highlight colour.
                        if(item != device)
                        {
                            (item as RegisteredDevice).SelectedColor = "#FFF";
                        }
                        else
                        {
                            device.SelectedColor = "#96d1ff";
                        }
                    }
                    
                    // Clearing the list's own selection lets the same row be tapped again, while
                    // the highlight stays in SelectedColor.
                    DeviceList.SelectedItem = null;
                }
            }
        }

        private async void RemoveButton_Clicked(object sender, EventArgs e)
        {
            // Nothing happens unless a device with a non-empty Id is selected.
            if (viewModel.SelectedDevice != null && !string.IsNullOrEmpty(viewModel.SelectedDevice.Id))
            {
                if(await viewModel.RemoveDeviceAsync(viewModel.SelectedDevice.Id))
                {
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                }
                else
                {
                    DeviceList.SelectedItem = null;
                    foreach (var item in DeviceList.ItemsSource)
                    {
                       (item as RegisteredDevice).SelectedColor = "#FFF";
                    }
                }
            }
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            viewModel.SelectedDevice = new RegisteredDevice();
            DeviceList.SelectedItem = null;
            foreach (var item in DeviceList.ItemsSource)
            {
                (item as RegisteredDevice).SelectedColor = "#FFF";
            }
        }
    }
}
