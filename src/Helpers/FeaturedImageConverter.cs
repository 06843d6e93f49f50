/*
 * Maps an embedded post block to the SourceUrl of its first featured media for image binding. A
 * missing link at any level gives null. Converting back throws, so only one-way bindings work.
 */
using System;
using System.Globalization;
using System.Linq;
using WordPressPCL.Models;
using Xamarin.Forms;

namespace PriraZo.Helpers
{
    /// <summary>
    /// A post's Embedded to the address of its featured image.
    /// </summary>
    public class FeaturedImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as Embedded)?.WpFeaturedmedia?.FirstOrDefault()?.SourceUrl;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
