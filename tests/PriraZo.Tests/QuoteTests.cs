/*
 * Checks the quote screens against the test server: the home tab's futures list, the quoteboard
 * sectors, a product's ten contracts and its picker, and a contract's four range charts. It also
 * checks how sector and nearby-position requests are parsed, how a single Result formats its
 * change, and the offline notice. Pages are pushed onto the current navigation stack through Open.
 * Contract pages are awaited through Ready, because they load in the background and change symbol
 * after a pick. Quote data comes from QuotesService, resolved through the service locator, which
 * the app and these tests share.
 */
using System;
using System.Linq;
using CommonServiceLocator;
using Plugin.Connectivity;
using PriraZo.Controls;
using PriraZo.Models.Barchart;
using PriraZo.Pages;
using PriraZo.Services;
using PriraZo.ViewModels;
using PriraZo.Views;
using Telerik.XamarinForms.Chart;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xunit;

namespace PriraZo.Tests
{
    public class QuoteTests
    {
        private static T Open<T>(TestApp t, T page) where T : Page
        {
            // PushAsync is not awaited; RunUntil below holds the test until the page is actually
            // on top.
            t.Top.Navigation.PushAsync(page);
            Assert.True(t.RunUntil(() => t.Top == page), t.Output);
            return page;
        }

