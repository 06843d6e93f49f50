using PriraZo.ViewModels;

namespace PriraZo.Views
{
    /// <summary>
    /// Lists the price-target posts.
    /// </summary>
    public class PriceTargetView : PostListView
    {
        public PriceTargetView() : base(nameof(WordpressNewsViewModel.PriceTargetPosts))
        {
        }
    }
}
