using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace PriraZo.Models.Barchart
{
    /// <summary>
    /// getQuote.json answer.
    /// </summary>
    public class Rootobject
    {
        public List<Result> results { get; set; }
    }

    /// <summary>
    /// One futures contract's quote; month and year come with fields=month,year.
    /// </summary>
    public class Result
    {
        public string symbol { get; set; }
        public string name { get; set; }
        public string month { get; set; }
        public int year { get; set; }
        public double lastPrice { get; set; }
        public double netChange { get; set; }
        public double percentChange { get; set; }
        public double previousClose { get; set; }
        public DateTime tradeTimestamp { get; set; }
        public double oneMonthLow { get; set; }
        public double oneMonthHigh { get; set; }
        public double fiftyTwoWkLow { get; set; }
        public double fiftyTwoWkHigh { get; set; }

        /// <summary>Contract month, e.g. "Mar 2027".</summary>
        public string FullDate => month + " " + year;

        /// <summary>Net and percent change, e.g. "+1.25 (0.26%)".</summary>
        public string FullPrice => signedChange + " (" + percentChange.ToString("0.00", CultureInfo.InvariantCulture) + "%)";

        public string signedChange => netChange.ToString("+0.00##;-0.00##;0.00", CultureInfo.InvariantCulture);

        public Color color => ColorOf(netChange);

        public string ChangeArrowId => netChange < 0 ? "arrow-down" : "arrow-up";

        /// <summary>The root in lower case, e.g. "zc" for ZCH27: icon id and product key.</summary>
        public string SymbolLower => symbol == null || symbol.Length < 3 ? symbol : symbol.Substring(0, symbol.Length - 3).ToLowerInvariant();

        internal static Color ColorOf(double change) => change > 0 ? Color.Green : change < 0 ? Color.Red : Color.Gray;
    }

    /// <summary>
    /// getQuote.json answer with only=symbol,name,month,year.
    /// </summary>
    public class ShortRootObject
    {
        public List<ShortResult> results { get; set; }
    }

    public class ShortResult
    {
        public string symbol { get; set; }
        public string name { get; set; }
        public string month { get; set; }
        public int year { get; set; }
    }

    /// <summary>
    /// One root's contracts: Product is the root (e.g. "ZC"), shortResults the months to pick.
    /// </summary>
    public class CombinedProduct
    {
        public string Name { get; set; }
        public string Product { get; set; }
        public List<Result> results { get; set; }
        public List<ShortResult> shortResults { get; set; }
    }

    /// <summary>
    /// getHistory.json answer: daily bars (tradingDay) or 5-minute bars (timestamp).
    /// </summary>
    public class HistoricalRootObject
    {
        public List<HistoricalResult> results { get; set; }
    }

    public class HistoricalResult
    {
        public string symbol { get; set; }
        public DateTime timestamp { get; set; }
        public DateTime tradingDay { get; set; }
        public double open { get; set; }
        public double high { get; set; }
        public double low { get; set; }
        public double close { get; set; }
        public long volume { get; set; }
    }
}
