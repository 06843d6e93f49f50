/*
 * Holds the post lists the news views bind to, filled by LoadPostsAsyncCommand from the WordPress
 * service. The four requests run one after another in a fixed order, and each list is replaced,
 * with its change notification, as soon as its own request returns. A failure ends the remaining
 * requests, is sent to Crashes, and leaves the lists already loaded in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommonServiceLocator;
using Microsoft.AppCenter.Crashes;
using PriraZo.Services;
using PriraZo.Utils;
using WordPressPCL.Models;
using Xamarin.Forms;

namespace PriraZo.ViewModels
{
    /// <summary>
    /// The posts the home tabs show; IsBusy turns false once a load has set the two post dates.
    /// </summary>
    public class WordpressNewsViewModel : BaseViewModel
    {
        private readonly WordpressService _wordpressService = ServiceLocator.Current.GetInstance<WordpressService>();

        public ICommand LoadPostsAsyncCommand { get; }

        private IEnumerable<Post> _amPmPosts;
        public IEnumerable<Post> AmPmPosts
        {
            get { return _amPmPosts; }
            set
            {
                _amPmPosts = value;
                OnPropertyChanged(nameof(AmPmPosts));
            }
        }

        private IEnumerable<ZenlariaReport> _weekendReports;
        public IEnumerable<ZenlariaReport> WeekendReports
        {
            get { return _weekendReports; }
            set
            {
                _weekendReports = value;
                OnPropertyChanged(nameof(WeekendReports));
            }
        }

        private IEnumerable<Post> _priceTargetPosts;
        public IEnumerable<Post> PriceTargetPosts
        {
            get { return _priceTargetPosts; }
            set
            {
                _priceTargetPosts = value;
                OnPropertyChanged(nameof(PriceTargetPosts));
            }
        }

        private IEnumerable<Post> _actionAlertPosts;
        public IEnumerable<Post> ActionAlertPosts
        {
            get { return _actionAlertPosts; }
            set
            {
                _actionAlertPosts = value;
                OnPropertyChanged(nameof(ActionAlertPosts));
            }
        }

        private Post _selectedPost;
        public Post SelectedPost
        {
            get { return _selectedPost; }
            set
            {
                _selectedPost = value;
                OnPropertyChanged(nameof(SelectedPost));
            }
        }

        /// <summary>
        /// Read afresh from the first AM/PM post each time, and null when the list is null or
        /// empty; the AmPmPosts setter raises only its own name, so a binding to this date re-reads
        /// it only when something else prompts it.
        /// </summary>
        public DateTime? AM_PM_UpdatePostDate => AmPmPosts?.FirstOrDefault()?.Date;

        public DateTime? WeekendReportPostDate => WeekendReports?.FirstOrDefault()?.Date;

        public WordpressNewsViewModel()
        {
            // Command has no can-execute check here, so running it again while a load is in
            // progress starts a second, overlapping load.
            LoadPostsAsyncCommand = new Command(async () => await LoadPostsAsync());
        }

        private async Task LoadPostsAsync()
        {
            IsBusy = true;
            try
            {
                // This request goes first; if it throws, none of the other three lists is
                // requested.
                AmPmPosts = await _wordpressService.GetLatestPostsAsync(categories: new[] { Statics.AmPmUpdateCategoryId });
                WeekendReports = await _wordpressService.GetWeekendReportPostsAsync();
                PriceTargetPosts = await _wordpressService.GetLatestPostsAsync(categories: new[] { Statics.PriceTargetCategoryId });
                ActionAlertPosts = await _wordpressService.GetLatestPostsAsync(categories: new[] { Statics.ActionAlertCategoryId });
            }
            catch (Exception ex)
            {
                // No exception leaves the command, so a failed load shows only as lists that stay
                // as they were.
                Crashes.TrackError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
