/*
 * Binds the supplied view model and turns taps on the phone, address and website labels into an
 * external launch or in-app navigation. The constructor stores the view model in a field because
 * the address handler later reads the elevator from it.
 */
using Microsoft.AppCenter.Analytics;
using System;
using PriraZo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace PriraZo.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GrainBidDetailPage : ContentPage
	{
		GrainBidDetailViewModel _viewModel;

		public GrainBidDetailPage(GrainBidDetailViewModel viewModel)
		{
			Analytics.TrackEvent("Opened details page for " + viewModel.Title);
			InitializeComponent();
			BindingContext = _viewModel = viewModel;
		}

		// Disables the listview highlighting ( Selection! )
		void ListView_DisabledSelection(object sender, EventArgs e)
		{
			if (e == null)
				return;
			((ListView)sender).SelectedItem = null;
		}

		// Call Location
		void PhoneNumber_Tapped(object sender, EventArgs e)
		{
			Launcher.OpenAsync(new Uri("tel:" + PhoneNumber.Text));
		}

		// Navigate to Location
		void Address_Tapped(object sender, EventArgs e)
		{
			var address = _viewModel.Elevator.address + "," + _viewModel.Elevator.address2;
			address = Uri.EscapeUriString(address);

			// The platform picks the map URL scheme; on any other platform mapUrl is empty, so the
			// check below skips launching.
			string mapUrl = Device.RuntimePlatform switch
			{
				Device.iOS => "http://maps.apple.com/maps?address=" + address,
				Device.Android => "geo:0,0?q=" + address,
				Device.UWP => "bingmaps:where=" + address,
				_ => ""
			};

			if (!string.IsNullOrEmpty(mapUrl))
			{
				Launcher.OpenAsync(new Uri(mapUrl));
			}
		}

		// Open the Elevator Website
		async void Website_Tapped(object sender, EventArgs e)
		{
			var url = Url.Text;

			if (url.StartsWith("http"))
			{
				url = url.Replace("http://", "https://");
			}
			else
			{
				url = "https://" + url;
			}

			var vm = new WebPageViewModel(url, CompanyName.Text + " Website");

			await Navigation.PushAsync(new WebPage(vm));
		}
	}
}
