// Stand-in for Telerik UI for Xamarin's RadCartesianChart with its axes, AreaSeries, data point bindings, tooltip behavior and palettes (nothing is drawn).
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Chart
{
    public enum ToolTipTriggerMode { Tap }
    public enum AxisLabelFitMode { Rotate }
    public enum TimeInterval { Minute, Day, Month }
    public enum AxisPlotMode { OnTicks }

    public class ChartPalette
    {
        public ChartPalette(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public static class PaletteNames
    {
        public static readonly ChartPalette Light = new ChartPalette(nameof(Light));
        public static readonly ChartPalette LightSelected = new ChartPalette(nameof(LightSelected));
    }

    public class ChartBehavior
    {
    }

    public class ChartTooltipBehavior : ChartBehavior
    {
        public ToolTipTriggerMode TriggerMode { get; set; }
    }

    public class CartesianAxis
    {
        public Color LineColor { get; set; }
    }

    public class DateTimeContinuousAxis : CartesianAxis
    {
        public AxisLabelFitMode LabelFitMode { get; set; }
        public string LabelFormat { get; set; }
        public double MajorStep { get; set; }
        public TimeInterval MajorStepUnit { get; set; }
        public DateTime Maximum { get; set; }
        public DateTime Minimum { get; set; }
        public AxisPlotMode PlotMode { get; set; }
    }

    public class NumericalAxis : CartesianAxis
    {
        public Color MajorTickBackgroundColor { get; set; }
        public double Maximum { get; set; }
        public double Minimum { get; set; }
    }

    public abstract class DataPointBinding
    {
        public abstract object GetValue(object item);
    }

    public class PropertyNameDataPointBinding : DataPointBinding
    {
        public PropertyNameDataPointBinding(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }

        public override object GetValue(object item) => item.GetType().GetProperty(PropertyName)?.GetValue(item);
    }

    public class AreaSeries
    {
        public IEnumerable ItemsSource { get; set; }
        public DataPointBinding CategoryBinding { get; set; }
        public DataPointBinding ValueBinding { get; set; }
        public Color Fill { get; set; }
        public Color Stroke { get; set; }
    }

    public class RadCartesianChart : View
    {
        public ChartPalette PaletteName { get; set; }
        public ChartPalette SelectionPaletteName { get; set; }
        /// <summary>
        /// These lists are only stored: a tap shows no tooltip and no series is plotted, unlike
        /// Telerik's chart.
        /// </summary>
        public List<ChartBehavior> ChartBehaviors { get; } = new List<ChartBehavior>();
        public CartesianAxis HorizontalAxis { get; set; }
        public CartesianAxis VerticalAxis { get; set; }
        public List<AreaSeries> Series { get; } = new List<AreaSeries>();
    }
}
