using PriraZo.ViewModels;

namespace PriraZo.Views
{
    /// <summary>
    /// Lists the weekend reports.
    /// </summary>
    public class MarketPackView : PostListView
    {
        public MarketPackView() : base(nameof(WordpressNewsViewModel.WeekendReports))
        {
        }
    }
}
