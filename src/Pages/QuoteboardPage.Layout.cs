/*
 * Builds the quote board in code: a title bound to Title, a scrolling row of sector labels, and a
 * busy indicator and quote list that share the lower grid row, each shown in turn by its IsBusy
 * binding.
 */
using PriraZo.Views.Quotes;
using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
    public partial class QuoteboardPage : ContentPage
    {
        private StackLayout SectorList;
        private RadBusyIndicator busyIndicator;
        private ListView ItemsListView;

        private void InitializeComponent()
        {
            var productTemplate = new DataTemplate(LoadQuoteTemplate);
            Resources = new ResourceDictionary { { "ProductTemplate", productTemplate } };

            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = GetStaticResource<Color>("Primary")
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");

            var titleView = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { titleLabel }
            };
            NavigationPage.SetTitleView(this, titleView);

            var grid = new Grid
            {
                RowSpacing = 0,
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(50) },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            SectorList = new StackLayout
            {
                BackgroundColor = GetStaticResource<Color>("PrimaryLight"),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    CreateSectorLabel("Grains", 45),
                    CreateSectorLabel("Energies", 50),
                    CreateSectorLabel("Metals", 50),
                    CreateSectorLabel("Meats", 50),
                    CreateSectorLabel("Softs", 50),
                    CreateSectorLabel("Indicies", 50),
                    CreateSectorLabel("Currencies", 50),
                    CreateSectorLabel("Rates", 50),
                    CreateSectorLabel("All", 50)
                }
            };

            var sectorScroller = new ScrollView
            {
                Margin = new Thickness(0),
                BackgroundColor = GetStaticResource<Color>("Primary"),
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Orientation = ScrollOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = SectorList
            };
            Grid.SetRow(sectorScroller, 0);
            Grid.SetColumn(sectorScroller, 0);
            grid.Children.Add(sectorScroller);

            busyIndicator = new RadBusyIndicator
            {
                AnimationContentHeightRequest = 200,
                AnimationContentWidthRequest = 200,
                AnimationType = AnimationType.Animation5,
                HeightRequest = 500,
                BusyContent = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Text = "Loading...",
                    VerticalOptions = LayoutOptions.Center
                }
            };
            busyIndicator.SetBinding(RadBusyIndicator.IsBusyProperty, "IsBusy");
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            Grid.SetRow(busyIndicator, 1);
            Grid.SetColumn(busyIndicator, 0);
            grid.Children.Add(busyIndicator);

            ItemsListView = new ListView
            {
                BackgroundColor = GetStaticResource<Color>("LightBackgroundColor"),
                HasUnevenRows = true,
                IsPullToRefreshEnabled = false,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(new ContractCellTemplate { root = this, parentValues = new object[] { this } }.LoadDataTemplate),
                Footer = new FooterDisclaimer()
            };
            ItemsListView.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsBusy", converter: GetStaticResource<IValueConverter>("Invert")));
            ItemsListView.SetBinding(ListView.ItemsSourceProperty, "Items");
            ItemsListView.SetBinding(ListView.RefreshCommandProperty, "LoadItemsCommand");
            Grid.SetRow(ItemsListView, 1);
            Grid.SetColumn(ItemsListView, 0);
            grid.Children.Add(ItemsListView);

            Content = grid;
        }

        private Label CreateSectorLabel(string sector, double heightRequest)
        {
            var label = new Label
            {
                Padding = new Thickness(20, 0, 20, 0),
                BackgroundColor = GetStaticResource<Color>("Primary"),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HeightRequest = heightRequest,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = sector,
                TextColor = GetStaticResource<Color>("PrimaryLight"),
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            var sectorTapped = new TapGestureRecognizer();
            sectorTapped.Tapped += Sector_Tapped;
            label.GestureRecognizers.Add(sectorTapped);

            // A second recognizer runs the bound LoadItemsCommand with the sector name, so one tap
            // both raises Sector_Tapped and loads that sector.
            var loadItems = new TapGestureRecognizer { CommandParameter = sector };
            loadItems.SetBinding(TapGestureRecognizer.CommandProperty, "LoadItemsCommand");
            label.GestureRecognizers.Add(loadItems);

            return label;
        }

        /// <summary>
        /// Looks in the page's own resources first, then in the application's; a key missing from
        /// both throws, as does a value that is not a T.
        /// </summary>
        private T GetStaticResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (T)value;
            }
            return (T)Application.Current.Resources[key];
        }
    }
}
