/*
 * Wraps a string of HTML in an HtmlWebViewSource so a WebView can bind to post content. A value
 * that is not a string gives a source whose Html is null, and converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriraZo.Helpers
{
    /// <summary>
    /// Rendered HTML to a source a WebView shows.
    /// </summary>
    public class HtmlWebviewSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new HtmlWebViewSource { Html = value as string };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
