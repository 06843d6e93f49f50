/*
 * Drives the signed-in app through its flyout menu to check the pages outside quotes and sign-in:
 * grain bids by zip code and their detail links, the Friday high-low-close chart and its image
 * download, the sales tracker, the events lists, the activity list and the futures expirations
 * calendar. Each test builds its own TestApp and opens a page with Open. Loads that happen in the
 * background are awaited with RunUntil, with the captured Output as the failure message. The
 * offline test turns the shared connectivity flag back on in a finally block so later tests run
 * online.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Plugin.Connectivity;
using Plugin.FirebasePushNotification;
using PriraZo.Controls;
using PriraZo.Models.Barchart;
using PriraZo.Pages;
using PriraZo.ViewModels;
using Telerik.XamarinForms.DataGrid;
using Telerik.XamarinForms.Input;
using WordPressPCL.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace PriraZo.Tests
{
    /// <summary>Grain bids, Friday high-low-close, sales tracker, events, activity, futures expirations.</summary>
    public class OtherJobsTests
    {
        // Taps the menu entry and returns the page it shows.
        static ContentPage Open(TestApp t, string entry)
        {
            ((IButtonController)TestApp.Find<Button>(((FlyoutPage)t.App.MainPage).Flyout, b => b.Text == entry)).SendClicked();
            // Top is read straight after the click with no wait, so the entry must already have
            // put its page on top when the click returns.
            return (ContentPage)t.Top;
        }

        /// <summary>
        /// Finds the first Button with exactly this text and fires its Clicked event, as a tap
        /// would.
        /// </summary>
        static void Click(Page page, string text) => ((IButtonController)TestApp.Find<Button>(page, b => b.Text == text)).SendClicked();

        /// <summary>
        /// A null source, or one that is not a list of elevators, gives an empty list rather than
        /// null, so Count checks inside RunUntil can run before the first load.
        /// </summary>
        static List<Elevator> Elevators(Page page) => (TestApp.Find<ListView>(page).ItemsSource as IEnumerable<Elevator>)?.ToList() ?? new List<Elevator>();

        /// <summary>
        /// The label is found by exact text and must exist on the page; only its visibility is
        /// expected to change.
        /// </summary>
        static bool Shown(Page page, string text) => TestApp.Find<Label>(page, l => l.Text == text).IsVisible;

        // The first label of each item a BindableLayout made.
        static IEnumerable<string> Titles(StackLayout list) => list.Children.Select(c => TestApp.Find<Label>(c).Text);

        [Fact]
        public void GrainBidsListNearestElevatorsAndOpenOnesBids()
        {
            using var t = new TestApp(signedIn: true);
            var page = Open(t, "Grain Bids");
            // The first list loads in the background from the stored zip code, so nothing is read
            // until at least one elevator has arrived.
            Assert.True(t.RunUntil(() => Elevators(page).Count > 0), t.Output);
            Assert.Equal("50010", TestApp.Find<Entry>(page).Text);
            // Sorting the distances and comparing them with the list as given proves the elevators
            // arrive nearest first.
            var distances = Elevators(page).Select(e => e.distance).ToList();
            Assert.Equal(distances.OrderBy(d => d), distances);
            Assert.False(Shown(page, "No Nearby Results."));

            TestApp.Find<Entry>(page).Text = "68508";
            // The list is read right after Go with no wait, so the click must finish the new
            // search before it returns.
            Click(page, "Go");
            var elevator = Elevators(page).First();
            Assert.Equal("Platte River Grain", elevator.company);

            // Setting SelectedItem stands in for tapping the row and opens that elevator's detail
            // page.
            TestApp.Find<ListView>(page).SelectedItem = elevator;
            Assert.True(t.RunUntil(() => t.Top is GrainBidDetailPage), t.Output);
            var detail = t.Top;
            var groups = ((GrainBidDetailViewModel)detail.BindingContext).Elevator.Bids;
            // The detail view model groups the bids by commodity display name, with the groups in
            // the order Distinct gives for the raw bids. Each group holds only bids of its own
            // name, and the counts add up, so no bid is lost or repeated.
            Assert.Equal(elevator.bids.Select(b => b.commodity_display_name).Distinct(), groups.Select(g => g.name));
            Assert.All(groups, g => Assert.All(g.bids, b => Assert.Equal(g.name, b.commodity_display_name)));
            Assert.Equal(elevator.bids.Count, groups.Sum(g => g.bids.Count));

            // The phone label sits inside the view that takes the tap, so its parent is tapped.
            // The test app logs every URI the app opens as "OPEN: " followed by the URI.
            TestApp.Tap((View)TestApp.Find<Label>(detail, l => l.Text == elevator.phone).Parent);
            Assert.Contains("OPEN: tel:" + elevator.phone, t.Output);
            // The address label is two levels below its tappable view. It opens a geo URI whose
            // query starts with the address.
            TestApp.Tap((View)TestApp.Find<Label>(detail, l => l.Text == elevator.address).Parent.Parent);
            Assert.Contains("OPEN: geo:0,0?q=4800", t.Output);
            TestApp.Tap((View)TestApp.Find<Label>(detail, l => l.Text == elevator.url).Parent);
            // The website link opens an in-app WebPage, not an outside browser. Its title is the
            // company name followed by "Website", and it loads the elevator's URL.
            Assert.True(t.RunUntil(() => t.Top is WebPage), t.Output);
            Assert.Equal("Platte River Grain Website", t.Top.BindingContext is WebPageViewModel vm ? vm.Title : null);
            Assert.Equal("https://platteriver.example", ((UrlWebViewSource)TestApp.Find<WebView>(t.Top).Source).Url);
        }

        [Fact]
        public void GrainBidsOfflineShowTheNoInternetPage()
        {
            using var t = new TestApp(signedIn: true);
            try
            {
                // Connectivity is a shared plugin singleton, so the finally block below sets it
                // back.
                CrossConnectivity.Current.IsConnected = false;
                // A phone lets only its main thread change the pages.
                bool offMain = false;
                // The flag is or-ed, so a single Detail change made off the main thread is enough
                // to fail the test.
                t.App.MainPage.PropertyChanged += (s, e) => offMain |= e.PropertyName == "Detail" && Device.IsInvokeRequired;
                Open(t, "Grain Bids");
                Assert.True(t.RunUntil(() => t.Top is NoInternetPage), t.Output);
                // A false result from RunUntil with the short limit of 1 means the notice stayed
                // on top for that whole time.
                Assert.False(t.RunUntil(() => !(t.Top is NoInternetPage), 1), t.Output);
                Assert.False(offMain);
            }
            finally
            {
                CrossConnectivity.Current.IsConnected = true;
            }
        }

        [Fact]
        public void ZipEntryTakesFiveDigitsKeepsLeadingZerosAndTellsOfNoResults()
        {
            using var t = new TestApp(signedIn: true);
            var page = Open(t, "Grain Bids");
            var zip = TestApp.Find<Entry>(page);
            Assert.True(t.RunUntil(() => Elevators(page).Count > 0), t.Output);
            // Keeps the companies found for 50010 to compare against after the typed variations.
            var nearAmes = Elevators(page).Select(e => e.company).ToList();

            zip.Text = "500101";
            // The entry keeps at most five characters, so typing 500101 leaves 50010.
            Assert.Equal("50010", zip.Text);
            zip.Text = "5OO1O";
            Click(page, "Go");
            // Letters typed in place of digits do not replace the stored zip: after Go,
            // App.ZipCode is still 50010 and the list matches the first search.
            Assert.Equal("50010", App.ZipCode);
            Assert.Equal(nearAmes, Elevators(page).Select(e => e.company));

            zip.Text = "01002";
            Click(page, "Go");
            // The leading zero of 01002 survives through to App.ZipCode, and that zip finds
            // exactly one elevator.
            Assert.Equal("01002", App.ZipCode);
            Assert.Equal("Hampshire Hills Grain", Elevators(page).Single().company);
            Assert.False(Shown(page, "No Nearby Results."));

            zip.Text = "99999";
            Click(page, "Go");
            // A zip with no elevators empties the list and shows the no-results label, which the
            // earlier searches left hidden.
            Assert.Empty(Elevators(page));
            Assert.True(Shown(page, "No Nearby Results."));
        }

        [Fact]
        public void FridayHlcBuildsFromBothFeedsAndSavesTheDownload()
        {
            using var t = new TestApp(signedIn: true);
            var page = Open(t, "Friday High-Low-Close");
            var web = TestApp.Find<HybridWebView>(page);
            // The chart page is built as an HTML string, and the checks below match text inside
            // it.
            var html = ((HtmlWebViewSource)web.Source).Html;
            Assert.DoesNotContain("[#", html);
            // Each series is a name followed by points that start with a Date.parse of a
            // yyyy-MM-dd date and a decimal number, one series per feed.
            Assert.Matches(@"\[""Soybeans"", \[\[Date\.parse\('\d{4}-\d\d-\d\d'\),[\d.]+,", html);
            Assert.Matches(@"\[""Corn"", \[\[Date\.parse\('\d{4}-\d\d-\d\d'\),[\d.]+,", html);
            Assert.Contains("canvas.height = 723;", html);

            // Downloads are saved to a Pictures folder under the app data directory.
            var pictures = Path.Combine(FileSystem.AppDataDirectory, "Pictures");
            var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10 };
            // The web view calls back with a MIME type, a bar and a base64 data URL. The app
            // writes the decoded bytes to a .png file that must hold exactly the six bytes sent,
            // and it shows an alert that the test app logs as "ALERT: ".
            web.InvokeAction("image/png|data:image/png;base64," + Convert.ToBase64String(png));
            Assert.Contains("ALERT: Image Download", t.Output);
            Assert.Equal(png, File.ReadAllBytes(Assert.Single(Directory.GetFiles(pictures, "*.png"))));

            // A callback with no type and bar before the data URL brings an Error alert and writes
            // no file, so the folder still holds only one.
            web.InvokeAction("data:image/png;base64,iVBORw0K");
            Assert.Contains("ALERT: Error", t.Output);
            Assert.Single(Directory.GetFiles(pictures));

            // With the feed down, the page still builds, with no points.
            Environment.SetEnvironmentVariable("PRIRAZO_SERVER_URL", "http://127.0.0.1:" + TestApp.ClosedPort() + "/");
            // Pointing the server at a closed port makes both feeds fail. Reopening the page still
            // builds the HTML, with an empty point array for each series.
            html = ((HtmlWebViewSource)TestApp.Find<HybridWebView>(Open(t, "Friday High-Low-Close")).Source).Html;
            Assert.Contains("[\"Soybeans\", [],", html);
            Assert.Contains("[\"Corn\", [],", html);
        }

        [Fact]
        public void SalesTrackerOpensItsPickerAndShowsTheProductsTables()
        {
            using var t = new TestApp(signedIn: true);
            var page = Open(t, "Sales Tracker");
            var picker = TestApp.Find<RadListPicker>(page);
            // The picker opens by itself once the page has its products.
            Assert.True(t.RunUntil(() => picker.IsOpen), t.Output);
            var products = picker.ItemsSource.Cast<STProduct>().ToList();
            Assert.Equal(new[] { "Corn", "Soybeans", "Wheat" }, products.Select(p => p.Name));
            var vm = (SalesTrackerViewModel)page.BindingContext;
            // The tables list is the StackLayout that has a BindableLayout item template.
            var tables = TestApp.Find<StackLayout>(page, s => BindableLayout.GetItemTemplate(s) != null);
            const string none = "There are no details for the selected product.";

            picker.SelectedItem = products[0];
            // IsBusy alone could read false before loading starts, so the wait also needs tables
            // to appear.
            Assert.True(t.RunUntil(() => !vm.IsBusy && tables.Children.Count > 0), t.Output);
            Assert.Equal(new[] { "Cash Sales", "Hedges" }, Titles(tables));
            // The cash-sales grid binds three rows, and the values 35 and 4.47 appear in the first
            // table's labels.
            Assert.Equal(3, TestApp.Find<RadDataGrid>(tables.Children[0]).ItemsSource.Cast<object>().Count());
            Assert.NotNull(TestApp.Find<Label>(tables.Children[0], l => l.Text == "35"));
            Assert.NotNull(TestApp.Find<Label>(tables.Children[0], l => l.Text == "4.47"));
            Assert.False(Shown(page, none));

            picker.SelectedItem = products[2];
            Assert.True(t.RunUntil(() => Shown(page, none)), t.Output);
            // A product with no details shows the note and empties the tables, rather than leaving
            // the previous product's tables in place.
            Assert.Empty(tables.Children);

            picker.SelectedItem = null;
            // Clearing the picker does not clear the choice: the view model keeps the last
            // product's Id.
            Assert.Equal(products[2].Id, vm.SelectedId);
        }

        [Fact]
        public void EventsListBothSectionsNewestFirst()
        {
            using var t = new TestApp(signedIn: true);
            var page = Open(t, "Events & Webinars");
            var latest = page.FindByName<StackLayout>("LatestList");
            var archive = page.FindByName<StackLayout>("ArchiveList");
            // All three conditions are awaited together so that neither list is read while it is
            // half filled.
            Assert.True(t.RunUntil(() => ((View)latest.Parent).IsVisible && ((View)archive.Parent).IsVisible && !TestApp.Find<ActivityIndicator>(page).IsRunning), t.Output);
            // The site sends the latest soonest first: the app turns it round.
            Assert.Equal(new[] { "Spring Outlook Meeting", "Crop Insurance Workshop", "Winter Marketing Webinar" }, Titles(latest));
            // The archive list is also expected newest first; the test pins the resulting titles.
            Assert.Equal(new[] { "Harvest Recap Webinar", "Summer Field Day", "Options Strategies Webinar" }, Titles(archive));
        }

        [Fact]
        public void ActivityShowsTodaysNotificationAndKeepsItsReadTick()
        {
            string device;
            using (var t = new TestApp(signedIn: true))
            {
                // XDG_DATA_HOME names the first app's data folder. Passing it to the second
                // TestApp starts that app on the same stored state.
                device = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                // The push is delivered before the page opens, so it appears under today when the
                // list is built.
                CrossFirebasePushNotification.Current.Deliver(new Dictionary<string, object> { ["title"] = "Corn Action Alert", ["body"] = "Sell 10% of old crop." });
                var page = Open(t, "Activity");
                var today = page.FindByName<StackLayout>("TodayList");
                Assert.Equal(new[] { "Corn Action Alert" }, Titles(today));
                Assert.Equal(88d, today.HeightRequest);
                Assert.Equal(150d, page.FindByName<StackLayout>("OlderList").HeightRequest);
                // The read tick is set before the first app is disposed. The second app, reading
                // the same folder, must show it still ticked.
                TestApp.Find<CheckBox>(today).IsChecked = true;
            }
            using (var t = new TestApp(signedIn: true, device: device))
            {
                var today = Open(t, "Activity").FindByName<StackLayout>("TodayList");
                Assert.True(TestApp.Find<CheckBox>(today).IsChecked);
            }
        }

        [Fact]
        public void FuturesExpirationsOpensFromTheMenu()
        {
            using var t = new TestApp(signedIn: true);
            Assert.IsType<CalendarPage>(Open(t, "Futures Expirations"));
            // The test app logs each navigation as "PAGE: " followed by the route, the page type
            // and its title.
            Assert.Contains("PAGE: Menu > CalendarPage Futures Expirations", t.Output);
        }
    }
}
