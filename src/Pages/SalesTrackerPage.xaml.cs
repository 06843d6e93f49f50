/*
 * Creates its own view model as the binding context and watches its change notifications, so a
 * non-empty product list runs the picker's toggle command, while each picker selection writes the
 * chosen product's Id back into the view model.
 */
using PriraZo.ViewModels;
using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesTrackerPage : ContentPage
    {
        SalesTrackerViewModel viewModel;

        public SalesTrackerPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new SalesTrackerViewModel();
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a Products notification with at least one item triggers the toggle; an empty
            // list leaves the picker untouched.
            if (e.PropertyName.Equals("Products") && viewModel.Products.Count > 0)
            {
                ProductPicker.ToggleCommand.Execute(null);
            }
        }

        private void ProductPicker_SelectionChanged(object sender, EventArgs e)
        {
            // For a sender that is not a RadListPicker this yields null, which the check below
            // treats like a cleared selection.
            var picker = sender as RadListPicker;
            // A cleared selection keeps the last product.
            if (picker?.SelectedItem != null)
            {
                // Throws if the selected item is not an STProduct.
                viewModel.SelectedId = ((WordPressPCL.Models.STProduct)picker.SelectedItem).Id;
            }
        }
    }
}
