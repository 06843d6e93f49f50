using System;

namespace PriraZo.Utils
{
    /// <summary>
    /// Server addresses and keys. Every address follows PRIRAZO_SERVER_URL, read on each use.
    /// </summary>
    public static class Statics
    {
        public static string ServerUrl => (Environment.GetEnvironmentVariable("PRIRAZO_SERVER_URL") ?? "http://127.0.0.1:5080/").TrimEnd('/') + "/";

        public static string MarketDataUrl => ServerUrl;

        public static string FridayHlcUrl => ServerUrl;

        public static string WordpressUrl => ServerUrl + "wp-json/";

        public const string BarchartAPI = "demo-key";

        public const int AmPmUpdateCategoryId = 3;

        public const int PriceTargetCategoryId = 4;

        public const int ActionAlertCategoryId = 5;
    }
}
