namespace PriraZo.Pages {
    using PriraZo.Controls;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    
    
    public partial class QuoteboardPage : global::Xamarin.Forms.ContentPage {
        
        private sealed partial class ContractCellTemplate {
            
            internal QuoteboardPage root;
            
            internal object[] parentValues;
            
            /// <summary>
            /// Builds one contract card per list item: the name, a separator, a RepeaterView of the
            /// item's results, then a footer with the first result's trade time and an arrow icon.
            /// The ListView calls this once for each cell it creates.
            /// </summary>
            internal object LoadDataTemplate() {
                ViewCell viewCell = new ViewCell();
                NameScope nameScope = new NameScope();
                // Each cell gets its own name scope, so every cell can register "ContractName"
                // without clashing with the other cells or the page.
                NameScope.SetNameScope(viewCell, nameScope);
                
                Label contractName = new Label();
                ((INameScope)nameScope).RegisterName("ContractName", contractName);
                // StyleId takes the registered name only when nothing set it earlier.
                if ((contractName.StyleId == null)) {
                    contractName.StyleId = "ContractName";
                }
                
                StackLayout container = new StackLayout();
                container.Margin = new Thickness(0, 0, 0, 20);
                container.Padding = new Thickness(10);
                container.BackgroundColor = (Color)FindResource("PrimaryLight");
                container.HorizontalOptions = LayoutOptions.FillAndExpand;
                
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                // Both bindings resolve against the cell's BindingContext, which is the list item.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SelectProductCommand"));
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Product"));
                // One tap runs both the bound command and Product_Tapped.
                tapGestureRecognizer.Tapped += root.Product_Tapped;
                container.GestureRecognizers.Add(tapGestureRecognizer);
                
                contractName.HorizontalOptions = LayoutOptions.StartAndExpand;
                contractName.LineBreakMode = LineBreakMode.NoWrap;
                contractName.SetDynamicResource(VisualElement.StyleProperty, "TitleStyle");
                contractName.SetBinding(Label.TextProperty, new Binding("Name"));
                contractName.TextColor = (Color)FindResource("DarkTextColor");
                contractName.VerticalOptions = LayoutOptions.Center;
                container.Children.Add(contractName);
                
                BoxView separator = new BoxView();
                separator.BackgroundColor = Color.Black;
                separator.HeightRequest = 1D;
                separator.HorizontalOptions = LayoutOptions.FillAndExpand;
                container.Children.Add(separator);
                
                RepeaterView products = new RepeaterView();
                // ProductTemplate is found through parentValues in the page's Resources, which
                // InitializeComponent fills before any cell is built.
                products.ItemTemplate = (DataTemplate)FindResource("ProductTemplate");
                products.SetBinding(RepeaterView.ItemsSourceProperty, new Binding("results"));
                container.Children.Add(products);
                
                StackLayout footer = new StackLayout();
                footer.Margin = new Thickness(0, 10, 0, 0);
                footer.Orientation = StackOrientation.Horizontal;
                
                Label tradeTime = new Label();
                tradeTime.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                tradeTime.HorizontalOptions = LayoutOptions.Start;
                tradeTime.LineBreakMode = LineBreakMode.NoWrap;
                // Only the first result's trade time is shown.
                tradeTime.SetBinding(Label.TextProperty, new Binding("results[0].tradeTimestamp"));
                tradeTime.TextColor = (Color)FindResource("LightTextColor");
                tradeTime.VerticalOptions = LayoutOptions.Center;
                footer.Children.Add(tradeTime);
                
                Icon arrowIcon = new Icon();
                arrowIcon.HeightRequest = 24D;
                arrowIcon.HorizontalOptions = LayoutOptions.EndAndExpand;
                arrowIcon.SetValue(Controls.Icon.IconColorProperty, FindResource("AlternateLightBackgroundColor"));
                arrowIcon.SetValue(Controls.Icon.ResourceIdProperty, "arrow-circle-right");
                arrowIcon.VerticalOptions = LayoutOptions.CenterAndExpand;
                arrowIcon.WidthRequest = 24D;
                footer.Children.Add(arrowIcon);
                
                container.Children.Add(footer);
                
                viewCell.View = container;
                return viewCell;
            }
            
            /// <summary>
            /// Searches each parent's Resources in order, and the first hit wins. Otherwise the
            /// application indexer is used, which throws if the key is absent there too.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        VisualElement element = parent as VisualElement;
                        object value;
                        if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value)) {
                            return value;
                        }
                    }
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
