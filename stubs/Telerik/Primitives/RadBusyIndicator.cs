// Stand-in for Telerik UI for Xamarin's RadBusyIndicator: shows its BusyContent while IsBusy, nothing otherwise.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum AnimationType { Animation5 }

    public class RadBusyIndicator : ContentView
    {
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(RadBusyIndicator), false,
            propertyChanged: (b, o, n) => ((RadBusyIndicator)b).Update());

        View busyContent;

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public View BusyContent
        {
            get => busyContent;
            set
            {
                busyContent = value;
                Update();
            }
        }

        public AnimationType AnimationType { get; set; }
        public double AnimationContentHeightRequest { get; set; }
        public double AnimationContentWidthRequest { get; set; }

        /// <summary>
        /// Telerik shows the indicator's Content when idle; this stub replaces Content with null or
        /// BusyContent.
        /// </summary>
        void Update() => Content = IsBusy ? busyContent : null;
    }
}
