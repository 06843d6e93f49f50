/*
 * Fetches futures quotes and price history from a JSON quote feed over HTTP and shapes them into
 * Result, HistoricalResult and CombinedProduct objects. Each fetching method builds a relative URL
 * that carries Statics.BarchartAPI and the symbols. It sends that URL through the HttpClient set
 * up in the constructor and deserializes the body with Json.NET. GetQuotes first asks
 * WordpressService for the contracts to quote, and GetSectorQuotes turns a sector name into root
 * symbols through GetContract. The fetching methods do not throw to callers: they log errors with
 * Crashes.TrackError and return the default or partial value they had built before the failure.
 */
using PriraZo.Models.Barchart;
using PriraZo.Utils;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using WordPressPCL.Models;

namespace PriraZo.Services
{
    public class QuotesService
    {

        /// <summary>
        /// Resolved from the service locator in the constructor, so a WordpressService must be
        /// registered before a QuotesService is created; only GetQuotes uses it.
        /// </summary>
        WordpressService _wordpressService;

        /// <summary>
        /// Static, so every instance shares one client, and each constructor call replaces it with
        /// a new one.
        /// </summary>
        static HttpClient _client;

        public QuotesService()
        {
            _wordpressService = CommonServiceLocator.ServiceLocator.Current.GetInstance<WordpressService>();

            // Relative URLs such as "getQuote.json?..." in the methods below are resolved against
            // this base address.
            _client = new HttpClient()
            {
                BaseAddress = new Uri(Statics.MarketDataUrl)
            };

            _client.DefaultRequestHeaders.Accept.Clear();
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // A request that runs past five seconds is cancelled and throws, and the fetching
            // methods catch and log that like any other error.
            _client.Timeout = TimeSpan.FromSeconds(5);
        }

