/*
 * Loads one product's combined quotes when LoadItemsCommand runs and copies its contracts into
 * results. Product is replaced as a whole and raises change events for itself and for
 * NameFormatted. results stays the same collection and is cleared and refilled, so a bound list
 * sees the change through collection events.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommonServiceLocator;
using PriraZo.Models.Barchart;
using PriraZo.Services;
using Xamarin.Forms;

namespace PriraZo.ViewModels
{
    /// <summary>
    /// One product's first ten contracts; results is filled in place, as the page watches it.
    /// </summary>
    public class QuoteProductViewModel : BaseViewModel
    {
        private readonly string _contract;

        public INavigation Navigation;
        public Command LoadItemsCommand { get; }
        public ObservableCollection<Result> results { get; } = new ObservableCollection<Result>();

        private CombinedProduct _product = new CombinedProduct();
        public CombinedProduct Product
        {
            get { return _product; }
            set
            {
                _product = value;
                OnPropertyChanged(nameof(Product));
                OnPropertyChanged(nameof(NameFormatted));
            }
        }

        /// <summary>
        /// With Name "Corn" and Product "ZC" this gives "Corn (ZC)", and a null name gives null.
        /// </summary>
        public string NameFormatted => Product.Name == null ? null : Product.Name + " (" + Product.Product + ")";

        public QuoteProductViewModel(string contract)
        {
            _contract = contract;
            Title = "Futures";
            LoadItemsCommand = new Command(async () =>
            {
                IsBusy = true;
                // GetCombinedQuotes runs through Task.Run, away from the calling thread. The await
                // returns to the caller's context, so results is changed there.
                Product = await Task.Run(() => ServiceLocator.Current.GetInstance<QuotesService>().GetCombinedQuotes(_contract));
                // The list is cleared before refilling, so contracts from an earlier load do not
                // remain.
                results.Clear();
                // An unknown product comes back without results.
                Product.results?.ForEach(results.Add);
                IsBusy = false;
            });
        }
    }
}
