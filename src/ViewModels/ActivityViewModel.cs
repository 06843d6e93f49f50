/*
 * Shows two lists of activities from the database, one for the current date and one for earlier
 * dates, with display heights derived from their item counts. The refresh command reloads both
 * lists. The update command saves a read flag without reloading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using PriraZo.Models;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;

namespace PriraZo.ViewModels
{
    class ActivityViewModel : BaseViewModel
    {
        public ObservableCollection<Activity> TodayList { get; private set; }
        public ObservableCollection<Activity> OlderList { get; private set; }
        public int TodayListHeight => ListHeight(TodayList);
        public int OlderListHeight => ListHeight(OlderList);

        /// <summary>
        /// Returns 150 for a null or empty list, otherwise 103 per item minus 15; three items give
        /// 3 × 103 − 15 = 294.
        /// </summary>
        private int ListHeight(ObservableCollection<Activity> List)
        {
            if (List == null || List.Count == 0)
            {
                return 150;
            }
            else
            {
                return (List.Count * 103) - 15;
            }
        }

        public Command RefreshListsCommand;
        public Command UpdateActivityCommand;

        public ActivityViewModel()
        {
            RefreshListsCommand = new Command(RefreshListItems);
            UpdateActivityCommand = new Command<ActivityUpdate>(UpdateActivity);
            TodayList = new ObservableCollection<Activity>();
            OlderList = new ObservableCollection<Activity>();
            RefreshListItems();
        }

        private void RefreshListItems()
        {
            var list = App.ActivityDB.GetItemsOnDate(DateTime.Now);
            // The lists are replaced with new collections rather than filled in place, so the four
            // notifications below are what make bindings pick up both lists and their new heights.
            TodayList = new ObservableCollection<Activity>(list);
            list = App.ActivityDB.GetItemsBeforeDate(DateTime.Now);
            OlderList = new ObservableCollection<Activity>(list);
            OnPropertyChanged("TodayList");
            OnPropertyChanged("OlderList");
            OnPropertyChanged("TodayListHeight");
            OnPropertyChanged("OlderListHeight");
        }

        private void UpdateActivity(ActivityUpdate parameters)
        {
            App.ActivityDB.UpdateReadCheckbox(parameters.ID, parameters.Read);
        }
    }
}
