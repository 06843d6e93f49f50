/*
 * Code-behind for a quotes panel that uses a new QuotesViewModel as its binding context and, on
 * taps, pushes either a product quote page or the full quote board onto the navigation stack.
 */
using System;
using PriraZo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuotesView : ContentView
    {
        public QuotesView()
        {
            InitializeComponent();
            BindingContext = new QuotesViewModel();
        }
        async void Product_Tapped(object sender, EventArgs args)
        {
          
           // Only tap gestures carry a Parameter, so any other event args are ignored and nothing
           // is pushed.
           if (args is TappedEventArgs tappedEventArgs)
            {
                // The Parameter set on the gesture in markup is turned into a string and passed to
                // QuoteProductPage.
                var symbolLower = tappedEventArgs.Parameter.ToString();
                 await Navigation.PushAsync(new Pages.QuoteProductPage(symbolLower));

            }
        }
        async void ViewMore_Tapped(object sender, EventArgs e)
        {

           await Navigation.PushAsync(new Pages.QuoteboardPage());
        }
    }
}
