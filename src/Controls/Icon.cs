/*
 * Declares the bindable IconColor and ResourceId values of an icon view, for XAML binding and
 * styling. The class holds no drawing code.
 */
using Xamarin.Forms;

namespace PriraZo.Controls
{
    /// <summary>
    /// A tinted icon from the app's icon set, named by ResourceId.
    /// </summary>
    public class Icon : View
    {
        /// <summary>
        /// The default, Color.Default, means no tint has been set.
        /// </summary>
        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(Icon), Color.Default);

        public static readonly BindableProperty ResourceIdProperty = BindableProperty.Create(nameof(ResourceId), typeof(string), typeof(Icon), default(string));

        public Color IconColor
        {
            get { return (Color)GetValue(IconColorProperty); }
            set { SetValue(IconColorProperty, value); }
        }

        public string ResourceId
        {
            get { return (string)GetValue(ResourceIdProperty); }
            set { SetValue(ResourceIdProperty, value); }
        }
    }
}
