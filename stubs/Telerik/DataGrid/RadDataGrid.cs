// Stand-in for Telerik UI for Xamarin's RadDataGrid with its columns, styles and user-mode enums (nothing is drawn).
using System.Collections;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataGrid
{
    /// <summary>
    /// Each enum holds only the member the app sets, while Telerik's enums have more, such as
    /// Single and Multiple for selection.
    /// </summary>
    public enum DataGridSelectionMode { None }
    public enum DataGridUserEditMode { None }
    public enum DataGridUserFilterMode { Disabled }
    public enum DataGridUserGroupMode { Disabled }
    public enum DataGridUserSortMode { None }

    public class DataGridColumnHeaderStyle
    {
        public Color BackgroundColor { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public double OptionsButtonFontSize { get; set; }
        public Color TextColor { get; set; }
    }

    public class DataGridBorderStyle
    {
        public Color BorderColor { get; set; }
        public Thickness BorderThickness { get; set; }
    }

    public class DataGridTextCellStyle
    {
        public TextAlignment HorizontalTextAlignment { get; set; }
    }

    public abstract class DataGridColumn
    {
        public string HeaderText { get; set; }
        public string PropertyName { get; set; }
        public DataGridColumnHeaderStyle HeaderStyle { get; set; }
        public DataGridBorderStyle CellDecorationStyle { get; set; }
        public DataGridTextCellStyle CellContentStyle { get; set; }
    }

    public class DataGridTextColumn : DataGridColumn
    {
    }

    public class DataGridNumericalColumn : DataGridColumn
    {
    }

    public class RadDataGrid : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadDataGrid));
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(RadDataGrid), false);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        /// <summary>
        /// This defaults to false here, while Telerik's RadDataGrid generates columns by default.
        /// </summary>
        public bool AutoGenerateColumns { get; set; }
        public DataGridSelectionMode SelectionMode { get; set; }
        public DataGridUserEditMode UserEditMode { get; set; }
        public DataGridUserFilterMode UserFilterMode { get; set; }
        public DataGridUserGroupMode UserGroupMode { get; set; }
        public DataGridUserSortMode UserSortMode { get; set; }
        public ObservableCollection<DataGridColumn> Columns { get; } = new ObservableCollection<DataGridColumn>();
    }
}
