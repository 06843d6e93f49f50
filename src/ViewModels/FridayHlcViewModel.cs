/*
 * Builds the HTML for a web view from an embedded template and sets it once, in the constructor,
 * as the bindable Source. The template is filled with a height and two quote data series fetched
 * over HTTP. Each series comes from a blocking request with a ten-second timeout, so the
 * constructor can wait on both requests in turn. The base URL comes from the platform's IBaseUrl
 * service, so relative references in the page resolve against it.
 */
using System;
using System.IO;
using System.Reflection;
using Xamarin.Forms;
using PriraZo.Interfaces;
using System.Net.Http.Headers;
using System.Net.Http;
using Microsoft.AppCenter.Crashes;

namespace PriraZo.ViewModels
{
    class FridayHlcViewModel : BaseViewModel
    {
        WebViewSource _Source;
        public WebViewSource Source
        {
            set { _Source = value; OnPropertyChanged("Source"); }
            get { return _Source; }
        }

        public FridayHlcViewModel()
        {
            Title = "Friday High-Low-Close";
            Source = GenerateHtmlWebViewSource();
        }

        private HtmlWebViewSource GenerateHtmlWebViewSource()
        {
            // Main page height minus 100, as text; a height of 700 gives "600".
            var HtmlHeight = (Convert.ToInt32(Xamarin.Forms.Application.Current.MainPage.Height) - 100).ToString();
            var SoybeanData = GetQuoteData("ZS*0");
            var CornData = GetQuoteData("ZC*0");
            var baseUrl = DependencyService.Get<IBaseUrl>().Get();
            var fileContents = "";

            // The template is read from the assembly's embedded resource named "FridayHlc.html".
            using (Stream stream = this.GetType().GetTypeInfo().Assembly.GetManifestResourceStream("FridayHlc.html"))
            using (StreamReader reader = new StreamReader(stream))
            {
                fileContents = reader.ReadToEnd();
            }
            // Each bracketed placeholder in the template is swapped for its value, and every
            // occurrence is replaced.
            var htmlString = fileContents.Replace("[#height#]", HtmlHeight).Replace("[#SoybeanData#]", SoybeanData).Replace("[#CornData#]", CornData);
            return new HtmlWebViewSource()
            {
                BaseUrl = baseUrl,
                Html = htmlString
            };

        }

        private string GetQuoteData(string symbol)
        {
            // Non-success responses and failed requests leave this empty JSON array, so the chart
            // still receives valid data.
            var data = "[]";
            using (var client = new HttpClient
            {
                BaseAddress = new Uri(Utils.Statics.FridayHlcUrl + "?id=friday-hl&symbol=" + symbol)
            })
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.Timeout = TimeSpan.FromSeconds(10);

                try
                {
                    using (var response = client.GetAsync("").Result) // Blocking call
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            data = response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
            // Rewrites each quoted string that opens an array element into a JavaScript Date.parse
            // call, so ["X",1] becomes [Date.parse('X'),1] and the page works with numeric
            // timestamps.
            return data.Replace("[\"", "[Date.parse('").Replace("\",", "'),");

        }
    }
}
