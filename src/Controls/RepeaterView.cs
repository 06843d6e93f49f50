/*
 * Builds its children from ItemsSource and ItemTemplate and rebuilds all of them whenever either
 * property is set. Populate clears the stack, then for each item creates the template's content,
 * takes the View out of a ViewCell, sets the item as its binding context and adds it. Changes
 * inside the collection raise nothing here, so the stack only refreshes when ItemsSource is set
 * again.
 */
using System.Collections;
using Xamarin.Forms;

namespace PriraZo.Controls
{
    /// <summary>
    /// Stacks one view per item of ItemsSource, made from ItemTemplate; a ViewCell template gives
    /// its View. The views are direct children, so their Parent is this RepeaterView.
    /// </summary>
    public class RepeaterView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView), null, propertyChanged: (b, o, n) => ((RepeaterView)b).Populate());

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView), null, propertyChanged: (b, o, n) => ((RepeaterView)b).Populate());

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        private void Populate()
        {
            // Clearing first means that a null source or template leaves the stack empty.
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                var content = ItemTemplate.CreateContent();
                // Content that is neither a ViewCell nor a View makes this cast throw.
                var view = content is ViewCell cell ? cell.View : (View)content;
                view.BindingContext = item;
                Children.Add(view);
            }
        }
    }
}
