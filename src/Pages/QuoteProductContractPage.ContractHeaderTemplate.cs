/*
 * Builds the header row for a product-contract group as a DataTemplate: a horizontal row with a
 * grey contract label and a drop-down arrow icon, where a tap anywhere on the row runs the
 * templated parent's ToggleCommand. The grey colour comes from a lookup that checks the page's
 * resources before the application's.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using PriraZo.Controls;

namespace PriraZo.Pages
{
	public partial class QuoteProductContractPage : ContentPage
	{
		private DataTemplate CreateProductContractHeaderTemplate()
		{
			// The factory runs once per header created, so each row gets its own views and tap
			// recognizer.
			return new DataTemplate(() =>
			{
				var layout = new StackLayout
				{
					Padding = new Thickness(20d, 5d),
					Orientation = StackOrientation.Horizontal
				};

				var tapGesture = new TapGestureRecognizer();
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new TemplateBinding("ToggleCommand"));
				layout.GestureRecognizers.Add(tapGesture);

				var contractLabel = new Label
				{
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					HorizontalOptions = LayoutOptions.StartAndExpand,
					VerticalTextAlignment = TextAlignment.Center
				};
				contractLabel.SetBinding(Label.TextProperty, "ProductContract");
				// The colour is set once when the row is built, so later changes to the resource
				// do not reach existing rows.
				contractLabel.TextColor = (Color)FindStaticResource("MediumGrayTextColor");
				layout.Children.Add(contractLabel);

				var arrowIcon = new Icon();
				arrowIcon.SetValue(VisualElement.HeightRequestProperty, 20d);
				arrowIcon.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
				arrowIcon.SetValue(Controls.Icon.IconColorProperty, FindStaticResource("MediumGrayTextColor"));
				arrowIcon.SetValue(Controls.Icon.ResourceIdProperty, "arrow-drop-down");
				arrowIcon.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
				arrowIcon.SetValue(VisualElement.WidthRequestProperty, 20d);
				layout.Children.Add(arrowIcon);

				return layout;
			});
		}

		private object FindStaticResource(string key)
		{
			// Page resources win when both dictionaries hold the same key.
			if (Resources != null && Resources.TryGetValue(key, out object value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			// A missing key throws while a header row is being built, not when the template is
			// created.
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
