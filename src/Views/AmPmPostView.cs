/*
 * Binds the card to the first AmPmPosts item at construction, or to null if there is none; later
 * reloads don't update it.
 */
using System.Linq;
using CommonServiceLocator;
using PriraZo.ViewModels;

namespace PriraZo.Views
{
    /// <summary>
    /// The newest AM/PM update post.
    /// </summary>
    public class AmPmPostView : PostCardView
    {
        public AmPmPostView()
        {
            BindingContext = ServiceLocator.Current.GetInstance<WordpressNewsViewModel>().AmPmPosts?.FirstOrDefault();
        }
    }
}
