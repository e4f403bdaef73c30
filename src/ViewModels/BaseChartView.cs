/*
 * Builds two line charts, voltage and current over time, from an activator model's measurements so
 * a view can bind to them. ViewData locks the model and thins the samples to about 150 points. It
 * rescales them by digits taken from the model's version string and stores them in charting, which
 * both series use as ItemsSource. It then builds each chart with its axes and series and assigns
 * it through Chart_U or Chart_I, whose setters raise PropertyChanged.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using ActivatorViewer.Models;

namespace ActivatorViewer.ViewModels {
    internal class BaseChartView : BaseViewModel {
        #region Fields
        /// <summary>
        /// Target number of plotted points; longer measurement lists are thinned toward it, shorter
        /// ones are shown whole.
        /// </summary>
        protected const double pointsChart = 150.0;
        protected ActivatorModel model = null;
        protected Style legendStyle, legendItemStyle;
        protected Style dataPointStyle_U, dataPointStyle_I;
        /// <summary>
        /// Points currently shown; ViewData replaces this list on each call, and both series share
        /// it.
        /// </summary>
        protected List<Measurement> charting = null;
        private Chart _chart_u = null;
        private Chart _chart_i = null;
        #endregion
        #region Constructor
        public BaseChartView(ActivatorModel model) {
            this.model = model;
            legendItemStyle = new Style(typeof(LegendItem));
            legendItemStyle.Setters.Add(new Setter(LegendItem.VisibilityProperty, Visibility.Collapsed));
            legendStyle = new Style(typeof(Legend));
            // A null template leaves the legend with no visual, and the collapsed item style above
            // hides its entries.
            legendStyle.Setters.Add(new Setter(Legend.TemplateProperty, null));
            dataPointStyle_U = new Style(typeof(LineDataPoint));
            dataPointStyle_U.Setters.Add(new Setter(LineDataPoint.BackgroundProperty, new SolidColorBrush(Colors.Red)));
            // With no template, single points get no marker, so only the red line is drawn; the
            // current style below does the same in blue.
            dataPointStyle_U.Setters.Add(new Setter(LineDataPoint.TemplateProperty, null));
            dataPointStyle_I = new Style(typeof(LineDataPoint));
            dataPointStyle_I.Setters.Add(new Setter(LineDataPoint.BackgroundProperty, new SolidColorBrush(Colors.Blue)));
            dataPointStyle_I.Setters.Add(new Setter(LineDataPoint.TemplateProperty, null));
            charting = new List<Measurement>();
        }
        #endregion
        #region Methods
        public virtual void ViewData() {
            // The model is the lock object; Exit in finally releases it even when parsing or
            // charting throws.
            Monitor.Enter(model);
            try {
                // The arguments are the old list and a start value of -1, so the first item is
                // always kept. Bit 0 of the fourth version field gives the connection type, and
                // the third field gives the scale digits. The version needs at least four
                // dot-separated integer parts or this throws.
                new Action<List<Measurement>, int, int, int>(delegate (List<Measurement> list, int number, int type_connect, int ext) {
                    charting = new List<Measurement>(
                        (
                            model.Measurements.Count > pointsChart ?
                            model.Measurements.Where((item, index) => { int oldNumber = number; number = Convert.ToInt32(index * pointsChart / model.Measurements.Count); return number.Equals(oldNumber).Equals(false); }) :
                            model.Measurements
                        ).
                        Select(item => new Measurement() {
                            Date = item.Date.ToLocalTime(),
                            U = item.U * (1 + type_connect * (model.Commands.ElementAt(item.NumberCommand).Mode.Equals(ModeWork.Discharge).Equals(true) ? ext % 10 : ext / 10)),
                            I = item.I * (1 + (type_connect.Equals(0).Equals(true) ? (model.Commands.ElementAt(item.NumberCommand).Mode.Equals(ModeWork.Discharge).Equals(true) ? ext % 10 : ext / 10) : 0)),
                            NumberCommand = item.NumberCommand,
                            Q = item.Q,
                            State = item.State
                        })
                        );
                    // Empties the list passed in, which is the previous charting instance, not the
                    // one just built.
                    list.Clear();
                }).Invoke(charting, -1, int.Parse(model.Version.Split(new char[] { '.' }).ElementAt(3)) & 0x01, int.Parse(model.Version.Split(new char[] { '.' }).ElementAt(2)));
                // With nothing to plot, no charts are built, and Chart_U and Chart_I keep their
                // earlier values.
                if (charting.Count.Equals(0).Equals(true))
                    return;
                
                new Action<Chart>(delegate(Chart chart_u) {
                    // The Y range spans the lowest to highest plotted voltage, padded by 0.5 on
                    // each side; values from 11.8 to 12.6 give an axis from 11.3 to 13.1.
                    chart_u.Axes.Add(new LinearAxis() {
                        Orientation = AxisOrientation.Y,
                        ShowGridLines = true,
                        Minimum = charting.Aggregate(charting.First().U, (min, item) => Math.Min(min, item.U)) - 0.5,
                        Maximum = charting.Aggregate(charting.First().U, (max, item) => Math.Max(max, item.U)) + 0.5,
                        FontStyle = FontStyles.Italic,
                        FontWeight = FontWeights.Bold,
                        Title = $"{Resources.Strings.U}, {Resources.Strings.V}"
                    });
                    // Zero height keeps this time axis from taking space; the current chart's time
                    // axis has no such limit.
                    chart_u.Axes.Add(new DateTimeAxis() {
                        Orientation = AxisOrientation.X,
                        ShowGridLines = true,
                        Background = new SolidColorBrush(Colors.White),
                        Height = 0.0,
                        FontStyle = FontStyles.Italic,
                        FontWeight = FontWeights.Bold
                    });
                    chart_u.Series.Add(new LineSeries() {
                        LegendItemStyle = legendItemStyle,
                        DataPointStyle = dataPointStyle_U,
                        IndependentValuePath = "Y",
                        ItemsSource = charting,
                        DependentValueBinding = new Binding("U"),
                        IndependentValueBinding = new Binding("Date")
                    });
                    // The setter raises PropertyChanged, so a view bound to Chart_U picks up the
                    // new chart.
                    Chart_U = chart_u;
                }).Invoke(new Chart() {
                    LegendStyle = legendStyle,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    HorizontalAlignment = HorizontalAlignment.Stretch
                });

                new Action<Chart>(delegate (Chart chart_i) {
                    // Same 0.5 padding as the voltage axis, applied to current.
                    chart_i.Axes.Add(new LinearAxis() {
                        Orientation = AxisOrientation.Y,
                        ShowGridLines = true,
                        Minimum = charting.Aggregate(charting.First().I, (min, item) => Math.Min(min, item.I)) - 0.5,
                        Maximum = charting.Aggregate(charting.First().I, (max, item) => Math.Max(max, item.I)) + 0.5,
                        FontStyle = FontStyles.Italic,
                        FontWeight = FontWeights.Bold,
                        Title = $"{Resources.Strings.I}, A"
                    });
                    chart_i.Axes.Add(new DateTimeAxis() {
                        Orientation = AxisOrientation.X,
                        ShowGridLines = true,
                        Background = new SolidColorBrush(Colors.White),
                        FontStyle = FontStyles.Italic,
                        FontWeight = FontWeights.Bold
                    });
                    chart_i.Series.Add(new LineSeries() {
                        LegendItemStyle = legendItemStyle,
                        DataPointStyle = dataPointStyle_I,
                        IndependentValuePath = "Y",
                        ItemsSource = charting,
                        DependentValueBinding = new Binding("I"),
                        IndependentValueBinding = new Binding("Date")
                    });
                    Chart_I = chart_i;
                }).Invoke(new Chart() {
                    LegendStyle = legendStyle,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    HorizontalAlignment = HorizontalAlignment.Stretch
                });
            }
            finally {
                Monitor.Exit(model);
            }
        }
        #endregion
        #region Properties
        public Chart Chart_U {
            get {
                // Each read sets the Y axis title again from the resource strings, so the label
                // shows the resource values at the time of reading.
                new Action<RangeAxis>(delegate (RangeAxis AxisY) {
                    if (AxisY != null)
                        AxisY.Title = $"{Resources.Strings.U}, {Resources.Strings.V}";
                }).Invoke(_chart_u?.Axes.FirstOrDefault(item => (item as RangeAxis).Orientation.Equals(AxisOrientation.Y)) as RangeAxis);
                return _chart_u;
            }
            set { _chart_u = value; RaisePropertyChanged("Chart_U"); }
        }
        public Chart Chart_I {
            get {
                // Same title refresh as Chart_U, with the unit written as A.
                new Action<RangeAxis>(delegate (RangeAxis AxisY) {
                    if (AxisY != null)
                        AxisY.Title = $"{Resources.Strings.I}, A";
                }).Invoke(_chart_i?.Axes.FirstOrDefault(item => (item as RangeAxis).Orientation.Equals(AxisOrientation.Y)) as RangeAxis);
                return _chart_i;
            }
            set { _chart_i = value; RaisePropertyChanged("Chart_I"); }
        }
        #endregion
    }
}
