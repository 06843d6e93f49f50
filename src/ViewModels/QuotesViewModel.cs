using System.Collections.Generic;
using CommonServiceLocator;
using PriraZo.Models.Barchart;
using PriraZo.Services;

namespace PriraZo.ViewModels
{
    /// <summary>
    /// The Futures tab: quotes of the site's symbols, loaded when the view model is made.
    /// </summary>
    public class QuotesViewModel : BaseViewModel
    {
        private List<Result> _quotesList;
        public List<Result> QuotesList
        {
            get { return _quotesList; }
            set
            {
                _quotesList = value;
                OnPropertyChanged(nameof(QuotesList));
            }
        }

        public QuotesViewModel()
        {
            LoadQuotes();
        }

        private async void LoadQuotes()
        {
            QuotesList = await ServiceLocator.Current.GetInstance<QuotesService>().GetQuotes();
        }
    }
}
