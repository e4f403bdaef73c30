// Stand-in for the WPF toolkit's charting library (System.Windows.Controls.DataVisualization.Charting),
// which NuGet does not serve here. A plain renderer: each series is drawn as a polyline over the
// plot area; no legend, ticks or animation.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public enum AxisOrientation { X, Y }

    public class RangeAxis : Control
    {
        internal Chart Owner;

        public AxisOrientation Orientation { get; set; }

        public object Title { get; set; }

        public bool ShowGridLines { get; set; }
    }

    /// <summary>
    /// A Y-oriented linear axis gives the range that the series are scaled to; changing it redraws
    /// the chart.
    /// </summary>
    public class LinearAxis : RangeAxis
    {
        private double? minimum, maximum;

        public double? Minimum { get => minimum; set { minimum = value; Owner?.Redraw(); } }

        public double? Maximum { get => maximum; set { maximum = value; Owner?.Redraw(); } }
    }

    public class DateTimeAxis : RangeAxis { }

    public class LineDataPoint : Control { }

    /// <summary>
    /// The series lie over the plot area, which starts 45 px from the left and 26 px from the top;
    /// the Y axis title stands in the band to its left.
    /// </summary>
    public class Chart : ContentControl
    {
        private readonly Grid plotArea = new Grid() { Margin = new Thickness(45, 26, 10, 10) };
        private readonly TextBlock title = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, LayoutTransform = new RotateTransform(-90) };

        public Chart()
        {
            Content = new Grid() { Children = { title, plotArea } };
            Axes.CollectionChanged += (sender, e) =>
            {
                foreach (RangeAxis axis in Axes) axis.Owner = this;
                Redraw();
            };
            Series.CollectionChanged += (sender, e) =>
            {
                plotArea.Children.Clear();
                foreach (LineSeries series in Series)
                {
                    series.Owner = this;
                    plotArea.Children.Add(series);
                }
            };
        }

        public ObservableCollection<RangeAxis> Axes { get; } = new ObservableCollection<RangeAxis>();

        public ObservableCollection<LineSeries> Series { get; } = new ObservableCollection<LineSeries>();

        public Style LegendStyle { get; set; }

        internal LinearAxis AxisY => Axes.OfType<LinearAxis>().FirstOrDefault(axis => axis.Orientation == AxisOrientation.Y);

        internal void Redraw()
        {
            title.Text = AxisY?.Title?.ToString();
            foreach (LineSeries series in Series) series.InvalidateVisual();
        }
    }

    /// <summary>
    /// Draws its items as a polyline: X through IndependentValueBinding (a DateTime or a number),
    /// scaled to the span of the values of all the chart's series, as one shared X axis; Y through
    /// DependentValueBinding, scaled to the chart's Y axis. The colour is the Background that
    /// DataPointStyle sets.
    /// </summary>
    public class LineSeries : FrameworkElement
    {
        internal Chart Owner;

        public LineSeries() => ClipToBounds = true;

        private IEnumerable items;

        /// <summary>
        /// The items are taken once, when the source is set.
        /// </summary>
        public IEnumerable ItemsSource { get => items; set => items = value?.Cast<object>().ToList(); }

        public Binding DependentValueBinding { get; set; }

        public Binding IndependentValueBinding { get; set; }

        public string IndependentValuePath { get; set; }

        public Style DataPointStyle { get; set; }

        public Style LegendItemStyle { get; set; }

        public object Title { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            LinearAxis axis = Owner?.AxisY;
            if (items == null || axis?.Minimum == null || axis.Maximum == null) return;
            Func<object, string, double> read = (item, path) => new Func<object, double>(value => value is DateTime date ? date.Ticks : Convert.ToDouble(value))(item.GetType().GetProperty(path).GetValue(item));
            Func<LineSeries, List<Point>> pointsOf = series => (series.items ?? new object[0]).Cast<object>().Select(item => new Point(read(item, series.IndependentValueBinding.Path.Path), read(item, series.DependentValueBinding.Path.Path))).ToList();
            var values = pointsOf(this);
            if (values.Count < 2) return;
            var shared = Owner.Series.SelectMany(pointsOf).ToList();
            double minX = shared.Min(point => point.X), spanX = shared.Max(point => point.X) - minX;
            var points = values.Select(point => new Point(spanX.Equals(0d) ? 0 : (point.X - minX) / spanX * ActualWidth,
                (axis.Maximum.Value - point.Y) / (axis.Maximum.Value - axis.Minimum.Value) * ActualHeight)).ToList();
            var pen = new Pen(DataPointStyle?.Setters.OfType<Setter>().FirstOrDefault(setter => setter.Property == Control.BackgroundProperty)?.Value as Brush ?? Brushes.Black, 1.5);
            for (int index = 1; index < points.Count; index++) drawingContext.DrawLine(pen, points[index - 1], points[index]);
        }
    }
}
