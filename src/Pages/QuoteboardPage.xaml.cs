/*
 * Code-behind for a quote board page whose view model loads "Grains" at construction. Product taps
 * open a product page for the gesture's parameter as a symbol, with the busy flag set during
 * navigation. Contract row taps open a contract page with the row's symbol and its product's
 * contracts.
 */
using System;
using System.Collections.Generic;
using PriraZo.Models.Barchart;
using PriraZo.Pages;
using PriraZo.Services;
using PriraZo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuoteboardPage : ContentPage
	{

		QuoteboardViewModel viewModel;
		public QuoteboardPage()
		{
			InitializeComponent();
			BindingContext = viewModel = new QuoteboardViewModel();
			viewModel.LoadItemsCommand.Execute("Grains");
			viewModel.Navigation = Navigation;



		}

		private void Sector_Tapped(object sender, EventArgs e)
		{
			Label myLabel = sender as Label;

			// Resetting every label to 50 leaves only the tapped one at 45.
			foreach (Label label in SectorList.Children)
			{
				label.HeightRequest = 50;
			}

			myLabel.HeightRequest = 45;
		}


		private async void Product_Tapped(object sender, EventArgs args)
		{
			TappedEventArgs tappedEventArgs = args as TappedEventArgs;
			if (tappedEventArgs != null)
			{
				ToggleLoader(true);
				var selectedSymbol = tappedEventArgs.Parameter.ToString();
				await Navigation.PushAsync(new QuoteProductPage(selectedSymbol));
				// IsBusy clears only once PushAsync has completed.
				ToggleLoader(false);
			}
		}

		private async void Contract_Tapped(object sender, EventArgs e)
		{
			StackLayout rowLayout = sender as StackLayout;

			if (rowLayout != null)
			{
				// The row's parent RepeaterView carries the CombinedProduct whose shortResults
				// become the contract list.
				var repeater = rowLayout.Parent as Controls.RepeaterView;

				Result result = (Result)rowLayout.BindingContext;
				List<ShortResult> symbolContracts = ((CombinedProduct)repeater.BindingContext).shortResults;
				await Navigation.PushAsync(new QuoteProductContractPage(result.symbol, symbolContracts));
			}
		}

		private void ToggleLoader(bool isBusy)
		{
			viewModel.IsBusy = isBusy;

		}
	}
}
