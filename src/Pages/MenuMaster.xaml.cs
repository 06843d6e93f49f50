/*
 * Holds the side menu. Each button's Text picks the page to open, which replaces the parent Menu's
 * detail page inside a new NavigationPage and then closes the drawer.
 */
using CommonServiceLocator;
using PriraZo.Services;
using PriraZo.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuMaster : ContentPage
    {
        public MenuMaster()
        {
            InitializeComponent();
        }

        private void Entry_Clicked(object sender, EventArgs e)
        {
            Page page;
            // The switch keys on the button label, so a button whose text matches none of these
            // cases falls to the default branch and logs out. Parent must be a Menu, or the casts
            // below throw.
            switch (((Button)sender).Text)
            {
                case "Home": page = new HomeTabs("Home"); break;
                case "Grain Bids": page = new GrainBidPage(); break;
                case "Friday High-Low-Close": page = new FridayHlcPage(); break;
                case "Sales Tracker": page = new SalesTrackerPage(); break;
                case "Futures Expirations": page = new CalendarPage(); break;
                case "Events & Webinars": page = new EventsPage(); break;
                case "Activity": page = new ActivityPage(); break;
                case "My Account": page = new MyAccountPage(); break;
                default:
                    // Any other label logs out and returns before Parent is touched, so the
                    // current detail page stays.
                    new LoginViewModel(ServiceLocator.Current.GetInstance<WordpressService>()).Logout();
                    return;
            }

            ((Menu)Parent).Detail = new NavigationPage(page);
            ((Menu)Parent).IsPresented = false;
        }
    }
}
