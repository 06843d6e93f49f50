/*
 * Loads everything shown for one futures contract when LoadItemsCommand runs with its symbol: the
 * quote, the intraday bars, and a year of daily bars filtered down to the last month and the last
 * week. For each of the four series it stores the first and last date and the lowest and highest
 * close, which chart axes can bind to. The series and range properties raise no change events, so
 * IsDataReady, which goes false at the start of a load and true at the end, tells a view when to
 * read them. The constructor only builds the command, and nothing loads until the command runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using PriraZo.Models.Barchart;
using PriraZo.Services;
using Xamarin.Forms;

namespace PriraZo.ViewModels
{
    /// <summary>
    /// One contract: its quote, today's 5-minute bars and a year of daily bars cut into week,
    /// month and year, with each range's first and last date and lowest and highest close.
    /// </summary>
    public class QuoteProductContractViewModel : BaseViewModel
    {
        public INavigation Navigation;
        public Command<string> LoadItemsCommand { get; }

        /// <summary>The product's other contracts, for the picker.</summary>
        public List<ShortResult> RelatedContracts { get; }

        private string _productContract;
        /// <summary>The symbol of the contract shown, for the picker's header.</summary>
        public string ProductContract
        {
            get { return _productContract; }
            set
            {
                _productContract = value;
                OnPropertyChanged(nameof(ProductContract));
            }
        }

        private Result _quote = new Result();
        public Result Quote
        {
            get { return _quote; }
            set
            {
                _quote = value;
                OnPropertyChanged(nameof(Quote));
            }
        }

        private bool _isDataReady;
        public bool IsDataReady
        {
            get { return _isDataReady; }
            set
            {
                _isDataReady = value;
                OnPropertyChanged(nameof(IsDataReady));
            }
        }

        public List<HistoricalResult> DayData { get; private set; }
        public List<HistoricalResult> WeekHistoryData { get; private set; }
        public List<HistoricalResult> MonthHistoryData { get; private set; }
        public List<HistoricalResult> YearHistoryData { get; private set; }

        public DateTime MinDayDate { get; private set; }
        public DateTime MaxDayDate { get; private set; }
        public double MinDayClose { get; private set; }
        public double MaxDayClose { get; private set; }
        public DateTime MinWeekDate { get; private set; }
        public DateTime MaxWeekDate { get; private set; }
        public double MinWeekClose { get; private set; }
        public double MaxWeekClose { get; private set; }
        public DateTime MinMonthDate { get; private set; }
        public DateTime MaxMonthDate { get; private set; }
        public double MinMonthClose { get; private set; }
        public double MaxMonthClose { get; private set; }
        public DateTime MinYearDate { get; private set; }
        public DateTime MaxYearDate { get; private set; }
        public double MinYearClose { get; private set; }
        public double MaxYearClose { get; private set; }

        public QuoteProductContractViewModel(string contract, List<ShortResult> relatedContracts)
        {
            Title = "Futures";
            RelatedContracts = relatedContracts;
            // The symbol passed to the command decides what loads, so the picker can switch
            // contracts by running the command again with another symbol.
            LoadItemsCommand = new Command<string>(async symbol =>
            {
                IsBusy = true;
                // Clearing this flag first is the view's only signal that the series are about to
                // change, because the series themselves notify nothing.
                IsDataReady = false;
                ProductContract = symbol;
                var service = ServiceLocator.Current.GetInstance<QuotesService>();
                // Each request awaits the one before it, so the three calls run one after another.
                Quote = await service.GetProduct(symbol);
                // A null answer becomes an empty list, so the filters and Range below never see
                // null.
                DayData = await service.GetIntraday(symbol) ?? new List<HistoricalResult>();
                YearHistoryData = await service.GetHistorical(symbol) ?? new List<HistoricalResult>();
                // The cutoffs count back from today's midnight. On 15 May the month series keeps
                // trading days from 15 April and the week series from 8 May, both inclusive.
                MonthHistoryData = YearHistoryData.Where(x => x.tradingDay >= DateTime.Today.AddMonths(-1)).ToList();
                WeekHistoryData = YearHistoryData.Where(x => x.tradingDay >= DateTime.Today.AddDays(-7)).ToList();
                (MinDayDate, MaxDayDate, MinDayClose, MaxDayClose) = Range(DayData, x => x.timestamp);
                (MinWeekDate, MaxWeekDate, MinWeekClose, MaxWeekClose) = Range(WeekHistoryData, x => x.tradingDay);
                (MinMonthDate, MaxMonthDate, MinMonthClose, MaxMonthClose) = Range(MonthHistoryData, x => x.tradingDay);
                (MinYearDate, MaxYearDate, MinYearClose, MaxYearClose) = Range(YearHistoryData, x => x.tradingDay);
                // If an await above throws, these lines are skipped, so IsBusy stays true and
                // IsDataReady stays false.
                IsBusy = false;
                IsDataReady = true;
            });
        }

        private static (DateTime, DateTime, double, double) Range(List<HistoricalResult> data, Func<HistoricalResult, DateTime> date)
        {
            // An empty series gives default values: DateTime.MinValue for both dates and 0 for
            // both closes. Otherwise, closes of 4.10, 3.95 and 4.25 give 3.95 as the low and 4.25
            // as the high.
            return data.Count == 0 ? default : (data.Min(date), data.Max(date), data.Min(x => x.close), data.Max(x => x.close));
        }
    }
}
