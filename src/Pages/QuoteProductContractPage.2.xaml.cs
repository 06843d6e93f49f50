using PriraZo.ViewModels.Quotes;

using Telerik.XamarinForms.Chart;
using Telerik.XamarinForms.Common;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace PriraZo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuoteProductContractPage : ContentPage
    {
        public QuoteProductContractPage()
        {
            InitializeComponent();
        }

        private ControlTemplate CreateHeaderItemTemplate()
        {
            // The factory runs once per header, so each tab gets its own controls.
            return new ControlTemplate(() =>
            {
                var root = new Grid
                {
                    HeightRequest = 25d
                };

                var label = new Label
                {
                    FontSize = 15d,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = GetResourceColor("PrimaryLight")
                };
                label.SetBinding(Label.TextProperty, new TemplateBinding("Text"));
                root.Children.Add(label);

                var selectedGrid = new Grid
                {
                    BackgroundColor = GetResourceColor("DarkTextColor")
                };
                // The band shows only while the templated parent's IsSelected is true, so exactly
                // one header's band appears when one tab is selected.
                selectedGrid.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("IsSelected"));

                var selectedLabel = new Label
                {
                    FontSize = 15d,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = GetResourceColor("PrimaryLight")
                };
                selectedLabel.SetBinding(Label.TextProperty, new TemplateBinding("Text"));
                selectedGrid.Children.Add(selectedLabel);

                // Added after the plain label, so the band draws on top of it inside the grid and
                // covers it while selected; reversing the order would hide the band's own text
                // behind the unselected label.
                root.Children.Add(selectedGrid);
                return root;
            });
        }

        private Color GetResourceColor(string key)
        {
            // Page resources take precedence over application resources; a key missing from both
            // makes the indexer below throw, and a non-Color value fails the cast.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (Color)value;
            }

            return (Color)Application.Current.Resources[key];
        }
    }
}
