/*
 * Builds a home page whose content comes from a HomeTabViewModel created for a tab name. Both
 * constructors create the view model, subscribe to its property changes and give it the page's
 * Navigation. When the view model raises IsWeekendReportMostRecent, the page picks one of two
 * report views to append and then stops HomeActivity. A tapped product opens its quote page, and a
 * swipe puts a fresh Home page in the menu's detail.
 */
using PriraZo.ViewModels;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriraZo.Models;
using PriraZo.Services;
using PriraZo.Views;
using Telerik.XamarinForms.Primitives;


namespace PriraZo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeTabs : ContentPage
    {

        /// <summary>
        /// Set by either constructor before the handler is subscribed, so the handler can always
        /// read it.
        /// </summary>
        HomeTabViewModel viewModel;
        public HomeTabs()
        {
            InitializeComponent();
            BindingContext = this.viewModel = new HomeTabViewModel("Home");
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            viewModel.Navigation = this.Navigation;
        }

        
        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other properties are ignored. Each raise of this one appends another view and leaves
            // existing children in place.
            if (e.PropertyName.Equals("IsWeekendReportMostRecent"))
            {
                if (viewModel.IsWeekendReportMostRecent)
                {
                    HomeTabContent.Children.Add(new WeekendReportView());
                }
                else
                {
                    HomeTabContent.Children.Add(new AmPmPostView());
                }

                // HomeActivity is hidden and stopped whichever view was chosen.
                HomeActivity.IsVisible = false;
                HomeActivity.IsRunning = false;

            }
        
        }
        async void Product_Tapped(object sender, System.EventArgs args)
        {
            // Only taps carrying a parameter navigate; the parameter is passed to QuoteProductPage
            // as the product's symbol.
            var tappedEventArgs = args as TappedEventArgs;
            if (tappedEventArgs != null)
            {
                var symbol = tappedEventArgs.Parameter.ToString();
                await Navigation.PushAsync(new QuoteProductPage(symbol));
            }
        }

        /// <summary>
        /// Same setup as the parameterless constructor, which behaves like passing "Home".
        /// </summary>
        public HomeTabs(string SelectedTab)
        {
            InitializeComponent();
            BindingContext = this.viewModel = new HomeTabViewModel(SelectedTab);
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            viewModel.Navigation = this.Navigation;
        }

        /// <summary>
        /// Any swipe direction replaces the detail with a new NavigationPage, dropping the current
        /// navigation stack.
        /// </summary>
        private void SwipeGestureRecognizer_Swiped(object sender, SwipedEventArgs e)
        {
            // The page sits in a NavigationPage, so the Menu is the app's MainPage, not its Parent.
            ((Menu)Application.Current.MainPage).Detail = new NavigationPage(new HomeTabs("Home"));
            ((Menu)Application.Current.MainPage).IsPresented = false;
        }
    }
}
