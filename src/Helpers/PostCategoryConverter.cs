/*
 * Returns the name of the first term in the first term list of an embedded post, or null when any
 * level is missing. WpTerm is a list of lists, which is why there are two FirstOrDefault calls.
 */
using System;
using System.Globalization;
using System.Linq;
using WordPressPCL.Models;
using Xamarin.Forms;

namespace PriraZo.Helpers
{
    /// <summary>
    /// A post's Embedded to the name of its first category.
    /// </summary>
    public class PostCategoryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as Embedded)?.WpTerm?.FirstOrDefault()?.FirstOrDefault()?.Name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