        /// <summary>
        /// Quotes one symbol with extra range fields and returns only the first entry of the
        /// results.
        /// </summary>
        public async Task<Result> GetProduct(string Symbol)
        {
            Rootobject data = new Rootobject();

            Result product = new Result();

            try
            {
                string url = string.Format("getQuote.json?apikey={0}&symbols={1}&fields=month,year,oneMonthLow,oneMonthHigh,fiftyTwoWkHigh,fiftyTwoWkLow,previousClose", Statics.BarchartAPI, Symbol);

                HttpResponseMessage response = await _client.GetAsync(url);

                // On a non-success status, data keeps the blank Rootobject created above and the
                // indexing below runs against it. If anything in the request, parsing or indexing
                // throws, the catch logs it and the blank Result is returned.
                if (response.IsSuccessStatusCode)
                {
                    data = JsonConvert.DeserializeObject<Rootobject>(await response.Content.ReadAsStringAsync());
                }

                product = data.results[0];
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return product;
        }

        /// <summary>
        /// Daily bars from the same calendar day one year back through today, with both dates
        /// written as eight digits in year, month, day order.
        /// </summary>
        public async Task<List<HistoricalResult>> GetHistorical(string Symbol)
        {
            HistoricalRootObject data = new HistoricalRootObject();

            List<HistoricalResult> historicalData = new List<HistoricalResult>();

            string enddate = string.Format("{0:yyyyMMdd}", DateTime.Today);

            string startdate = string.Format("{0:yyyyMMdd}", DateTime.Today.AddYears(-1));

            string url = string.Format("getHistory.json?apikey={0}&symbol={1}&type=daily&startDate={2}&endDate={3}", Statics.BarchartAPI, Symbol, startdate, enddate);

            try
            {
                HttpResponseMessage response = await _client.GetAsync(url);

                if (response.IsSuccessStatusCode)
                {
                    data = JsonConvert.DeserializeObject<HistoricalRootObject>(await response.Content.ReadAsStringAsync());
                }

                // On a non-success status this takes results from the blank HistoricalRootObject,
                // so the caller gets that object's default instead of the empty list created
                // above.
                historicalData = data.results;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return historicalData;
        }

        /// <summary>
        /// Same request and error flow as GetHistorical, but for the current day's five-minute
        /// bars.
        /// </summary>
        public async Task<List<HistoricalResult>> GetIntraday(string Symbol)
        {
            HistoricalRootObject data = new HistoricalRootObject();

            List<HistoricalResult> historicalData = new List<HistoricalResult>();

            string startdate = string.Format("{0:yyyyMMdd}", DateTime.Today);

            // Only a start date of today is given, so the feed returns today's five-minute bars up
            // to now.
            string url = string.Format("getHistory.json?apikey={0}&symbol={1}&type=minutes&interval=5&startDate={2}", Statics.BarchartAPI, Symbol, startdate);

            try
            {
                HttpResponseMessage response = await _client.GetAsync(url);

                if (response.IsSuccessStatusCode)
                {
                    data = JsonConvert.DeserializeObject<HistoricalRootObject>(await response.Content.ReadAsStringAsync());
                }

                historicalData = data.results;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return historicalData;
        }

        /// <summary>
        /// Two steps: GetSymbols supplies the contract list from WordPress, then all contracts are
        /// quoted in one request with only month and year as extra fields.
        /// </summary>
        public async Task<List<Result>> GetQuotes()
        {
            List<Result> products = new List<Result>();

            Rootobject data = new Rootobject();

            AnthemSymbol symbols = await _wordpressService.GetSymbols();

            string symbolString = string.Empty;

            // Each contract adds its Symbol, Month and Year run together with no separator, then a
            // comma, so the string always ends in a comma. This line is outside the try, so an
            // exception here reaches the caller.
            symbols.Contracts.ForEach(r => symbolString += r.Symbol + r.Month + r.Year + ",");

            try
            {
                string url = string.Format("getQuote.json?apikey={0}&symbols={1}&fields=month,year", Statics.BarchartAPI, symbolString);

                HttpResponseMessage response = await _client.GetAsync(url);

                if (response.IsSuccessStatusCode)
                {
                    data = JsonConvert.DeserializeObject<Rootobject>(await response.Content.ReadAsStringAsync());
                }

                products = data.results;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return products;
        }

        /// <summary>
        /// Maps a sector name to root symbols by exact, case-sensitive match. "Grains" shares its
        /// label with default, so any unlisted name, null included, gets the grains list. Where
        /// default sits among the cases does not matter: "Indicies", "Currencies", "Rates" and
        /// "All" still reach their own cases. "All" is the other lists joined in the order grains,
        /// energies, metals, meats, softs, indicies, currencies, rates.
        /// </summary>
        private List<string> GetContract(string sector)
        {
            List<string> contracts = new List<string>();

            switch (sector)
            {
                case "Energies":
                    contracts = new List<string>{"CL", "HO", "NG", "RB", "ZK", "QM" };
                    break;
                case "Metals":
                    contracts = new List<string> { "GC", "SI", "HG", "PL", "PA" };
                    break;
                case "Meats":
                    contracts = new List<string> { "LE", "GF", "HE", "DL"};
                    break;
                case "Softs":
                    contracts = new List<string> { "LS" };
                    break;
                case "Grains":
                default:
                    contracts = new List<string> {"ZC", "ZS", "ZM", "ZL", "ZW", "KE", "MW", "ZO", "ZR" };
                    break;

                case "Indicies":
                    contracts = new List<string> { "ES", "NQ", "YM", "QR", "EW", "GD"};
                    break;
                case "Currencies":
                    contracts = new List<string> { "BT", "B6", "D6", "J6", "S6", "E6", "A6", "M6", "N6", "T6", "L6", "R6"};
                    break;
                case "Rates":
                    contracts = new List<string> { "ZB", "UD", "ZN", "TN", "ZF", "ZT", "ZQ", "GE"};
                    break;

                case "All":
                    contracts = new List<string> { "ZC", "ZS", "ZM", "ZL", "ZW", "KE", "MW", "ZO", "ZR", "CL", "HO", "NG", "RB", "ZK", "QM", "GC", "SI", "HG", "PL", "PA", "LE", "GF", "HE", "DL", "LS", "ES", "NQ", "YM", "QR", "EW", "GD", "BT", "B6", "D6", "J6", "S6", "E6", "A6", "M6", "N6", "T6", "L6", "R6", "ZB", "UD", "ZN", "TN", "ZF", "ZT", "ZQ", "GE" };
                    break;
            }

            return contracts;
        }

        /// <summary>
        /// Runs synchronously and blocks on .Result for both requests. The first request, three
        /// entries per root, fills results. The second, ten entries per root with only symbol,
        /// name, month and year, fills shortResults.
        /// </summary>
        public List<CombinedProduct> GetSectorQuotes(string sector)
        {
            List<CombinedProduct> products = new List<CombinedProduct>();

            List<string> contracts = GetContract(sector);

            Rootobject data = new Rootobject();

            // For roots AB and CD this gives "AB*1,AB*2,AB*3,CD*1,CD*2,CD*3".
            string symbolString = string.Join(",", contracts.Select(x => string.Format("{0}*1,{0}*2,{0}*3", x)));

            try
            {
                string url = string.Format("getQuote.json?apikey={0}&symbols={1}&fields=month,year", Statics.BarchartAPI, symbolString);

                HttpResponseMessage response = _client.GetAsync(url).Result;

                if (response.IsSuccessStatusCode)
                {
                    data = JsonConvert.DeserializeObject<Rootobject>(response.Content.ReadAsStringAsync().Result);
                }


                // Results are grouped by whether their symbol starts with the root, in
                // contract-list order. Name and Product come from the first match, and Product
                // drops the last three characters of that symbol, so "ABCDE" gives "AB". If a root
                // has no match, results[0] throws and ends the loop, and the catch returns the
                // products built so far without shortResults.
                foreach (string contract in contracts)
                {
                    List<Result> results = data.results.Where(x => x.symbol.StartsWith(contract)).ToList();

                    products.Add(new CombinedProduct()
                    {
                        Name = results[0].name,
                        Product = results[0].symbol.Substring(0, results[0].symbol.Length - 3),
                        results = results
                    });
                }

                string contractString = string.Join(",", contracts.Select(x => string.Format("{0}*1,{0}*2,{0}*3,{0}*4,{0}*5,{0}*6,{0}*7,{0}*8,{0}*9,{0}*10", x)));

                string shortUrl = string.Format("getQuote.json?apikey={0}&symbols={1}&fields=month,year&only=symbol,name,month,year", Statics.BarchartAPI, contractString);

                HttpResponseMessage shortResponse = _client.GetAsync(shortUrl).Result;

                // The short list is optional: on a non-success status the products keep
                // shortResults unset. Entries are matched to products by equal name, not by
                // symbol.
                if (shortResponse.IsSuccessStatusCode)
                {
                    ShortRootObject shortData = JsonConvert.DeserializeObject<ShortRootObject>(shortResponse.Content.ReadAsStringAsync().Result);

                    foreach (CombinedProduct p in products)
                    {
                        p.shortResults = shortData.results.Where(x => p.Name == x.name).ToList();
                    }
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return products;
        }

        /// <summary>
        /// Quotes ten entries for one root in a single request and builds both results and
        /// shortResults from that response, so unlike GetSectorQuotes it makes no second request.
        /// Product is formed the same way, by dropping the last three characters of the first
        /// symbol. On any failure the blank CombinedProduct is returned.
        /// </summary>
        public CombinedProduct GetCombinedQuotes(string Symbol)
        {
            CombinedProduct data = new CombinedProduct();

            Rootobject products = new Rootobject();

            string contractString = string.Format("{0}*1,{0}*2,{0}*3,{0}*4,{0}*5,{0}*6,{0}*7,{0}*8,{0}*9,{0}*10", Symbol);

            try
            {
                string url = string.Format("getQuote.json?apikey={0}&symbols={1}&fields=month,year", Statics.BarchartAPI, contractString);

                HttpResponseMessage response = _client.GetAsync(url).Result;

                if (response.IsSuccessStatusCode)
                {
                    products = JsonConvert.DeserializeObject<Rootobject>(response.Content.ReadAsStringAsync().Result);
                }

                data = new CombinedProduct()
                {
                    Name = products.results[0].name,
                    Product = products.results[0].symbol.Substring(0, products.results[0].symbol.Length - 3),
                    results = products.results,
                    shortResults = products.results.Select(x => new ShortResult()
                    {
                        name = x.name,
                        symbol = x.symbol,
                        month = x.month,
                        year = x.year
                    }).ToList()
                };

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return data;
        }
    }
}
