/*
 * Tracks which of five home tabs is selected, using boolean flags that are kept mutually
 * exclusive, and sets the page title to match the selected tab. ChangeTab maps a tab label to its
 * flag, and unknown labels fall back to Home. On construction, the view model starts a news view
 * model's post load and listens for that model's busy flag to drop. It then records whether the
 * weekend report post is newer than the AM/PM update post. Refresh rebuilds the whole main page
 * instead of reloading any data.
 */
using System;
using System.Windows.Input;
using CommonServiceLocator;
using PriraZo.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriraZo.ViewModels
{
    public class HomeTabViewModel : BaseViewModel
    {
        public INavigation Navigation;

        /// <summary>
        /// Backing flags for the tabs. ChangeSelectedTab clears all five and then sets one.
        /// </summary>
        private bool _Home;
        private bool _MarketPack;
        private bool _Alerts;
        private bool _Quotes;
        private bool _PriceTargets;


        public ICommand ChangeTab { get; set; }
        public ICommand RefreshCommand { get; set; }

        /// <summary>
        /// The setters change Title only when set to true, so clearing a flag leaves the title of
        /// the last selected tab in place.
        /// </summary>
        public bool Home
        {
            get
            {
                return this._Home;
            }

            set
            {
                this._Home = value;
                if (this._Home == true)
                {
                    this.Title = "Zenlaria";
                }
                this.OnPropertyChanged("Home");
            }
        }

        public bool Quotes
        {
            get
            {
                return this._Quotes;
            }

            set
            {
                this._Quotes = value;
                if (this._Quotes == true)
                {
                    this.Title = "Quotes";
                }
                this.OnPropertyChanged("Quotes");
            }
        }

        public bool MarketPack
        {
            get
            {
                return this._MarketPack;
            }

            set
            {
                this._MarketPack = value;
                if (this._MarketPack == true)
                {
                    this.Title = "Zenlaria Reports";
                }
                this.OnPropertyChanged("MarketPack");
            }
        }

        public bool PriceTargets
        {
            get
            {
                return this._PriceTargets;
            }

            set
            {
                this._PriceTargets = value;
                if (this._PriceTargets == true)
                {
                    this.Title = "Price Targets";
                }
                this.OnPropertyChanged("PriceTargets");
            }
        }

        public bool Alerts
        {
            get
            {
                return this._Alerts;
            }

            set
            {
                this._Alerts = value;
                if (this._Alerts == true)
                {
                    this.Title = "Action Alerts";
                }

                this.OnPropertyChanged("Alerts");
            }
        }

        /// <summary>
        /// Set only from the news view model's change handler, and only when both post dates are
        /// known.
        /// </summary>
        private bool _IsWeekendReportMostRecent;
        public bool IsWeekendReportMostRecent
        {
            get
            {
                return this._IsWeekendReportMostRecent;
            }

            set
            {
                this._IsWeekendReportMostRecent = value;
                this.OnPropertyChanged("IsWeekendReportMostRecent");
            }
        }

        /// <summary>
        /// Resolved from the service locator when the object is created, before the constructor
        /// body runs.
        /// </summary>
        private WordpressNewsViewModel _WordpressNewsVM = ServiceLocator.Current.GetInstance<WordpressNewsViewModel>();

        public HomeTabViewModel(string SelectedTab)
        {
            // Selects the initial tab before the commands exist, so Title is already set when the
            // view binds.
            this.ChangeSelectedTab(SelectedTab);
            this.ChangeTab = new Xamarin.Forms.Command<string>(this.ChangeSelectedTab);

            // The command accepts a tab label, but Refresh ignores it and always rebuilds the
            // menu.
            this.RefreshCommand = new Xamarin.Forms.Command<string>(this.Refresh);
            this.IsBusy = true;

            // The handler is attached before the load starts, so a busy change raised during the
            // load is not missed.
            this._WordpressNewsVM.PropertyChanged += this._WordpressNewsVM_PropertyChanged;
            this._WordpressNewsVM.LoadPostsAsyncCommand.Execute(null);
            this.IsBusy = false;
        }

        private void Refresh(string CurrentTab)
        {
            Application.Current.MainPage = new Pages.Menu();
        }

        private void _WordpressNewsVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Acts only when IsBusy is the property that changed and is now false, meaning the
            // post load has ended.
            if (e.PropertyName.Equals("IsBusy") && !this._WordpressNewsVM.IsBusy)
            {
                // If either date is missing, the flag keeps its previous value.
                if (this._WordpressNewsVM.WeekendReportPostDate.HasValue && this._WordpressNewsVM.AM_PM_UpdatePostDate.HasValue)
                {
                    // A weekend report dated later than the update gives true. Equal dates give
                    // false, because the comparison is strict.
                    this.IsWeekendReportMostRecent = this._WordpressNewsVM.WeekendReportPostDate.GetValueOrDefault() > this._WordpressNewsVM.AM_PM_UpdatePostDate.GetValueOrDefault();
                }
            }
        }


        private void ChangeSelectedTab(string NewTab)
        {
            // One tab at a time: the others are switched off first.
            this.Home = this.MarketPack = this.Alerts = this.Quotes = this.PriceTargets = false;
            // Labels must match exactly. For example, "Quotes & Charts" sets Quotes and the title
            // "Quotes". Any other label, null included, falls through to Home.
            switch (NewTab)
            {
                case "Home":
                    this.Home = true;
                    break;
                case "Zenlaria Reports":
                    this.MarketPack = true;
                    break;
                case "Action Alerts":
                    this.Alerts = true;
                    break;
                case "Quotes & Charts":
                    this.Quotes = true;
                    break;
                case "Price Targets":
                    this.PriceTargets = true;
                    break;
                default:
                    this.Home = true;
                    break;
            }
        }
    }
}
