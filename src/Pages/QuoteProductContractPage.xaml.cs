/*
 * Shows a contract's price history as four area charts (day, week, month and year), each built in
 * code and placed into its own placeholder layout. The constructor creates the view model,
 * subscribes to its property changes and starts the load for the given contract. When the view
 * model reports IsDataReady as true, the handler fills each placeholder with either a chart or a
 * "no data" label. Picking another contract clears all four placeholders and runs the same load
 * for the new symbol. Every time the page appears, it checks connectivity first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using PriraZo.Models.Barchart;
using PriraZo.ViewModels;
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using Telerik.XamarinForms.Chart;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuoteProductContractPage
    {
        /// <summary>
        /// Set once in the constructor and then shared by the change handler, which reads the
        /// loaded series and axis bounds, and by the picker handler, which starts reloads.
        /// </summary>
        private QuoteProductContractViewModel viewModel;

        public QuoteProductContractPage(string contract, List<ShortResult> relatedContracts)
        {
            // Logs an analytics event that includes the contract string passed in.
            Analytics.TrackEvent($"Opened quote product page for {contract}");
            // Must run before the load starts, because the change handler adds to the placeholder
            // layouts that the XAML creates here.
            InitializeComponent();
            // The same instance serves as the XAML binding source and as the field, so bindings
            // and the code-built charts read the same state.
            BindingContext = viewModel = new QuoteProductContractViewModel(contract, relatedContracts);
            // Subscribed before the load command runs, so a ready notification raised while the
            // command is still executing is not missed.
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            // The raw contract string is the command parameter here, while the picker handler
            // passes a ShortResult's symbol instead.
            viewModel.LoadItemsCommand.Execute(contract);
            // Gives the view model this page's navigation stack.
            viewModel.Navigation = Navigation;
        }

        /// <summary>
        /// Ignores every property other than IsDataReady, and does nothing when it changes to
        /// false. Each time it turns true, it appends one child to each of the four placeholders,
        /// so they must be empty beforehand. They are empty on first load, and the picker handler
        /// clears them before each reload.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Acts only when the named property is IsDataReady and its current value is true.
            if (e.PropertyName.Equals(nameof(viewModel.IsDataReady)) && viewModel.IsDataReady)
            {
                // A null or empty list shows a label instead of a chart. Each of the four periods
                // is checked on its own, so some sections can show charts while others show
                // labels.
                if (viewModel.DayData != null && viewModel.DayData.Count > 0)
                {
                    // The axes are fixed to the view model's own bounds rather than fitted by the
                    // chart. For example, with MinDayDate 9:00 and MaxDayDate 15:00, the 60-minute
                    // major step gives seven ticks labelled "9:00 AM" through "3:00 PM". The
                    // vertical range runs from MinDayClose to MaxDayClose, and tapping shows a
                    // tooltip.
                    RadCartesianChart myChart = new RadCartesianChart
                    {
                        PaletteName = PaletteNames.Light,
                        SelectionPaletteName = PaletteNames.LightSelected,
                        BackgroundColor = (Color)Application.Current.Resources["LightBackgroundColor"],
                        HeightRequest = 300,
                        ChartBehaviors =
                        {
                            new ChartTooltipBehavior {TriggerMode = ToolTipTriggerMode.Tap}
                        },
                        HorizontalAxis = new DateTimeContinuousAxis
                        {
                            LabelFitMode = AxisLabelFitMode.Rotate,
                            LabelFormat = "h:mm tt",
                            LineColor = Color.FromHex("#A9A9A9"),
                            MajorStep = 60,
                            MajorStepUnit = TimeInterval.Minute,
                            Maximum = viewModel.MaxDayDate,
                            Minimum = viewModel.MinDayDate,
                            PlotMode = AxisPlotMode.OnTicks,
                        },
                        VerticalAxis = new NumericalAxis
                        {
                            LineColor = Color.FromHex("#A9A9A9"),
                            MajorTickBackgroundColor = Color.FromHex("#A9A9A9"),
                            Maximum = viewModel.MaxDayClose,
                            Minimum = viewModel.MinDayClose,
                        },
                        Series =
                        {
                            new AreaSeries
                            {
                                // The day chart places points by timestamp, while the other three
                                // use tradingDay. The bindings look up properties by name on each
                                // item, and nameof keeps these names tied to HistoricalResult's
                                // properties.
                                CategoryBinding = new PropertyNameDataPointBinding(nameof(HistoricalResult.timestamp)),
                                Fill = Color.FromHex("#C5C5C5"),
                                ItemsSource = viewModel.DayData,
                                Stroke = Color.FromHex("#707070"),
                                ValueBinding = new PropertyNameDataPointBinding(nameof(HistoricalResult.close)),
                            }
                        }
                    };
                    // The chart becomes a child of the placeholder, so clearing the placeholder's
                    // children removes it.
                    DayChartPlaceholder.Children.Add(myChart);
                }
                else
                {
                    // The label uses the same 300 height as a chart, so the section takes the same
                    // space whether or not data exists.
                    DayChartPlaceholder.Children.Add(new Label
                    {
                        Text = "There is no Day Data",
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HeightRequest = 300,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                    });
                }
                // The week chart uses the same settings as the day chart but puts a tick on every
                // day between MinWeekDate and MaxWeekDate, labelled with a date format.
                if (viewModel.WeekHistoryData != null && viewModel.WeekHistoryData.Count > 0)
                {
                    RadCartesianChart myChart = new RadCartesianChart
                    {
                        PaletteName = PaletteNames.Light,
                        SelectionPaletteName = PaletteNames.LightSelected,
                        BackgroundColor = (Color)Application.Current.Resources["LightBackgroundColor"],
                        HeightRequest = 300,
                        ChartBehaviors =
                        {
                            new ChartTooltipBehavior {TriggerMode = ToolTipTriggerMode.Tap}
                        },
                        HorizontalAxis = new DateTimeContinuousAxis
                        {
                            LabelFitMode = AxisLabelFitMode.Rotate,
                            LabelFormat = "MM/dd/yyy",
                            LineColor = Color.FromHex("#A9A9A9"),
                            MajorStep = 1,
                            MajorStepUnit = TimeInterval.Day,
                            Maximum = viewModel.MaxWeekDate,
                            Minimum = viewModel.MinWeekDate,
                            PlotMode = AxisPlotMode.OnTicks,
                        },
                        VerticalAxis = new NumericalAxis
                        {
                            LineColor = Color.FromHex("#A9A9A9"),
                            MajorTickBackgroundColor = Color.FromHex("#A9A9A9"),
                            Maximum = viewModel.MaxWeekClose,
                            Minimum = viewModel.MinWeekClose,
                        },
                        Series =
                        {
                            new AreaSeries
                            {
                                // Week points are placed by tradingDay, so each item in
                                // WeekHistoryData is one trading day.
                                CategoryBinding = new PropertyNameDataPointBinding(nameof(HistoricalResult.tradingDay)),
                                Fill = Color.FromHex("#C5C5C5"),
                                ItemsSource = viewModel.WeekHistoryData,
                                Stroke = Color.FromHex("#707070"),
                                ValueBinding = new PropertyNameDataPointBinding(nameof(HistoricalResult.close)),
                            }
                        }
                    };
                    // Filled only here or in the label branch below, once for each ready
                    // notification.
                    WeekChartPlaceholder.Children.Add(myChart);
                }
                else
                {
                    WeekChartPlaceholder.Children.Add(new Label
                    {
                        Text = "There is no Week Data",
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HeightRequest = 300,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                    });
                }
                // The month chart uses a 7-day major step, so a 30-day range gets about five date
                // labels instead of thirty.
                if (viewModel.MonthHistoryData != null && viewModel.MonthHistoryData.Count > 0)
                {
                    RadCartesianChart myChart = new RadCartesianChart
                    {
                        PaletteName = PaletteNames.Light,
                        SelectionPaletteName = PaletteNames.LightSelected,
                        BackgroundColor = (Color)Application.Current.Resources["LightBackgroundColor"],
                        HeightRequest = 300,
                        ChartBehaviors =
                        {
                            new ChartTooltipBehavior {TriggerMode = ToolTipTriggerMode.Tap}
                        },
                        HorizontalAxis = new DateTimeContinuousAxis
                        {
                            LabelFitMode = AxisLabelFitMode.Rotate,
                            LabelFormat = "MM/dd/yyyy",
                            LineColor = Color.FromHex("#A9A9A9"),
                            MajorStep = 7,
                            MajorStepUnit = TimeInterval.Day,
                            Maximum = viewModel.MaxMonthDate,
                            Minimum = viewModel.MinMonthDate,
                            PlotMode = AxisPlotMode.OnTicks,
                        },
                        VerticalAxis = new NumericalAxis
                        {
                            LineColor = Color.FromHex("#A9A9A9"),
                            MajorTickBackgroundColor = Color.FromHex("#A9A9A9"),
                            Maximum = viewModel.MaxMonthClose,
                            Minimum = viewModel.MinMonthClose,
                        },
                        Series =
                        {
                            new AreaSeries
                            {
                                // Month points come from MonthHistoryData, keyed by tradingDay
                                // like the week and year charts.
                                CategoryBinding = new PropertyNameDataPointBinding(nameof(HistoricalResult.tradingDay)),
                                Fill = Color.FromHex("#C5C5C5"),
                                ItemsSource = viewModel.MonthHistoryData,
                                Stroke = Color.FromHex("#707070"),
                                ValueBinding = new PropertyNameDataPointBinding(nameof(HistoricalResult.close)),
                            }
                        }
                    };
                    MonthChartPlaceholder.Children.Add(myChart);
                }
                else
                {
                    MonthChartPlaceholder.Children.Add(new Label
                    {
                        Text = "There is no Month Data",
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HeightRequest = 300,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                    });
                }
                // The year chart puts one tick per month between MinYearDate and MaxYearDate.
                if (viewModel.YearHistoryData != null && viewModel.YearHistoryData.Count > 0)
                {
                    RadCartesianChart myChart = new RadCartesianChart
                    {
                        PaletteName = PaletteNames.Light,
                        SelectionPaletteName = PaletteNames.LightSelected,
                        BackgroundColor = (Color)Application.Current.Resources["LightBackgroundColor"],
                        HeightRequest = 300,
                        ChartBehaviors =
                        {
                            new ChartTooltipBehavior {TriggerMode = ToolTipTriggerMode.Tap}
                        },
                        HorizontalAxis = new DateTimeContinuousAxis
                        {
                            LabelFitMode = AxisLabelFitMode.Rotate,
                            LabelFormat = "MM/dd/yyyy",
                            LineColor = Color.FromHex("#A9A9A9"),
                            MajorStep = 1,
                            MajorStepUnit = TimeInterval.Month,
                            Maximum = viewModel.MaxYearDate,
                            Minimum = viewModel.MinYearDate,
                            PlotMode = AxisPlotMode.OnTicks,
                        },
                        VerticalAxis = new NumericalAxis
                        {
                            LineColor = Color.FromHex("#A9A9A9"),
                            MajorTickBackgroundColor = Color.FromHex("#A9A9A9"),
                            Maximum = viewModel.MaxYearClose,
                            Minimum = viewModel.MinYearClose,
                        },
                        Series =
                        {
                            new AreaSeries
                            {
                                // Year points are again placed by tradingDay, with close as the
                                // plotted value.
                                CategoryBinding = new PropertyNameDataPointBinding(nameof(HistoricalResult.tradingDay)),
                                Fill = Color.FromHex("#C5C5C5"),
                                ItemsSource = viewModel.YearHistoryData,
                                Stroke = Color.FromHex("#707070"),
                                ValueBinding = new PropertyNameDataPointBinding(nameof(HistoricalResult.close)),
                            }
                        }
                    };
                    // This is the last of the four sections, and each ready notification fills all
                    // four.
                    YearChartPlaceholder.Children.Add(myChart);
                }
                else
                {
                    YearChartPlaceholder.Children.Add(new Label
                    {
                        Text = "There is no Year Data",
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HeightRequest = 300,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                    });
                }
            }
        }

        /// <summary>
        /// Runs on every appearance, not just the first, so losing the connection while away is
        /// caught on return.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // When offline, the page does not stay visible. It replaces the app's Menu detail with
            // a NoInternetPage inside a new NavigationPage, which assumes the main page is a Menu.
            if (!CrossConnectivity.Current.IsConnected)
            {
                (Application.Current.MainPage as Menu).Detail = new NavigationPage(new NoInternetPage("Quotes are unavailable at this time."));
            }
        }

        /// <summary>
        /// Reloads the page for the contract chosen in the list picker. The old charts must be
        /// removed first, because the change handler only appends.
        /// </summary>
        private void Contract_Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The picker's items are ShortResult objects, and only their symbol is used below.
            var contract = ((RadListPicker)sender).SelectedItem as ShortResult;
            // All four placeholders are cleared before the reload, so none keeps a chart or label
            // from the previous contract.
            DayChartPlaceholder.Children.Clear();
            WeekChartPlaceholder.Children.Clear();
            MonthChartPlaceholder.Children.Clear();
            YearChartPlaceholder.Children.Clear();
            // Runs the same load command as the constructor, so a later IsDataReady change
            // rebuilds all four sections for the new symbol.
            viewModel.LoadItemsCommand.Execute(contract.symbol);
        }
    }
}
