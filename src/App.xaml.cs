/*
 * Builds the app at startup: it registers shared services in a locator that CommonServiceLocator
 * hands out, opens the notification database, stores each incoming push notification as an
 * Activity, and starts on a login page inside a NavigationPage. ActivityDB is shared static state
 * that SaveNotification writes to, so the database is opened before the handler is attached.
 * LoadCurrentZip updates the static ZipCode from the device's last known location.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using Microsoft.AppCenter.Crashes;
using Plugin.FirebasePushNotification;
using PriraZo.Common;
using PriraZo.Data;
using PriraZo.Models;
using PriraZo.Pages;
using PriraZo.Services;
using PriraZo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// The postal code the grain bids are looked up for; "00000" means none is known yet.
        /// </summary>
        public static string ZipCode = "00000";

        public static ActivityDatabase ActivityDB { get; private set; }

        public App()
        {
            InitializeComponent();

            // Each registered type is built on its first GetInstance call and reused after that,
            // so every page gets the same WordpressService, QuotesService and news view model.
            var locator = new SimpleServiceLocator();
            locator.RegisterSingleton<WordpressService>();
            locator.RegisterSingleton<QuotesService>();
            locator.RegisterSingleton<WordpressNewsViewModel>();
            ServiceLocator.SetLocatorProvider(() => locator);

            ActivityDB = new ActivityDatabase(Path.Combine(FileSystem.AppDataDirectory, "Activity.db3"));

            // The app may be built again in the same process, so the handler is attached once.
            CrossFirebasePushNotification.Current.OnNotificationReceived -= SaveNotification;
            CrossFirebasePushNotification.Current.OnNotificationReceived += SaveNotification;

            MainPage = new NavigationPage(new LoginPage());
        }

        private static void SaveNotification(object sender, FirebasePushNotificationDataEventArgs p)
        {
            // A missing "title" or "body" key gives an empty string, while a key whose value is
            // null gives null. Date is local time, which matches the local day bounds the database
            // queries use.
            ActivityDB.SaveItem(new Activity
            {
                Title = p.Data.TryGetValue("title", out var title) ? title?.ToString() : string.Empty,
                Body = p.Data.TryGetValue("body", out var body) ? body?.ToString() : string.Empty,
                Date = DateTime.Now
            });
        }

        /// <summary>
        /// Sets ZipCode to the postal code of the device's location; on any failure it keeps its
        /// value.
        /// </summary>
        public static async Task LoadCurrentZip()
        {
            try
            {
                // Only the cached location is requested, so this can be null when the device has
                // none; ZipCode then keeps its value.
                var location = await Geolocation.GetLastKnownLocationAsync().ConfigureAwait(false);
                if (location != null)
                {
                    // Only the first placemark is used, and a null or empty postal code leaves
                    // ZipCode unchanged.
                    var placemark = (await Geocoding.GetPlacemarksAsync(location).ConfigureAwait(false))?.FirstOrDefault();
                    if (!string.IsNullOrEmpty(placemark?.PostalCode))
                    {
                        ZipCode = placemark.PostalCode;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing location permission, is reported to App Center
                // and not rethrown, so callers never see it.
                Crashes.TrackError(ex);
            }
        }
    }
}
