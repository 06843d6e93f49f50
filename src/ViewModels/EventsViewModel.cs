/*
 * Fetches two sets of events from a WordPress service, "latest" and "archive", and sorts each
 * newest first. Each set is published as a bindable collection with a flag that says whether its
 * load succeeded. The load command runs the work on a thread-pool task, and the two requests run
 * one after the other. Each request has its own try block, so a failure in one does not stop the
 * other. A failure is reported to App Center and clears that set's flag, and the earlier
 * collection stays in place.
 */
using PriraZo.Services;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WordPressPCL.Models;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;

namespace PriraZo.ViewModels
{
    class EventsViewModel : BaseViewModel
    {
        private readonly WordpressService _wordpressService;

        public ICommand LoadEventsCommand { get; }

        private ObservableCollection<Event> _latestEvents = new ObservableCollection<Event>();
        public ObservableCollection<Event> LatestEvents
        {
            get
            {
                return _latestEvents;
            }
            set
            {
                _latestEvents = value;
                OnPropertyChanged(nameof(LatestEvents));
            }
        }

        private ObservableCollection<Event> _archiveEvents = new ObservableCollection<Event>();
        public ObservableCollection<Event> ArchiveEvents
        {
            get
            {
                return _archiveEvents;
            }
            set
            {
                _archiveEvents = value;
                OnPropertyChanged(nameof(ArchiveEvents));
            }
        }

        private bool _displayLatest;
        public bool DisplayLatest
        {
            get
            {
                return _displayLatest;
            }
            set
            {
                _displayLatest = value;
                OnPropertyChanged(nameof(DisplayLatest));
            }
        }

        private bool _displayArchive;
        public bool DisplayArchive
        {
            get
            {
                return _displayArchive;
            }
            set
            {
                _displayArchive = value;
                OnPropertyChanged(nameof(DisplayArchive));
            }
        }

        public EventsViewModel()
        {
            Title = "Events & Webinars";

            // The service comes from the common service locator, so it has to be available there
            // before this view model is constructed.
            _wordpressService = CommonServiceLocator.ServiceLocator.Current.GetInstance<WordpressService>();
            LoadEventsCommand = new Command(async () => await LoadEventsInBackground());
        }

        public async Task LoadEventsInBackground()
        {
            // Task.Run moves the whole load, including the property-change notifications, off the
            // calling thread.
            await Task.Run(() => LoadEventsAsync());
        }

        private async Task LoadEventsAsync()
        {
            try
            {
                IsBusy = true;
                var res = await _wordpressService.GetEventsAsync("latest");
                // Events are sorted by year, then by month number, then by day, all descending.
                // The month number is parsed from the three-letter name ("Mar" gives 3). The sort
                // only runs while the collection is built, so a month that fails to parse throws
                // inside this try block and is handled by the catch.
                LatestEvents = new ObservableCollection<Event>(
                    res.OrderByDescending(x => x.StartYear)
                    .ThenByDescending(x => DateTime.ParseExact(x.StartMonth, "MMM", CultureInfo.InvariantCulture).Month)
                    .ThenByDescending(x => x.StartDay));
                DisplayLatest = true;
            }
            catch (Exception e)
            {
                DisplayLatest = false;
                Crashes.TrackError(e);
            }
            finally
            {
                // IsBusy goes briefly back to false between the two requests, until the second
                // block sets it again.
                IsBusy = false;
            }
            try
            {
                IsBusy = true;
                var res = await _wordpressService.GetEventsAsync("archive");
                ArchiveEvents = new ObservableCollection<Event>(
                    res.OrderByDescending(x => x.StartYear)
                    .ThenByDescending(x => DateTime.ParseExact(x.StartMonth, "MMM", CultureInfo.InvariantCulture).Month)
                    .ThenByDescending(x => x.StartDay));
                DisplayArchive = true;
            }
            catch (Exception e)
            {
                DisplayArchive = false;
                Crashes.TrackError(e);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
