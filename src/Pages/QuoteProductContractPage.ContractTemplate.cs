/*
 * Builds a template for a tappable horizontal header row that holds a label and a drop-down arrow
 * icon. Tapping anywhere on the row runs whatever command the templated control exposes as
 * ToggleCommand; if it has none, the tap does nothing. The label's text instead comes from
 * ProductContract on the inherited binding context.
 */
using PriraZo.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
    public partial class QuoteProductContractPage : ContentPage
    {
        private static ControlTemplate CreateProductContractTemplate()
        {
            // The factory runs for each control that applies the template, so each control gets
            // its own header, gesture recognizer and children.
            return new ControlTemplate(() =>
            {
                var header = new StackLayout
                {
                    Padding = new Thickness(20, 5),
                    Orientation = StackOrientation.Horizontal
                };

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new TemplateBinding("ToggleCommand"));
                header.GestureRecognizers.Add(tap);

                var contractLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };
                contractLabel.SetBinding(Label.TextProperty, "ProductContract");
                // The dynamic resource lets the label and arrow pick up a later change to
                // MediumGrayTextColor without rebuilding the template.
                contractLabel.SetDynamicResource(Label.TextColorProperty, "MediumGrayTextColor");
                header.Children.Add(contractLabel);

                var arrow = new Icon
                {
                    HeightRequest = 20,
                    WidthRequest = 20,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center
                };
                arrow.SetDynamicResource(Controls.Icon.IconColorProperty, "MediumGrayTextColor");
                // The icon stays the drop-down arrow, since nothing here swaps it when the command
                // runs.
                arrow.SetValue(Controls.Icon.ResourceIdProperty, "arrow-drop-down");
                header.Children.Add(arrow);

                return header;
            });
        }
    }
}