        private static View Row(ListView list, int index)
        {
            // Reaches the realised view of a row through the list's templated items, which is the
            // view that takes the tap. The row at the given index must already exist.
            return ((ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[index]).View;
        }

        private static QuoteProductContractViewModel Ready(TestApp t, string symbol)
        {
            var vm = (QuoteProductContractViewModel)t.Top.BindingContext;
            // Waiting for the symbol as well as IsDataReady keeps a ready flag left from the
            // previous contract from passing after a new pick.
            Assert.True(t.RunUntil(() => vm.IsDataReady && vm.ProductContract == symbol), t.Output);
            return vm;
        }

        [Fact]
        public void FuturesTabListsTheSiteSymbolsAndOpensProductAndQuoteboard()
        {
            using var t = new TestApp(signedIn: true);
            var home = t.Top;
            var quotes = TestApp.Find<QuotesView>(home);
            var vm = (QuotesViewModel)quotes.BindingContext;
            // The list is filled by a background load, so the test waits until it is set.
            Assert.True(t.RunUntil(() => vm.QuotesList != null), t.Output);

            // The site's symbols: two corn, two soybean, one SRW and one HRW wheat contract.
            Assert.Equal(new[] { "ke", "zc", "zc", "zs", "zs", "zw" }, vm.QuotesList.Select(q => q.SymbolLower).OrderBy(s => s));
            Assert.All(vm.QuotesList, q => Assert.True(q.lastPrice > 0));

            TestApp.Tap(Row(TestApp.Find<ListView>(quotes), 0));
            // Tapping the first row opens that product's page, which lists ten contracts once
            // loaded. Its product code is the row's symbol in upper case.
            Assert.True(t.RunUntil(() => (t.Top.BindingContext as QuoteProductViewModel)?.results.Count == 10), t.Output);
            Assert.Equal(vm.QuotesList[0].SymbolLower.ToUpperInvariant(), ((QuoteProductViewModel)t.Top.BindingContext).Product.Product);
            t.Top.Navigation.PopAsync();
            Assert.True(t.RunUntil(() => t.Top == home));
            // The first Grid in the quotes view is the link to the full quoteboard.
            TestApp.Tap(TestApp.Find<Grid>(quotes));
            Assert.True(t.RunUntil(() => t.Top is QuoteboardPage), t.Output);
        }

        [Fact]
        public void QuoteboardSectorListsItsProductsAndOpensProductOrContract()
        {
            using var t = new TestApp(signedIn: true);
            var page = Open(t, new QuoteboardPage());
            var vm = (QuoteboardViewModel)page.BindingContext;
            // The sector shown first loads nine products.
            Assert.True(t.RunUntil(() => vm.Items?.Count == 9 && !vm.IsBusy), t.Output);

            var meats = TestApp.Find<Label>(page, l => l.Text == "Meats");
            TestApp.Tap(meats);
            // Tapping a sector label reloads the items. LE arriving as the first product marks
            // that the meats list is in.
            Assert.True(t.RunUntil(() => vm.Items[0].Product == "LE" && !vm.IsBusy), t.Output);
            Assert.Equal(new[] { "LE", "GF", "HE", "DL" }, vm.Items.Select(p => p.Product));
            // After the tap, the Meats label and the Grains label get different heights; the test
            // pins both values.
            Assert.Equal(45, meats.HeightRequest);
            Assert.Equal(50, TestApp.Find<Label>(page, l => l.Text == "Grains").HeightRequest);

            // Row 1 is the second product's card. It shows three contracts in a repeater, and
            // tapping the third opens that contract.
            var card = Row(TestApp.Find<ListView>(page), 1);
            Assert.Equal("Feeder Cattle", TestApp.Find<Label>(card).Text);
            var contracts = TestApp.Find<RepeaterView>(card);
            Assert.Equal(3, contracts.Children.Count);
            TestApp.Tap(contracts.Children[2]);
            Assert.True(t.RunUntil(() => t.Top is QuoteProductContractPage), t.Output);
            // The contract page receives the symbol of results[2] from that card and a
            // related-contracts list of ten.
            Assert.Equal(vm.Items[1].results[2].symbol, ((QuoteProductContractViewModel)t.Top.BindingContext).ProductContract);
            Assert.Equal(10, ((QuoteProductContractViewModel)t.Top.BindingContext).RelatedContracts.Count);

            t.Top.Navigation.PopAsync();
            Assert.True(t.RunUntil(() => t.Top == page));
            // Tapping the card itself, rather than one of its contracts, opens the product page.
            TestApp.Tap(card);
            Assert.True(t.RunUntil(() => t.Top is QuoteProductPage), t.Output);
            var product = (QuoteProductViewModel)t.Top.BindingContext;
            Assert.True(t.RunUntil(() => product.results.Count == 10), t.Output);
            Assert.Equal("GF", product.Product.Product);
        }

        [Fact]
        public void ProductPageListsTenContractsAndThePickerOpensOne()
        {
            using var t = new TestApp(signedIn: true);
            var page = Open(t, new QuoteProductPage("zs"));
            var vm = (QuoteProductViewModel)page.BindingContext;
            Assert.True(t.RunUntil(() => vm.results.Count == 10), t.Output);
            Assert.Equal(500, TestApp.Find<ListView>(page).HeightRequest);
            Assert.NotNull(TestApp.Find<Label>(page, l => l.Text == "Soybeans (ZS)"));

            var picker = TestApp.Find<Picker>(page);
            // The picker lists the contract symbols in result order, so index 3 opens results[3].
            Assert.Equal(vm.results.Select(r => r.symbol), picker.Items);
            picker.SelectedIndex = 3;
            Assert.True(t.RunUntil(() => t.Top is QuoteProductContractPage), t.Output);
            Ready(t, vm.results[3].symbol);
        }

        [Fact]
        public void ContractPageBuildsFourChartsFromTheBarsAndRebuildsOnceOnAPick()
        {
            using var t = new TestApp(signedIn: true);
            // The short results are taken straight from the service, so the page can be given a
            // symbol together with its sibling contracts.
            var product = ServiceLocator.Current.GetInstance<QuotesService>().GetCombinedQuotes("ZC");
            var page = Open(t, new QuoteProductContractPage(product.shortResults[0].symbol, product.shortResults));
            var vm = Ready(t, product.shortResults[0].symbol);
            Assert.NotNull(TestApp.Find<Label>(page, l => l.Text == "Corn"));

            var picker = TestApp.Find<RadListPicker>(page);
            // Picking another contract reloads the same view model for the new symbol, and Ready
            // waits for that reload.
            picker.SelectedItem = product.shortResults[4];
            Ready(t, product.shortResults[4].symbol);
            Assert.Equal(product.shortResults[4].symbol, vm.Quote.symbol);

            var placeholders = TestApp.Find<RadTabView>(page).Items.Select(i => (StackLayout)i.Content).ToList();
            var data = new[] { vm.DayData, vm.WeekHistoryData, vm.MonthHistoryData, vm.YearHistoryData };
            // Assert.Single fails if a tab still holds an older chart next to the new one, so this
            // also proves the pick rebuilt each chart only once.
            var charts = placeholders.Select(p => (RadCartesianChart)Assert.Single(p.Children)).ToList();
            for (int i = 0; i < 4; i++)
            {
                // Series 0 of each chart is bound to the very list the view model holds, in the
                // tab order day, week, month, year.
                Assert.Same(data[i], charts[i].Series[0].ItemsSource);
            }
            Assert.All(data, d => Assert.NotEmpty(d));
            // Week bars fall within the last seven days and month bars within the last month, both
            // counted back from today.
            Assert.All(vm.WeekHistoryData, b => Assert.True(b.tradingDay >= DateTime.Today.AddDays(-7)));
            Assert.All(vm.MonthHistoryData, b => Assert.True(b.tradingDay >= DateTime.Today.AddMonths(-1)));
            // Each longer range must hold strictly more bars than the shorter one.
            Assert.True(vm.YearHistoryData.Count > vm.MonthHistoryData.Count && vm.MonthHistoryData.Count > vm.WeekHistoryData.Count);

            // The axes are pinned to each range's dates and closes.
            var week = charts[1];
            Assert.Equal(vm.WeekHistoryData.First().tradingDay, ((DateTimeContinuousAxis)week.HorizontalAxis).Minimum);
            Assert.Equal(vm.WeekHistoryData.Last().tradingDay, ((DateTimeContinuousAxis)week.HorizontalAxis).Maximum);
            Assert.Equal(vm.WeekHistoryData.Max(b => b.close), ((NumericalAxis)week.VerticalAxis).Maximum);
            Assert.Equal(vm.DayData.Min(b => b.close), ((NumericalAxis)charts[0].VerticalAxis).Minimum);
            // The day chart's time axis ends at the last bar's timestamp, while the other ranges
            // use trading days.
            Assert.Equal(vm.DayData.Last().timestamp, ((DateTimeContinuousAxis)charts[0].HorizontalAxis).Maximum);
        }

        [Fact]
        public void ASymbolTheServerDoesNotKnowShowsANoteForEachRange()
        {
            using var t = new TestApp(signedIn: true);
            // An empty list of related contracts is passed along with the unknown symbol.
            var page = Open(t, new QuoteProductContractPage("XXH27", new System.Collections.Generic.List<ShortResult>()));
            Ready(t, "XXH27");
            foreach (var range in new[] { "Day", "Week", "Month", "Year" })
            {
                // Each range shows its own note, with the range name placed in the text.
                Assert.NotNull(TestApp.Find<Label>(page, l => l.Text == $"There is no {range} Data"));
            }
            // No chart is built at all when there is no data.
            Assert.Null(TestApp.Find<RadCartesianChart>(page));
        }

        [Fact]
        public void SectorAndNearbyPositionsParse()
        {
            // No sign-in is needed to call the service directly.
            using var t = new TestApp();
            var service = ServiceLocator.Current.GetInstance<QuotesService>();

            // An unknown or wrongly cased sector gets the grain list, each with its ten months.
            var grains = service.GetSectorQuotes("metals");
            Assert.Equal(new[] { "ZC", "ZS", "ZM", "ZL", "ZW", "KE", "MW", "ZO", "ZR" }, grains.Select(p => p.Product));
            // Each grain product has three full results but ten short ones, and each short result
            // carries its product's name.
            Assert.All(grains, p => Assert.Equal(3, p.results.Count));
            Assert.All(grains, p => Assert.Equal(10, p.shortResults.Count));
            Assert.All(grains, p => Assert.All(p.shortResults, s => Assert.Equal(p.Name, s.name)));

            // Nearby positions 1..10 are consecutive listed months, nearest first.
            var gold = service.GetCombinedQuotes("gc");
            Assert.Equal("GC", gold.Product);
            // Turns each month abbreviation and year into the first day of that month, parsed with
            // the current culture because the provider is null, so that the months can be ordered
            // and counted.
            var months = gold.results.Select(r => new DateTime(r.year, DateTime.ParseExact(r.month, "MMM", null).Month, 1)).ToList();
            Assert.Equal(months.OrderBy(m => m), months);
            // Ten distinct months means that none of the ten positions repeats a month.
            Assert.Equal(10, months.Distinct().Count());
            // The nearest month may be at most one month before the current one.
            Assert.True(months[0] >= new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1));
        }

