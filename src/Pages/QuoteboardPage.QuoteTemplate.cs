/*
 * Builds in code the row template for the page's quote list: a tappable vertical stack holding a
 * two-row grid, with the bound date on the left and two bound price labels pushed right, then a
 * thin separator line. Colours come from the page's resources first, falling back to the
 * application's resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Pages\\QuoteboardPage.xaml")]
    public partial class QuoteboardPage : global::Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Each call makes a new cell with its own tap recognizer, so every row raises
        /// Contract_Tapped independently with that row's layout as sender.
        /// </summary>
        private ViewCell LoadQuoteTemplate()
        {
            var cell = new ViewCell();

            var rowLayout = new StackLayout();
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += Contract_Tapped;
            rowLayout.GestureRecognizers.Add(tapGesture);

            var grid = new Grid();
            // Only row 0 holds content. Row 1 is left empty and adds 5 units of spacing above the
            // separator.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });
            // The auto column fits the date, and the star column takes the remaining width, so the
            // End-aligned price stack sits at the right edge.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var dateLabel = new Label();
            Grid.SetRow(dateLabel, 0);
            Grid.SetColumn(dateLabel, 0);
            dateLabel.FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label));
            dateLabel.SetBinding(Label.TextProperty, new Binding("FullDate"));
            dateLabel.TextColor = FindColorResource("DarkTextColor");
            grid.Children.Add(dateLabel);

            var priceLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(priceLayout, 0);
            Grid.SetColumn(priceLayout, 1);

            var lastPriceLabel = new Label();
            lastPriceLabel.FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label));
            // The format keeps two decimals, for example 3.14159 shows as "3.14".
            lastPriceLabel.SetBinding(Label.TextProperty, new Binding("lastPrice", stringFormat: "{0:0.00}"));
            lastPriceLabel.SetBinding(Label.TextColorProperty, new Binding("color"));
            lastPriceLabel.VerticalOptions = LayoutOptions.Center;
            priceLayout.Children.Add(lastPriceLabel);

            var fullPriceLabel = new Label();
            fullPriceLabel.FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label));
            fullPriceLabel.SetBinding(Label.TextProperty, new Binding("FullPrice"));
            fullPriceLabel.SetBinding(Label.TextColorProperty, new Binding("color"));
            fullPriceLabel.VerticalOptions = LayoutOptions.Center;
            priceLayout.Children.Add(fullPriceLabel);

            grid.Children.Add(priceLayout);
            rowLayout.Children.Add(grid);

            // A full-width bar one unit high drawn under each row.
            var separator = new BoxView
            {
                BackgroundColor = FindColorResource("AlternateLightBackgroundColor"),
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            rowLayout.Children.Add(separator);

            cell.View = rowLayout;
            return cell;
        }

        private Color FindColorResource(string key)
        {
            // Page-level keys take precedence over application-level keys with the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                // The cast throws if the resource under this key is not a Color.
                return (Color)value;
            }
            // The indexer throws if the key is absent from the application resources too.
            return (Color)Application.Current.Resources[key];
        }
    }
}
