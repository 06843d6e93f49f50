/*
 * Loads the sales-tracker products from the WordPress service as soon as the view model is
 * constructed, and fetches one product's details each time SelectedId is set. Both loads raise
 * IsBusy around their request and send any failure to Crashes instead of throwing. Products,
 * SelectedProductDetails and IsNothingSelected have private setters that raise nothing, so the
 * loads raise those change notifications themselves after replacing the values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommonServiceLocator;
using Microsoft.AppCenter.Crashes;
using PriraZo.Services;
using WordPressPCL.Models;

namespace PriraZo.ViewModels
{
    /// <summary>
    /// The signed-in user's sales-tracker products, and the sales tables of the one picked.
    /// </summary>
    public class SalesTrackerViewModel : BaseViewModel
    {
        private readonly WordpressService _wordpressService = ServiceLocator.Current.GetInstance<WordpressService>();

        public ObservableCollection<STProduct> Products { get; private set; } = new ObservableCollection<STProduct>();

        public List<STProductDetails> SelectedProductDetails { get; private set; }

        public bool IsNothingSelected { get; private set; }

        private int _selectedId;
        public int SelectedId
        {
            get { return _selectedId; }
            set
            {
                _selectedId = value;
                // The load starts without being awaited, so the setter returns before the details
                // arrive; picking again starts a second load, and whichever load finishes last
                // sets SelectedProductDetails.
                LoadProductAsync(value);
            }
        }

        public SalesTrackerViewModel()
        {
            Title = "Sales Tracker";
            // The task is not awaited, but LoadProductsAsync catches its own exceptions, so a
            // failed request only leaves Products empty.
            LoadProductsAsync();
        }

        private async Task LoadProductsAsync()
        {
            try
            {
                IsBusy = true;
                var result = await _wordpressService.GetSalesTracker();
                // A new collection replaces the old one rather than being filled in place, so
                // bindings see it only through the notification raised next.
                Products = new ObservableCollection<STProduct>(result.Products);
                OnPropertyChanged(nameof(Products));
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task LoadProductAsync(int id)
        {
            try
            {
                IsBusy = true;
                var result = await _wordpressService.GetSalesTrackerProduct(id);
                SelectedProductDetails = result.Details;
            }
            catch (Exception e)
            {
                // Clearing here keeps a failed load from leaving the previously picked product's
                // tables on screen.
                SelectedProductDetails = null;
                Crashes.TrackError(e);
            }
            finally
            {
                // Runs after success and failure alike; a null list or one with zero rows both
                // count as nothing selected.
                IsNothingSelected = SelectedProductDetails == null || SelectedProductDetails.Count == 0;
                OnPropertyChanged(nameof(SelectedProductDetails));
                OnPropertyChanged(nameof(IsNothingSelected));
                IsBusy = false;
            }
        }
    }
}
