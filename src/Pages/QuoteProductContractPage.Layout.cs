/*
 * Builds the quote page entirely in code: a contract picker, labels bound to the binding context's
 * Quote properties, and a tab view with four empty tabs, Day to Year, that hold charts. Tab
 * headers share one control template that overlays a dark, highlighted copy of the label while
 * selected. Colors resolve from page resources first, then application resources.
 */
using Telerik.XamarinForms.Chart;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace PriraZo.Pages
{
    public partial class QuoteProductContractPage : ContentPage
    {
        public QuoteProductContractPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each field is the empty content of one tab, assigned during construction, so charts can
        /// be added to it later.
        /// </summary>
        private StackLayout DayChartPlaceholder, WeekChartPlaceholder, MonthChartPlaceholder, YearChartPlaceholder;

        /// <summary>
        /// The contract picker, the quote header, then one tab per range holding its chart.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetBinding(TitleProperty, "Title");
            var picker = new RadListPicker { DisplayMemberPath = "symbol", DisplayTemplate = CreateProductContractTemplate() };
            picker.SetBinding(RadListPicker.ItemsSourceProperty, "RelatedContracts");
            picker.SelectionChanged += Contract_Picker_SelectedIndexChanged;

            var name = new Label { TextColor = GetResourceColor("DarkTextColor") };
            name.SetDynamicResource(StyleProperty, "TitleStyle");
            name.SetBinding(Label.TextProperty, "Quote.name");
            var price = new Label { FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)) };
            price.SetBinding(Label.TextProperty, new Binding("Quote.lastPrice", stringFormat: "{0:0.00}"));
            price.SetBinding(Label.TextColorProperty, "Quote.color");
            var change = new Label();
            change.SetBinding(Label.TextProperty, "Quote.FullPrice");
            change.SetBinding(Label.TextColorProperty, "Quote.color");
            var time = new Label { FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), TextColor = GetResourceColor("LightTextColor") };
            time.SetBinding(Label.TextProperty, "Quote.tradeTimestamp");

            var tabs = new RadTabView();
            StackLayout Tab(string text)
            {
                var placeholder = new StackLayout();
                tabs.Items.Add(new TabViewItem { Header = new TabViewHeaderItem { Text = text, ControlTemplate = CreateHeaderItemTemplate() }, Content = placeholder });
                return placeholder;
            }
            DayChartPlaceholder = Tab("Day");
            WeekChartPlaceholder = Tab("Week");
            MonthChartPlaceholder = Tab("Month");
            YearChartPlaceholder = Tab("Year");

            Content = new ScrollView
            {
                BackgroundColor = GetResourceColor("LightBackgroundColor"),
                Content = new StackLayout { Padding = new Thickness(20, 10), Children = { picker, name, price, change, time, tabs } }
            };
        }

        private ControlTemplate CreateHeaderItemTemplate()
        {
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
                // The overlay sits in the same grid cell as the plain label and hides it only
                // while the tab is selected.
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

                root.Children.Add(selectedGrid);
                return root;
            });
        }

        private Color GetResourceColor(string key)
        {
            // A key missing from the page dictionary falls through to the application dictionary;
            // either value is cast directly to Color.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (Color)value;
            }

            return (Color)Application.Current.Resources[key];
        }
    }
}
