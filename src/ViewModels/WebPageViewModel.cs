/*
 * Builds a view model whose WebView loads the given URL and fills the page in both directions,
 * under the given title.
 */
using Xamarin.Forms;

namespace PriraZo.ViewModels
{
    public class WebPageViewModel : BaseViewModel
    {
        public WebView webView { get; }

        public WebPageViewModel(string url, string title)
        {
            Title = title;
            webView = new WebView
            {
                Source = url,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
        }
    }
}
