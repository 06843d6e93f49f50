using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PriraZo.ViewModels;
using PriraZo.Views.Quotes;
using PriraZo.Models.Barchart;
using PriraZo.Helpers;
using System.Collections.Specialized;
using Xamarin.Essentials;
using Orientation = Xamarin.Forms.StackOrientation;

namespace PriraZo.Pages
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuoteProductPage : ContentPage
    {
        QuoteProductViewModel viewModel;
        public QuoteProductPage(string contract)
        {
            Analytics.TrackEvent($"Opened quote product page for {contract}");
            InitializeComponent();

            // The right-hand assignment runs first, so viewModel is set before the BindingContext
            // setter raises OnBindingContextChanged, which uses it. Splitting this into two
            // statements in the other order would leave viewModel null there.
            BindingContext = viewModel = new QuoteProductViewModel(contract);
            viewModel.Navigation = Navigation;
            viewModel.LoadItemsCommand.Execute(null);

            HeaderDivider.BackgroundColor = Color.FromRgba(0, 0, 0, .1);
            Contract_Picker.SelectedIndexChanged += (s, e) => Contract_Picker_ItemSelected(s, null);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // This subscribes again on every binding-context change, so each new context adds one
            // more handler.
            viewModel.results.CollectionChanged += Results_CollectionChanged;
        }

        /// <summary>
        /// The ListView sits inside a ScrollView and gets an explicit height of 50 units per row.
        /// For example, 4 results give a height of 200.
        /// </summary>
        private void Results_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //This is straight logic to change the listview size based on the number of results - based on measurements of the item template.
            Product_List.HeightRequest = viewModel.results.Count * 50;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Without a connection, the Menu's detail page is replaced, so this page stops being
            // shown.
            if (!CrossConnectivity.Current.IsConnected)
            {
                (Application.Current.MainPage as Menu).Detail = new NavigationPage(new NoInternetPage("Quotes are unavailable at this time."));
            }
        }

        //Instead of swiping, we can now have a Picker in the Content of the page.  This is a component that should be able to swtich between items?
        async void Contract_Picker_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            Picker pick = sender as Picker;
            int index = pick.SelectedIndex;
            // A SelectedIndex of -1 means nothing is picked.
            if (index != -1)
            {
                ShortResult selected = pick.ItemsSource[index] as ShortResult;
                await Navigation.PushAsync(new QuoteProductContractPage(selected.symbol, viewModel.Product.shortResults));
            }
        }
        
        async void Product_List_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            Result selected = e.SelectedItem as Result;
            // Clearing SelectedItem below raises this handler again with null, so the null check
            // stops a second navigation.
            if (selected != null)
            {
                await Navigation.PushAsync(new QuoteProductContractPage(selected.symbol, viewModel.Product.shortResults));
            }
            (sender as ListView).SelectedItem = null;
        }
    }
}
