/*
 * Tests of the home tabs on a signed-in TestApp. Each test taps views through TestApp.Tap, waits
 * on TestApp.RunUntil for loads and navigation, and reads the current page from t.Top. When a wait
 * fails, t.Output is passed as the assertion message. The tests check the loaded home content, how
 * tab selection drives the title bar, the per-category post lists and the detail pages they open,
 * and how a refresh or a swipe replaces the home page.
 */
using System.Linq;
using PriraZo.Pages;
using PriraZo.ViewModels;
using PriraZo.Views;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xunit;
using Menu = PriraZo.Pages.Menu;

namespace PriraZo.Tests
{
    public class HomeTests
    {
        /// <summary>
        /// Finds a Label under root whose Text equals text exactly; the tests compare the result
        /// with null to mean no such label.
        /// </summary>
        static Label Label(Element root, string text) => TestApp.Find<Label>(root, l => l.Text == text);

        [Fact]
        public void HomeShowsWeatherAndNewestReportThatOpensItsDetail()
        {
            using var t = new TestApp(signedIn: true);
            var home = Assert.IsType<HomeTabs>(t.Top);
            // Nothing is checked until the weekend report has appeared, because the home content
            // loads after start. By then no AmPmPostView may be shown and the ActivityIndicator
            // must be hidden.
            Assert.True(t.RunUntil(() => TestApp.Find<WeekendReportView>(home) != null), t.Output);
            Assert.Null(TestApp.Find<AmPmPostView>(home));
            Assert.False(TestApp.Find<ActivityIndicator>(home).IsVisible);

            // App.ZipCode starts as "00000", so the device's zip is looked up first.
            var weather = TestApp.Find<HomeWeatherView>(home);
            Assert.True(t.RunUntil(() => Label(weather, "Ames, IA 50010") != null), t.Output);
            Assert.NotNull(TestApp.Find<Label>(weather, l => l.Text?.Contains("°F") == true));

            var report = TestApp.Find<WeekendReportView>(home);
            Assert.NotNull(Label(report, "Weekend Report: Demand & Basis Keep Corn Supported"));
            // The tap goes to the card's inner Content view, and the test then waits for a
            // WordpressNewsDetailPage to become the top page.
            TestApp.Tap((View)report.Content);
            Assert.True(t.RunUntil(() => t.Top is WordpressNewsDetailPage), t.Output);
            var detail = t.Top;
            // Only the end of the image Uri is checked, so the base address it was built from does
            // not affect the test.
            Assert.EndsWith("wp-content/uploads/weekend-report.jpg", ((UriImageSource)TestApp.Find<Image>(detail).Source).Uri.ToString());
            Assert.NotNull(Label(detail, "Weekend Report"));
            Assert.NotNull(Label(detail, "Weekend Report: Demand & Basis Keep Corn Supported"));
            Assert.Contains("Export demand", ((HtmlWebViewSource)TestApp.Find<WebView>(detail).Source).Html);
        }

        [Fact]
        public void SelectingATabSetsItsTitleAndDeselectsTheOthers()
        {
            using var t = new TestApp(signedIn: true);
            var home = t.Top;
            var tabs = TestApp.Find<RadTabView>(home).Items;
            var title = TestApp.Find<Label>((View)NavigationPage.GetTitleView(home));
            Assert.Equal("Zenlaria", title.Text);
            Assert.False(title.IsVisible);
            var titles = new[] { "Zenlaria", "Zenlaria Reports", "Quotes", "Price Targets", "Action Alerts" };
            // Tabs are tapped out of order (3, 1, 4, 2, 0), so each tap must also clear a tab that
            // is not next to it. After every tap, exactly one index is selected, and the title
            // label is hidden only while tab 0 is on.
            foreach (int i in new[] { 3, 1, 4, 2, 0 })
            {
                TestApp.Tap(tabs[i].Header);
                Assert.Equal(titles[i], title.Text);
                Assert.Equal(new[] { i }, Enumerable.Range(0, 5).Where(n => tabs[n].IsSelected));
                Assert.Equal(i == 0, !title.IsVisible);
            }

            // The view model's own tab command leaves one tab on, too.
            var model = new HomeTabViewModel("Home");
            // The command takes a name that differs from the title it sets. "Quotes & Charts"
            // turns on Quotes, which is the fourth flag in this array (Home, MarketPack, Alerts,
            // Quotes, PriceTargets), and sets the title to "Quotes".
            model.ChangeTab.Execute("Quotes & Charts");
            Assert.Equal(new[] { false, false, false, true, false }, new[] { model.Home, model.MarketPack, model.Alerts, model.Quotes, model.PriceTargets });
            Assert.Equal("Quotes", model.Title);
        }

        [Fact]
        public void EachListShowsThePostsOfItsKindAndATapOpensThePost()
        {
            using var t = new TestApp(signedIn: true);
            var home = t.Top;
            Assert.True(t.RunUntil(() => TestApp.Find<WeekendReportView>(home) != null), t.Output);

            // Each tuple pairs a list view with the category label every one of its cards must
            // show and the number of cards expected.
            foreach (var (list, category, count) in new (ContentView, string, int)[]
            {
                (TestApp.Find<MarketPackView>(home), "Weekend Report", 3),
                (TestApp.Find<PriceTargetView>(home), "Price Targets", 2),
                (TestApp.Find<ActionAlertView>(home), "Action Alerts", 2),
            })
            {
                // The list's Content is a layout whose children are the cards, so their count is
                // the number of posts shown.
                var cards = ((Layout<View>)list.Content).Children;
                Assert.Equal(count, cards.Count);
                Assert.All(cards, c => Assert.NotNull(Label(c, category)));
            }

            // The first action-alert card is opened, and its detail page must show both the post
            // title and the category name.
            var alert = (PostCardView)((Layout<View>)TestApp.Find<ActionAlertView>(home).Content).Children[0];
            TestApp.Tap((View)alert.Content);
            Assert.True(t.RunUntil(() => t.Top is WordpressNewsDetailPage), t.Output);
            Assert.NotNull(Label(t.Top, "Action Alert: Sell 10% of Old-Crop Corn"));
            Assert.NotNull(Label(t.Top, "Action Alerts"));
        }

        [Fact]
        public void RefreshAndSwipeLoadTheHomeAgain()
        {
            using var t = new TestApp(signedIn: true);
            var first = t.App.MainPage;
            Assert.True(t.RunUntil(() => TestApp.Find<WeekendReportView>(t.Top) != null), t.Output);
            // Running the refresh command with "Home" puts a new page into App.MainPage. The test
            // therefore fetches the top page again and waits for its report before going on.
            TestApp.Find<RefreshView>(t.Top).Command.Execute("Home");
            Assert.NotSame(first, t.App.MainPage);
            var home = Assert.IsType<HomeTabs>(t.Top);
            Assert.True(t.RunUntil(() => TestApp.Find<WeekendReportView>(home) != null), t.Output);

            // A swipe on the tabs opens a new home in the same Menu and closes the flyout.
            var menu = (Menu)t.App.MainPage;
            menu.IsPresented = true;
            // The swipe is sent through the tab view's one SwipeGestureRecognizer; Single() fails
            // the test if there are none or several.
            TestApp.Find<RadTabView>(home).GestureRecognizers.OfType<SwipeGestureRecognizer>().Single().SendSwiped(TestApp.Find<RadTabView>(home), SwipeDirection.Right);
            Assert.Same(menu, t.App.MainPage);
            Assert.NotSame(home, t.Top);
            Assert.IsType<HomeTabs>(t.Top);
            Assert.False(menu.IsPresented);
        }
    }
}
