/*
 * Strips tags from HTML and decodes entities for text bindings. Converting back throws, so
 * bindings must be one-way.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace PriraZo.Helpers
{
    /// <summary>
    /// Rendered HTML to plain text: tags dropped, entities decoded.
    /// </summary>
    public class HtmlConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Tags are removed before decoding, so an encoded "&lt;b&gt;" ends up as the text
            // "<b>". For example, "<p>A &amp; B</p>" becomes "A & B", and null gives "".
            return WebUtility.HtmlDecode(Regex.Replace(value as string ?? string.Empty, "<[^>]*>", string.Empty)).Trim();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
