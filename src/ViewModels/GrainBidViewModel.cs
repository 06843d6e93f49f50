/*
 * Fetches grain bids near the app's zip code from a market data service, groups each elevator's
 * bids by commodity name, and exposes the elevators as an observable collection. The constructor
 * starts a background load, while LoadItemsCommand reloads on whichever thread runs the command.
 * Both paths go through GetBids. GetBids returns an empty list when the device is offline or when
 * the request or parsing fails before the results are taken. When offline, it also replaces the
 * menu's detail page with a no-internet page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using PriraZo.Models.Barchart;
using PriraZo.Pages;
using PriraZo.Utils;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace PriraZo.ViewModels
{
    public class GrainBidViewModel : BaseViewModel
    {
        public INavigation Navigation;
        public ObservableCollection<Elevator> Items { get; set; }
        public Command LoadItemsCommand { get; set; }

        List<Elevator> items = new List<Elevator>();

        public GrainBidViewModel()
        {
            Title = "Nearby Locations";
            Items = new ObservableCollection<Elevator>();
            LoadItemsCommand = new Command(() => ExecuteLoadItemsCommand());

            // Not awaited, so the constructor returns at once; Items is replaced and announced
            // when the background fetch finishes.
            LoadItemsInBackground();
        }

        private List<Elevator> GetBids()
        {
            var bids = new List<Elevator>();
            if (CrossConnectivity.Current.IsConnected)
            {
                // IsBusy stays true for the whole request and grouping, and is reset after either
                // success or a caught error.
                base.IsBusy = true;
                GrainBidRootObject result = new GrainBidRootObject();
                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                };


                // The request URL carries the service key and App.ZipCode as query parameters, so
                // the bids depend on the zip code at the moment of the call.
                var URL = Utils.Statics.MarketDataUrl + "getGrainBids.json?apikey=" + Utils.Statics.BarchartAPI + "&zipCode=" + App.ZipCode;

                try
                {
                    Analytics.TrackEvent("Requesting Grain Bid details");

                    WebRequest request = WebRequest.Create(URL);
                    request.Method = "GET";
                    // The timeout is in milliseconds, so a server that takes longer than three
                    // seconds raises an exception, which the catch below reports.
                    request.Timeout = 3000;

                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        using (System.IO.Stream s = response.GetResponseStream())
                        {
                            using (System.IO.StreamReader sr = new System.IO.StreamReader(s))
                            {
                                var content = sr.ReadToEnd();

                                // With NullValueHandling.Ignore, null JSON values leave the
                                // matching properties at their defaults instead of assigning null.
                                result = JsonConvert.DeserializeObject<GrainBidRootObject>(content, settings);
                            }
                        }
                    }

                    bids = result.results;

                    // Builds Bids from the flat bids list, one entry per distinct display name.
                    // For example, Corn, Soybeans, Corn gives two entries: Corn with both Corn
                    // bids and Soybeans with one. The Any check skips the repeated name.
                    foreach (var elevator in bids)
                    {
                        elevator.Bids = new List<SingleProductBids>();
                        foreach (var bid in elevator.bids)
                        {
                            var bidName = bid.commodity_display_name;
                            if (!elevator.Bids.Any(x => x.name == bidName))
                            {
                                var newBid = new SingleProductBids()
                                {
                                    name = bidName,
                                    bids = elevator.bids.Where(x => x.commodity_display_name.Equals(bidName)).ToList()
                                };

                                elevator.Bids.Add(newBid);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // An error thrown after bids was assigned still returns the fetched elevators,
                    // with Bids filled only for those grouped before the error.
                    Crashes.TrackError(ex);
                }
                base.IsBusy = false;
            }
            else
            {
                // The load runs on a worker thread, and pages change only on the main thread.
                Device.BeginInvokeOnMainThread(() => (Application.Current.MainPage as Pages.Menu).Detail = new NavigationPage(new NoInternetPage("Quotes are unavailable at this time.")));
            }
            return bids;
        }

        private async Task ExecuteLoadItemsCommandAsync()
        {
            // Empties the list and announces it first, so the view clears while the fetch runs.
            Items = new ObservableCollection<Elevator>();
            OnPropertyChanged(nameof(Items));
            // GetItemsAsync does its work synchronously inside Task.FromResult, so the fetch runs
            // on the worker thread started by LoadItemsInBackground.
            var items = await GetItemsAsync();
            Items = new ObservableCollection<Elevator>(items);
            OnPropertyChanged(nameof(Items));
        }

        private void ExecuteLoadItemsCommand()
        {
            // Runs the request on the thread that executes the command and blocks it until a
            // response arrives or the timeout passes.
            Items = new ObservableCollection<Elevator>(GetBids());
            OnPropertyChanged(nameof(Items));
        }

        private async Task<IEnumerable<Elevator>> GetItemsAsync()
        {
            return await Task.FromResult(GetBids());
        }

        private async Task LoadItemsInBackground()
        {
            // Task.Run unwraps the task returned by the async lambda, so this await lasts until
            // the whole load completes.
            await Task.Run(() => ExecuteLoadItemsCommandAsync());
        }
    }
}
