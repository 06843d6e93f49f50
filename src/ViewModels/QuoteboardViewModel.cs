using System.Collections.Generic;
using System.Threading.Tasks;
using CommonServiceLocator;
using PriraZo.Models.Barchart;
using PriraZo.Services;
using Xamarin.Forms;

namespace PriraZo.ViewModels
{
    /// <summary>
    /// The quoteboard: the products of one sector, each with its first three contracts.
    /// </summary>
    public class QuoteboardViewModel : BaseViewModel
    {
        public INavigation Navigation;
        public Command<string> LoadItemsCommand { get; }

        private List<CombinedProduct> _items;
        public List<CombinedProduct> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        public QuoteboardViewModel()
        {
            Title = "Quoteboard";
            LoadItemsCommand = new Command<string>(async sector =>
            {
                IsBusy = true;
                // GetSectorQuotes blocks on its requests, so it runs off the main thread.
                Items = await Task.Run(() => ServiceLocator.Current.GetInstance<QuotesService>().GetSectorQuotes(sector));
                IsBusy = false;
            });
        }
    }
}