        [Theory]
        [InlineData(1.25, 0.26, "+1.25", "+1.25 (0.26%)", "arrow-up", "Green")]
        [InlineData(-0.5, -0.1, "-0.50", "-0.50 (-0.10%)", "arrow-down", "Red")]
        [InlineData(0, 0, "0.00", "0.00 (0.00%)", "arrow-up", "Gray")]
        public void ResultShowsSignColourAndDate(double change, double percent, string signed, string full, string arrow, string colour)
        {
            // For the first row, 1.25 and 0.26 give "+1.25" and "+1.25 (0.26%)" with an up arrow
            // and green. For the last row, a zero change shows no sign, keeps the up arrow and
            // turns gray.
            var result = new Result { symbol = "ZCH27", month = "Mar", year = 2027, netChange = change, percentChange = percent };
            Assert.Equal(signed, result.signedChange);
            Assert.Equal(full, result.FullPrice);
            Assert.Equal(arrow, result.ChangeArrowId);
            // The expected colour is read from the static Color field with that name, so each data
            // row can name it as a string.
            Assert.Equal((Color)typeof(Color).GetField(colour).GetValue(null), result.color);
            Assert.Equal("Mar 2027", result.FullDate);
            // ZCH27 gives the lower-case product part, zc.
            Assert.Equal("zc", result.SymbolLower);
        }

        [Fact]
        public void OfflineQuotePagesShowNoInternetPage()
        {
            using var t = new TestApp(signedIn: true);
            var menu = (Pages.Menu)t.App.MainPage;
            try
            {
                CrossConnectivity.Current.IsConnected = false;
                t.Top.Navigation.PushAsync(new QuoteProductPage("zc"));
                Assert.True(t.RunUntil(() => t.Top is NoInternetPage), t.Output);
                var notice = t.Top;
                Assert.NotNull(TestApp.Find<Label>(notice, l => l.Text == "Quotes are unavailable at this time."));
                // A second quote page pushed on top of the notice is also replaced by a
                // NoInternetPage of its own.
                notice.Navigation.PushAsync(new QuoteProductContractPage("ZC*1", null));
                Assert.True(t.RunUntil(() => t.Top is NoInternetPage && t.Top != notice), t.Output);
                // The Detail navigation page still holds only its root page.
                Assert.Equal(1, ((NavigationPage)menu.Detail).StackDepth);
            }
            finally
            {
                CrossConnectivity.Current.IsConnected = true;
            }
        }
    }
}
