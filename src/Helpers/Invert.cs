using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriraZo.Helpers
{
    /// <summary>
    /// Turns a bool into its opposite, both ways.
    /// </summary>
    public class Invert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
