/*
 * Fetches the weather once, when the view is built, and fills three labels from the first result.
 * If the zip code is still "00000", it waits for the current zip code to load before making the
 * request.
 */
using System;
using System.Net.Http;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using PriraZo.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Views
{
    /// <summary>
    /// Current weather for App.ZipCode from the market-data server.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeWeatherView : ContentView
    {
        public HomeWeatherView()
        {
            InitializeComponent();
            LoadWeather();
        }

        async void LoadWeather()
        {
            try
            {
                if (App.ZipCode == "00000")
                {
                    await App.LoadCurrentZip();
                }
                using (var client = new HttpClient())
                {
                    var json = await client.GetStringAsync(Statics.MarketDataUrl + "getWeather.json?apikey=" + Statics.BarchartAPI + "&zipCode=" + App.ZipCode);
                    // A missing "results" key and an empty results array both give null here, and
                    // the labels then keep their initial text.
                    var weather = JObject.Parse(json)["results"]?.First;
                    if (weather != null)
                    {
                        Place.Text = weather["city"] + ", " + weather["state"] + " " + weather["zipCode"];
                        Temperature.Text = weather["temperature"] + "°F " + weather["description"];
                        Conditions.Text = "Humidity " + weather["humidity"] + "%, wind " + weather["windDirection"] + " " + weather["windSpeed"] + " mph";
                    }
                }
            }
            catch (Exception ex)
            {
                // Zip lookup, network and parsing failures all end here, because an async void
                // method has no caller that could catch them.
                Crashes.TrackError(ex);
            }
        }
    }
}
