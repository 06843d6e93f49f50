// Stand-in for the servers the app talks to (the market-data service and the company's WordPress
// site): one loopback web app answering the calls the app makes from the JSON files under data/.
using Microsoft.AspNetCore.Builder;

namespace PriraZo.Server
{
    public static class StubServer
    {
        /// <summary>Builds the server bound to the given url (default http://127.0.0.1:5080).</summary>
        public static WebApplication Create(string url = "http://127.0.0.1:5080", string[] args = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args ?? new string[0],
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            var data = Path.Combine(AppContext.BaseDirectory, "data");
            MarketData.Map(app, data);
            WordPressSite.Map(app, data);
            return app;
        }

        public static void Main(string[] args)
        {
            string url = "http://127.0.0.1:5080";
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--urls")
                {
                    url = args[i + 1];
                }
            }
            Create(url).Run();
        }
    }
}
