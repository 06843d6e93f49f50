using PriraZo.ViewModels;

namespace PriraZo.Views
{
    /// <summary>
    /// Lists the action-alert posts.
    /// </summary>
    public class ActionAlertView : PostListView
    {
        public ActionAlertView() : base(nameof(WordpressNewsViewModel.ActionAlertPosts))
        {
        }
    }
}
