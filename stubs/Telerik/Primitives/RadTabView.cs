// Stand-in for Telerik UI for Xamarin's RadTabView, TabViewItem and TabViewHeaderItem: selecting one item deselects the others and shows only its content.
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum HeaderPosition { Top, Bottom }

    public class RadTabView : ContentView
    {
        readonly StackLayout root = new StackLayout { Spacing = 0 };
        readonly StackLayout headers = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        readonly Grid contents = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
        HeaderPosition headerPosition;

        public RadTabView()
        {
            Items.CollectionChanged += (s, e) => Refresh();
            HeaderPosition = HeaderPosition.Top;
            Content = root;
        }

        public ObservableCollection<TabViewItem> Items { get; } = new ObservableCollection<TabViewItem>();

        public HeaderPosition HeaderPosition
        {
            get => headerPosition;
            set
            {
                headerPosition = value;
                root.Children.Clear();
                root.Children.Add(value == HeaderPosition.Top ? headers : contents);
                root.Children.Add(value == HeaderPosition.Top ? contents : headers);
            }
        }

        // Puts every item's header in the strip and every item's content in the content area; the
        // first item is selected when none is.
        internal void Refresh()
        {
            headers.Children.Clear();
            contents.Children.Clear();
            foreach (var item in Items)
            {
                item.Owner = this;
                SetInheritedBindingContext(item, BindingContext);
                if (item.Header != null)
                {
                    headers.Children.Add(item.Header);
                }
                if (item.Content != null)
                {
                    contents.Children.Add(item.Content);
                }
            }
            if (Items.Count > 0 && !Items.Any(i => i.IsSelected))
            {
                Items[0].IsSelected = true;
            }
        }

        internal void Deselect(TabViewItem selected)
        {
            foreach (var item in Items.Where(i => i != selected))
            {
                item.IsSelected = false;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var item in Items)
            {
                SetInheritedBindingContext(item, BindingContext);
            }
        }
    }

    public class TabViewItem : BindableObject
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabViewItem), false,
            propertyChanged: (b, o, n) => ((TabViewItem)b).Update());

        TabViewHeaderItem header;
        View content;
        internal RadTabView Owner;

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public TabViewHeaderItem Header
        {
            get => header;
            set
            {
                header = value;
                if (value != null)
                {
                    value.Item = this;
                }
                Update();
                Owner?.Refresh();
            }
        }

        public View Content
        {
            get => content;
            set
            {
                content = value;
                Update();
                Owner?.Refresh();
            }
        }

        void Update()
        {
            if (header != null)
            {
                header.IsSelected = IsSelected;
            }
            if (content != null)
            {
                content.IsVisible = IsSelected;
            }
            if (IsSelected)
            {
                Owner?.Deselect(this);
            }
        }
    }

    /// <summary>
    /// With no control template this header draws nothing, not even Text, whereas Telerik's default
    /// header template shows the Text.
    /// </summary>
    public class TabViewHeaderItem : TemplatedView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TabViewHeaderItem));
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabViewHeaderItem), false,
            propertyChanged: (b, o, n) =>
            {
                var item = ((TabViewHeaderItem)b).Item;
                if (item != null)
                {
                    item.IsSelected = (bool)n;
                }
            });

        internal TabViewItem Item;

        public TabViewHeaderItem()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsSelected = true;
            GestureRecognizers.Add(tap);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }
}
