// Stand-in for Telerik UI for Xamarin's RadListPicker: a templated view showing its placeholder or display template, with selection, display string and a popup toggle.
using System;
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class PickerPopupSelectorSettings
    {
        public string HeaderLabelText { get; set; }
    }

    public class RadListPicker : TemplatedView
    {
        static readonly BindablePropertyKey DisplayStringPropertyKey = BindableProperty.CreateReadOnly(nameof(DisplayString), typeof(string), typeof(RadListPicker), null);
        public static readonly BindableProperty DisplayStringProperty = DisplayStringPropertyKey.BindableProperty;
        public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(IEnumerable));
        public static readonly BindableProperty DisplayMemberPathProperty = Create(nameof(DisplayMemberPath), typeof(string));
        public static readonly BindableProperty DisplayTemplateProperty = Create(nameof(DisplayTemplate), typeof(ControlTemplate));
        public static readonly BindableProperty PlaceholderTemplateProperty = Create(nameof(PlaceholderTemplate), typeof(ControlTemplate));
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(RadListPicker), false, BindingMode.TwoWay);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(RadListPicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadListPicker)b).OnSelectedItemChanged());

        static BindableProperty Create(string name, Type type) =>
            BindableProperty.Create(name, type, typeof(RadListPicker), null, propertyChanged: (b, o, n) => ((RadListPicker)b).Update());

        public RadListPicker()
        {
            // The command only flips IsOpen; no list of ItemsSource entries opens to pick from, as
            // in Telerik's picker.
            ToggleCommand = new Command(() => IsOpen = !IsOpen);
        }

        public event EventHandler SelectionChanged;

        public ICommand ToggleCommand { get; }
        /// <summary>
        /// Stored but never used: this stub shows no popup, so HeaderLabelText never appears.
        /// </summary>
        public PickerPopupSelectorSettings SelectorSettings { get; set; }
        public Color BorderColor { get; set; }
        public Thickness BorderThickness { get; set; }
        public double CornerRadius { get; set; }

        public string DisplayString => (string)GetValue(DisplayStringProperty);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        public ControlTemplate DisplayTemplate
        {
            get => (ControlTemplate)GetValue(DisplayTemplateProperty);
            set => SetValue(DisplayTemplateProperty, value);
        }

        public ControlTemplate PlaceholderTemplate
        {
            get => (ControlTemplate)GetValue(PlaceholderTemplateProperty);
            set => SetValue(PlaceholderTemplateProperty, value);
        }

        // Whether the selection popup is open.
        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        void OnSelectedItemChanged()
        {
            IsOpen = false;
            Update();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        void Update()
        {
            var item = SelectedItem;
            var shown = item == null || string.IsNullOrEmpty(DisplayMemberPath) ? item : item.GetType().GetProperty(DisplayMemberPath)?.GetValue(item);
            SetValue(DisplayStringPropertyKey, shown?.ToString());
            ControlTemplate = item == null ? PlaceholderTemplate ?? DisplayTemplate : DisplayTemplate;
        }
    }
}
