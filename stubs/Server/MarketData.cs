// Stand-in for the market-data service: quotes, price history, cash grain bids, weather and the Friday high-low-close feed, computed from data/ (roots, elevators, zips, api keys) and the clock.
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace PriraZo.Server
{
    public static class MarketData
    {
        record Root(string name, string months, double price, double tick);
        record Zip(string city, string state, double lat, double lon);
        record Elevator(int id, string company, string location, string address, string address2, string phone, string url, double lat, double lon, string[] roots);
        record Bar(DateTime time, double open, double high, double low, double close, long volume);

        /// <summary>
        /// Unlike the real market-data service, which reports actual trades, bids and observations,
        /// every price, bid and weather reading here is computed from the reference files, the
        /// local clock and hashes of the symbol, date, elevator or zip code. The same request at
        /// the same moment therefore gives the same numbers.
        /// </summary>
        public static void Map(WebApplication app, string dataDir)
        {
            T Load<T>(string file) => JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(dataDir, file)));
            var roots = Load<Dictionary<string, Root>>("roots.json");
            var zips = Load<Dictionary<string, Zip>>("zips.json");
            var elevators = Load<List<Elevator>>("elevators.json");
            var keys = Load<HashSet<string>>("apikeys.json");

            // Every call but the Friday feed needs a known apikey; each request gets the clock once.
            void Get(string path, Func<Market, HttpRequest, object> answer) => app.MapGet(path, (HttpRequest rq) =>
                keys.Contains(rq.Query["apikey"].ToString())
                    ? Results.Json(new { results = answer(new Market(roots, DateTime.Now), rq) })
                    : Results.Json(new { error = "Invalid API key." }, statusCode: 401));

            Get("/getQuote.json", (m, rq) =>
            {
                string[] fields = List(rq, "fields"), only = List(rq, "only");
                return List(rq, "symbols").Select(m.Resolve).Where(c => c != null).Select(c =>
                {
                    var row = m.Quote(c, fields);
                    return only.Length == 0 ? row : row.Where(kv => only.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value);
                }).ToList();
            });

            Get("/getHistory.json", (m, rq) =>
            {
                var c = m.Resolve(rq.Query["symbol"].ToString());
                if (c == null)
                {
                    return new object[0];
                }
                DateTime? start = Date(rq, "startDate");
                var day = m.LastSession(start ?? m.Today);
                var bars = rq.Query["type"] == "minutes" ? m.Session(c, day, m.BarsOn(day)) : m.Dailies(c, start ?? m.Today.AddYears(-1), Date(rq, "endDate") ?? m.Today);
                return bars.Select(b => new { symbol = c.Symbol, timestamp = b.time, tradingDay = b.time.Date, b.open, b.high, b.low, b.close, b.volume });
            });

            Get("/getGrainBids.json", (m, rq) =>
            {
                if (!zips.TryGetValue(rq.Query["zipCode"].ToString(), out var z))
                {
                    return new object[0];
                }
                var day = m.LastSession(m.Today);
                return elevators.Select(e => (e, miles: Miles(z.lat, z.lon, e.lat, e.lon))).Where(x => x.miles <= 100).OrderBy(x => x.miles).Select(x => new
                {
                    x.e.id, x.e.company, x.e.location, x.e.address, x.e.address2, x.e.phone, x.e.url,
                    distance = Math.Round(x.miles, 1),
                    basisTimestamp = day.AddMinutes(510 + 5 * m.BarsOn(day)),
                    bids = x.e.roots.SelectMany(r => Enumerable.Range(1, 3).Select(n => m.Resolve(r + "*" + n))).Select(c =>
                    {
                        // No elevator quotes this basis. It is fixed by a hash of the elevator id
                        // and the contract symbol, so it falls in [-0.8, 0.1) and never changes
                        // for that pair. The cash price is the computed daily close divided by 100
                        // plus that basis.
                        double basis = Math.Round(-0.8 + 0.9 * Hash(x.e.id + c.Symbol), 2);
                        var month = new DateTime(c.Year, c.Month, 1);
                        return new
                        {
                            commodity_display_name = roots[c.Root].name,
                            cashprice = Math.Round(m.Daily(c, day).close / 100 + basis, 4),
                            basis,
                            deliveryStart = month,
                            deliveryEnd = month.AddMonths(1).AddDays(-1)
                        };
                    })
                });
            });

            Get("/getWeather.json", (m, rq) =>
            {
                // Nothing here is an observed reading. The key includes the date and hour, so the
                // hashed sky, humidity, wind and hourly temperature noise stay the same for every
                // request within one clock hour at a zip code, and change on the next hour.
                string zip = rq.Query["zipCode"].ToString(), key = zip + m.Now.ToString("yyyyMMddHH");
                if (!zips.TryGetValue(zip, out var z))
                {
                    return new object[0];
                }
                // Seasonal and daily swing by latitude, plus a drift per day and hour.
                double temp = 52 - 1.6 * (z.lat - 40) - 24 * Math.Cos(2 * Math.PI * (m.Now.DayOfYear - 18) / 365.25)
                    + 9 * Math.Cos(2 * Math.PI * (m.Now.Hour - 15) / 24) + 5 * Normal(zip + m.Today.ToString("yyyyMMdd")) + Normal(key);
                var skies = new[] { "Clear", "Partly Cloudy", "Mostly Cloudy", "Overcast", temp < 33 ? "Light Snow" : "Light Rain" };
                var winds = new[] { "N", "NE", "E", "SE", "S", "SW", "W", "NW" };
                return new[]
                {
                    new
                    {
                        zipCode = zip, z.city, z.state,
                        temperature = (int)Math.Round(temp),
                        description = skies[(int)(Hash(key + "s") * skies.Length)],
                        humidity = 35 + (int)(55 * Hash(key + "h")),
                        windSpeed = 2 + (int)(18 * Hash(key + "w")),
                        windDirection = winds[(int)(Hash(key + "d") * winds.Length)]
                    }
                };
            });

            // Friday feed: [["yyyy-MM-dd",high,low,close],...] for the weeks ending on the last 52 Fridays.
            app.MapGet("/", (HttpRequest rq) =>
            {
                var m = new Market(roots, DateTime.Now);
                var c = m.Resolve(rq.Query["symbol"].ToString());
                if (rq.Query["id"] != "friday-hl" || c == null)
                {
                    return Results.NotFound();
                }
                var friday = m.LastSession(m.Today);
                friday = friday.AddDays(-(((int)friday.DayOfWeek + 2) % 7));
                return Results.Json(m.Dailies(c, friday.AddDays(-7 * 52 + 3), friday)
                    .GroupBy(b => b.time.AddDays(5 - (int)b.time.DayOfWeek))
                    .Select(w => new object[] { w.Key.ToString("yyyy-MM-dd"), w.Max(b => b.high), w.Min(b => b.low), w.Last().close }));
            });
        }

        static string[] List(HttpRequest rq, string name) => rq.Query[name].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        static DateTime? Date(HttpRequest rq, string name) => DateTime.TryParseExact(rq.Query[name].ToString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

        static double Miles(double lat1, double lon1, double lat2, double lon2)
        {
            double r = Math.PI / 180, a = Math.Pow(Math.Sin((lat2 - lat1) * r / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin((lon2 - lon1) * r / 2), 2);
            return 2 * 3958.8 * Math.Asin(Math.Sqrt(a));
        }

        /// <summary>A number in [0,1) fixed by the key (FNV-1a, then mixed), so every answer is reproducible.</summary>
        static double Hash(string key)
        {
            ulong h = 14695981039346656037;
            foreach (char ch in key)
            {
                h = (h ^ ch) * 1099511628211;
            }
            h = (h ^ (h >> 33)) * 0xff51afd7ed558ccd;
            h = (h ^ (h >> 33)) * 0xc4ceb9fe1a85ec53;
            return ((h ^ (h >> 33)) >> 11) / (double)(1UL << 53);
        }

        static double Normal(string key) => (Hash(key + "a") + Hash(key + "b") + Hash(key + "c") + Hash(key + "d") - 2) * Math.Sqrt(3);

        record Contract(string Root, int Year, int Month)
        {
            public string Symbol => Root + Market.Codes[Month - 1] + (Year % 100).ToString("00");
        }

        /// <summary>Prices at one moment: sessions run 08:30-13:20 local on weekdays in 58 five-minute bars.</summary>
        sealed class Market(Dictionary<string, Root> roots, DateTime now)
        {
            public const string Codes = "FGHJKMNQUVXZ";
            const int Bars = 58;

            public DateTime Now => DateTime.SpecifyKind(now, DateTimeKind.Unspecified);
            public DateTime Today => Now.Date;

            /// <summary>ZCH27, or ROOT*n: the n-th listed month not yet expired (a contract expires on its month's 15th); *0 is the front month.</summary>
            public Contract Resolve(string symbol)
            {
                var s = symbol.Trim().ToUpperInvariant();
                var m = Regex.Match(s, @"^(\w+)\*(\d+)$");
                if (m.Success && roots.TryGetValue(m.Groups[1].Value, out var root))
                {
                    int n = Math.Max(1, int.Parse(m.Groups[2].Value));
                    for (var d = new DateTime(Today.Year, Today.Month, 1); ; d = d.AddMonths(1))
                    {
                        if (root.months.Contains(Codes[d.Month - 1]) && Today < d.AddDays(14) && --n == 0)
                        {
                            return new Contract(m.Groups[1].Value, d.Year, d.Month);
                        }
                    }
                }
                m = Regex.Match(s, @"^(\w+)([FGHJKMNQUVXZ])(\d\d)$");
                return m.Success && roots.ContainsKey(m.Groups[1].Value) ? new Contract(m.Groups[1].Value, 2000 + int.Parse(m.Groups[3].Value), Codes.IndexOf(m.Groups[2].Value[0]) + 1) : null;
            }

            public int BarsOn(DateTime day) => day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday || day > Today ? 0
                : day < Today ? Bars : Math.Clamp((int)(Now - day.AddMinutes(510)).TotalMinutes / 5, 0, Bars);

            /// <summary>The latest day on or before the given one whose session has begun.</summary>
            public DateTime LastSession(DateTime day)
            {
                for (day = day > Today ? Today : day; BarsOn(day) == 0; day = day.AddDays(-1)) { }
                return day;
            }

            DateTime PreviousWeekday(DateTime day)
            {
                do day = day.AddDays(-1); while (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday);
                return day;
            }

            double Round(Contract c, double v) => Math.Round(Math.Round(v / roots[c.Root].tick) * roots[c.Root].tick, 8);

            /// <summary>A day's settlement: the root's level moved by slow waves, the contract's spread and the day's noise.</summary>
            double Settle(Contract c, DateTime day)
            {
                double t = (day - new DateTime(2000, 1, 1)).TotalDays, x = 0.04 * (Hash(c.Symbol) - 0.5) + 0.008 * Normal(c.Symbol + day.ToString("yyyyMMdd"));
                int[] periods = { 9, 31, 97, 211, 467 };
                for (int k = 0; k < periods.Length; k++)
                {
                    x += 0.012 * (k + 1) * Math.Sin(2 * Math.PI * (t / periods[k] + Hash(c.Root + k)));
                }
                return Round(c, roots[c.Root].price * Math.Exp(x));
            }

            /// <summary>The first count bars of a day's session: a bridge from the previous settlement to this one.</summary>
            public List<Bar> Session(Contract c, DateTime day, int count)
            {
                double open = Settle(c, PreviousWeekday(day)), close = Settle(c, day), prev = open;
                var walk = new double[Bars + 1];
                for (int i = 1; i <= Bars; i++)
                {
                    walk[i] = walk[i - 1] + Normal(c.Symbol + day.ToString("yyyyMMdd") + i);
                }
                var bars = new List<Bar>();
                for (int i = 1; i <= count; i++)
                {
                    string key = c.Symbol + day.ToString("yyyyMMdd") + "/" + i;
                    double v = Round(c, open + (close - open) * i / Bars + 0.0015 * open * (walk[i] - walk[Bars] * i / Bars));
                    bars.Add(new Bar(day.AddMinutes(510 + 5 * (i - 1)), prev, Round(c, Math.Max(prev, v) * (1 + 0.0006 * Hash(key + "h"))),
                        Round(c, Math.Min(prev, v) * (1 - 0.0006 * Hash(key + "l"))), v, 20 + (long)(400 * Hash(key + "v"))));
                    prev = v;
                }
                return bars;
            }

            public Bar Daily(Contract c, DateTime day)
            {
                var b = Session(c, day, BarsOn(day));
                return new Bar(day, b[0].open, b.Max(x => x.high), b.Min(x => x.low), b[^1].close, b.Sum(x => x.volume));
            }

            public List<Bar> Dailies(Contract c, DateTime from, DateTime to)
            {
                var days = new List<Bar>();
                for (var d = from.Date; d <= to; d = d.AddDays(1))
                {
                    if (BarsOn(d) > 0)
                    {
                        days.Add(Daily(c, d));
                    }
                }
                return days;
            }

            public Dictionary<string, object> Quote(Contract c, string[] fields)
            {
                var day = LastSession(Today);
                var bar = Daily(c, day);
                double previous = Settle(c, PreviousWeekday(day));
                var row = new Dictionary<string, object>
                {
                    ["symbol"] = c.Symbol, ["name"] = roots[c.Root].name, ["lastPrice"] = bar.close,
                    ["netChange"] = Math.Round(bar.close - previous, 8), ["percentChange"] = Math.Round((bar.close - previous) / previous * 100, 2),
                    ["open"] = bar.open, ["high"] = bar.high, ["low"] = bar.low, ["volume"] = bar.volume,
                    ["tradeTimestamp"] = day.AddMinutes(510 + 5 * BarsOn(day))
                };
                foreach (var f in fields)
                {
                    var range = f.StartsWith("oneMonth") ? Dailies(c, day.AddMonths(-1), day) : f.StartsWith("fiftyTwoWk") ? Dailies(c, day.AddYears(-1), day) : null;
                    object value = f switch
                    {
                        "month" => CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(c.Month),
                        "year" => c.Year,
                        "previousClose" => previous,
                        "oneMonthLow" or "fiftyTwoWkLow" => range.Min(b => b.low),
                        "oneMonthHigh" or "fiftyTwoWkHigh" => range.Max(b => b.high),
                        _ => null
                    };
                    if (value != null)
                    {
                        row[f] = value;
                    }
                }
                return row;
            }
        }
    }
}
