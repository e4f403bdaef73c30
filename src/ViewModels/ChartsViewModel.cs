using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ActivatorViewer.Models;
using ActivatorViewer.Resources;

using Control = System.Windows.Controls.Control;

namespace ActivatorViewer.ViewModels
{
    class ChartsViewModel : BaseViewModel
    {
        /// <summary>
        /// Target number of plotted points per series; a window wider than this is thinned down to
        /// roughly this many points.
        /// </summary>
        protected const double pointsChart = 150d;
        /// <summary>
        /// Holds 16 entries, so series pick a color with "&amp; 15", which wraps any index into
        /// 0..15; the last five entries repeat the first five.
        /// </summary>
        protected List<Color> colors;

        /// <summary>
        /// Y-axis base limits; a model whose Version starts with 21 uses the _2 set, and every
        /// other model uses the _1 set.
        /// </summary>
        private const double maxValueU_1 = 26d;
        private const double minValueU_1 = 0d;
        private const double maxValueU_2 = 66d;
        private const double minValueU_2 = 0d;
        private const double maxValueI_1 = 37d;
        private const double minValueI_1 = -37d;
        private const double maxValueI_2 = 16d;
        private const double minValueI_2 = -16d;

        /// <summary>
        /// Needs a non-empty models sequence whose members each have a Version with at least four
        /// dot-separated integer parts; otherwise Max or int.Parse in ViewData throws here.
        /// </summary>
        public ChartsViewModel(IEnumerable<ActivatorViewModel> models)
        {
            colors = new List<Color>
            {
                Colors.Aqua,
                Colors.Blue,
                Colors.Fuchsia,
                Colors.Green,
                Colors.Lime,
                Colors.Maroon,
                Colors.Navy,
                Colors.Olive,
                Colors.Purple,
                Colors.Red,
                Colors.Teal,

                Colors.Aqua,
                Colors.Blue,
                Colors.Fuchsia,
                Colors.Green,
                Colors.Lime
            };
            charting = models;
            // Both charts are built at construction, so MinU/MaxU/MinI/MaxI can read their axes
            // from here on.
            ViewData();
        }

        public void ViewData()
        {
            // window is the number of samples shown: the longest Measurements count divided by
            // Scale. For example, 3000 samples at Scale 4 gives 750. A Scale of 0 makes the
            // quotient infinite, and Convert.ToInt32 then throws OverflowException.
            new Action<int>(window =>
            {
                new Action<IEnumerable<Tuple<int, int, int>>>(args =>
                {
                    #region Chart U = f(t)
                    new Action<Chart, Chart>((oldchart, chart_u) =>
                    {
                        // On the first build, Chart_U is still null, so the bounds come from the
                        // constants. In integer math, the maximum is scaled by 1 + bit·(third part
                        // / 10); (21, 1, 25) gives 66·(1 + 2) = 198. On later rebuilds, Chart_U is
                        // still the old chart at this point, so the bounds set by the user are
                        // carried over.
                        chart_u.Axes.Add(new LinearAxis
                        {
                            FontStyle = FontStyles.Italic,
                            Orientation = AxisOrientation.Y,
                            ShowGridLines = true,


                            Minimum = (Chart_U == null) ? args.Min(item => (item.Item1.Equals(21)) ? minValueU_2 : minValueU_1) : MinU,
                            Maximum = (Chart_U == null) ? args.Max(item => ((item.Item1.Equals(21)) ? maxValueU_2 : maxValueU_1) * (1 + item.Item2 * item.Item3 / 10)) : MaxU,

                            Title = $"{Strings.U}, {Strings.V}"
                        });
                        chart_u.Axes.Add(new LinearAxis
                        {
                            FontStyle = FontStyles.Italic,
                            Orientation = AxisOrientation.X,
                            ShowGridLines = true,
                            Background = new SolidColorBrush(Colors.White),
                            Height = 0
                        });
                        // Select runs only because of ToList; its lambda adds one series per
                        // model, with index matching the model's position in args.
                        charting.Select((item, index) =>
                        {
                            // Each point is (absolute sample index, U × factor). The factor is 1 +
                            // bit × (units digit when the point's command is Discharge, else tens
                            // digit). The slice starts at Offset·window − window and takes window
                            // points, so Offset 1 shows the first window. When window exceeds 150,
                            // a point is kept only when round(i·150/window) differs from the
                            // previous value, which starts at −1 so the first point is always
                            // kept. For example, window 300 keeps about every other point.
                            chart_u.Series.Add(new LineSeries
                            {
                                Title = item.DisplayName,
                                DataPointStyle = new Func<Style, Style>(dataPointStyle =>
                                {
                                    // Clearing the template hides the point markers and leaves
                                    // only the line; the Background setter still gives the series
                                    // its line color.
                                    dataPointStyle.Setters.Add(new Setter(Control.TemplateProperty, null));
                                    dataPointStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(colors.ElementAt((index + 8) & 15))));
                                    return dataPointStyle;
                                }).Invoke(new Style(typeof(LineDataPoint))),
                                IndependentValuePath = "Y",
                                ItemsSource = new Func<IEnumerable<Tuple<int, double>>, int, IEnumerable<Tuple<int, double>>>((points, number) =>
                                    { return (window > pointsChart) ? points.Where((point, i) => { int oldNumber = number; return (number = Convert.ToInt32(i * pointsChart / window)).Equals(oldNumber).Equals(false); }) : points; })
                                .Invoke(item.Measurements.Select((point, i) => new Tuple<int, double>(i, point.U * (1 + args.ElementAt(index).Item2 * (item.Commands.ElementAt(point.NumberCommand).Mode.Equals(ModeWork.Discharge) ? args.ElementAt(index).Item3 % 10 : args.ElementAt(index).Item3 / 10)))).Where((point, i) => i >= Convert.ToInt32(Offset * window) - window).Take(window), -1),


                                DependentValueBinding = new Binding("Item2"),
                                IndependentValueBinding = new Binding("Item1"),
                                Tag = "U"
                            });
                            return index;
                        }).ToList();
                        // Assigning the new chart raises the change notification that puts it into
                        // the view; only after that are the old chart's series cleared.
                        this.Chart_U = chart_u;
                        oldchart?.Series.Clear();
                    }).Invoke(this.Chart_U, new Chart { VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch, BorderBrush = new SolidColorBrush(Colors.Transparent) });
                    #endregion Chart U = f(t)
                    #region Chart I = f(t)
                    new Action<Chart, Chart>((oldchart, chart_i) =>
                    {
                        chart_i.Axes.Add(new LinearAxis
                        {
                            FontStyle = FontStyles.Italic,
                            Orientation = AxisOrientation.Y,
                            ShowGridLines = true,


                            Minimum = (Chart_I == null) ? args.Min(item => (item.Item1.Equals(21) ? minValueI_2 : minValueI_1) * (1 + (item.Item2.Equals(0) ? item.Item3 % 10 : 0))) : MinI,
                            Maximum = (Chart_I == null) ? args.Max(item => (item.Item1.Equals(21) ? maxValueI_2 : maxValueI_1) * (1 + (item.Item2.Equals(0) ? item.Item3 / 10 : 0))) : MaxI,

                            Title = $"{Strings.I}, A"
                        });
                        chart_i.Axes.Add(new LinearAxis
                        {
                            FontStyle = FontStyles.Italic,
                            Orientation = AxisOrientation.X,
                            ShowGridLines = true,
                            Background = new SolidColorBrush(Colors.White),
                            Title = $"{Strings.Period}, {Strings.Second}"
                        });
                        charting.Select((item, index) =>
                        {
                            chart_i.Series.Add(new LineSeries
                            {
                                Title = item.DisplayName,
                                DataPointStyle = new Func<Style, Style>(dataPointStyle =>
                                {
                                    dataPointStyle.Setters.Add(new Setter(Control.TemplateProperty, null));
                                    // Points use the same slicing and thinning as the U series,
                                    // but the factor is used only when the Version bit is 0, and
                                    // is 1 otherwise.
                                    dataPointStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(colors.ElementAt(index & 15))));
                                    return dataPointStyle;
                                }).Invoke(new Style(typeof(LineDataPoint))),
                                IndependentValuePath = "Y",
                                ItemsSource = new Func<IEnumerable<Tuple<int, double>>, int, IEnumerable<Tuple<int, double>>>((points, number) =>
                                    { return (window > pointsChart) ? points.Where((point, i) => { int oldNumber = number; return (number = Convert.ToInt32(i * pointsChart / window)).Equals(oldNumber).Equals(false); }) : points; })
                                .Invoke(item.Measurements.Select((point, i) => new Tuple<int, double>(i, point.I * (1 + (args.ElementAt(index).Item2.Equals(0) ? item.Commands.ElementAt(point.NumberCommand).Mode.Equals(ModeWork.Discharge) ? args.ElementAt(index).Item3 % 10 : args.ElementAt(index).Item3 / 10 : 0)))).Where((point, i) => i >= Convert.ToInt32(Offset * window) - window).Take(window), -1),


                                DependentValueBinding = new Binding("Item2"),
                                IndependentValueBinding = new Binding("Item1"),
                                Tag = "I"
                            });
                            return index;
                        }).ToList();

                        this.Chart_I = chart_i;
                        oldchart?.Series.Clear();
                    }).Invoke(this.Chart_I, new Chart { VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch, BorderBrush = new SolidColorBrush(Colors.Transparent) });
                    #endregion Chart I = f(t)
                }).Invoke(charting.Select(item => Tuple.Create(
                    int.Parse(item.Version.Split('.').First()),
                    (int.Parse(item.Version.Split('.').ElementAt(3)) & 1),
                    int.Parse(item.Version.Split('.').ElementAt(2))
                )));
            }).Invoke(Convert.ToInt32(charting.Max(item => item.Measurements.Count()) / Scale));
        }
        
        /// <summary>
        /// Recomputes the full U range with the same formula as the first build, then shows a band
        /// 1/ScaleU of its height. ValueU equal to ScaleU puts the band at the bottom, and ValueU
        /// equal to 1 puts it at the top. For a range of 0–26 with ScaleU 2: ValueU 1 gives 13–26,
        /// and ValueU 2 gives 0–13.
        /// </summary>
        private void SetAxisU()
        {
            new Action<IEnumerable<Tuple<int, int>>>(args =>
            {
                new Action<double, double>((minimumU, maximumU) =>
                {
                    new Action<double>(min =>
                    {
                        new Action<double>(max =>
                        {
                            // When the new minimum lies above the current maximum, the maximum is
                            // moved first, so the axis never holds a minimum above its maximum
                            // between the two assignments.
                            if (min > MaxU) { MaxU = max; MinU = min; } else { MinU = min; MaxU = max; }
                        }).Invoke(min + (maximumU - minimumU) / ScaleU);
                    }).Invoke(minimumU + ((maximumU - minimumU) / ScaleU * (ScaleU - ValueU)));
                }).Invoke(args.Min(item => (item.Item1.Equals(21)) ? minValueU_2 : minValueU_1), args.Max(item => ((item.Item1.Equals(21)) ? maxValueU_2 : maxValueU_1) * item.Item2));
            }).Invoke(charting.Select(item => Tuple.Create(
                    int.Parse(item.Version.Split('.').First()),
                    1 + (int.Parse(item.Version.Split('.').ElementAt(3)) & 1) * int.Parse(item.Version.Split('.').ElementAt(2)) / 10)));
        }

        private void SetAxisI()
        {
            new Action<IEnumerable<Tuple<int, bool, int>>>(args =>
            {
                new Action<double, double>((minimumI, maximumI) =>
                {
                    new Action<double>(min =>
                    {
                        new Action<double>(max =>
                        {
                            if (min > MaxI) { MaxI = max; MinI = min; } else { MinI = min; MaxI = max; }
                        }).Invoke(min + (maximumI - minimumI) / ScaleI);
                    }).Invoke(minimumI + ((maximumI - minimumI) / ScaleI * (ScaleI - ValueI)));
                }).Invoke(args.Min(item => (item.Item1.Equals(21) ? minValueI_2 : minValueI_1) * (1 + (item.Item2 ? item.Item3 % 10 : 0))), args.Max(item => (item.Item1.Equals(21) ? maxValueI_2 : maxValueI_1) * (1 + (item.Item2 ? item.Item3 / 10 : 0))));
            }).Invoke(charting.Select(item => Tuple.Create(
                    int.Parse(item.Version.Split('.').First()),
                    (int.Parse(item.Version.Split('.').ElementAt(3)) & 1).Equals(0),
                    int.Parse(item.Version.Split('.').ElementAt(2))
                )));
        }

        /// <summary>
        /// The models given at construction; ViewData and both SetAxis methods enumerate this
        /// sequence again on every call.
        /// </summary>
        private IEnumerable<ActivatorViewModel> charting = null;

        //Private
        private double _scaleU = 1, _valueU = 1;
        private double _scaleI = 1, _valueI = 1;
        /// <summary>
        /// Scale divides the sample count into the window width. Offset places the window, counted
        /// in window widths, from 1 at the start up to Scale at the end.
        /// </summary>
        private double _scale = 1, _offset = 1;

        private Chart _chart_u = null;
        private Chart _chart_i = null;

        /*Chart*/
        public Chart Chart_U { get { return _chart_u; } set { _chart_u = value; RaisePropertyChanged("Chart_U"); } }
        public Chart Chart_I { get { return _chart_i; } set { _chart_i = value; RaisePropertyChanged("Chart_I"); } }
        /// <summary>
        /// When Offset is above the new Scale, setting Offset does the rebuild; otherwise ViewData
        /// runs directly. Either way, the charts are rebuilt once per change.
        /// </summary>
        public double Scale { get { return _scale; } set { if (Scale.Equals(value).Equals(false)) { _scale = value; if (Offset > Scale) Offset = Scale; else ViewData(); RaisePropertyChanged("Scale"); RaisePropertyChanged("TextScale"); } } }
        public string TextScale { get { return $"{Scale * 100:F0}%"; } }
        public double Offset { get { return _offset; } set { if (Offset.Equals(value).Equals(false)) { _offset = value; ViewData(); RaisePropertyChanged("Offset"); } } }
        /// <summary>
        /// The same pattern as Scale: clamping ValueU calls SetAxisU through its own setter, and
        /// otherwise SetAxisU is called here.
        /// </summary>
        public double ScaleU { get { return _scaleU; } set { if (ScaleU.Equals(value).Equals(false)) { _scaleU = value; if (ValueU > ScaleU) ValueU = ScaleU; else SetAxisU(); RaisePropertyChanged("ScaleU"); RaisePropertyChanged("TextScaleU"); } } }
        public string TextScaleU { get { return $"{ScaleU * 100:F0}%"; } }
        public double ValueU { get { return _valueU; } set { if (ValueU.Equals(value).Equals(false)) { _valueU = value; SetAxisU(); RaisePropertyChanged("ValueU"); } } }
        /// <summary>
        /// Axis 0 is the Y axis, because ViewData adds it first. These accessors need Chart_U to be
        /// built and its Minimum and Maximum to hold values.
        /// </summary>
        public double MinU { get { return (Chart_U.Axes.ElementAt(0) as LinearAxis).Minimum.Value; } set { if (MinU.Equals(value).Equals(false)) (Chart_U.Axes.ElementAt(0) as LinearAxis).Minimum = value; } }
        public double MaxU { get { return (Chart_U.Axes.ElementAt(0) as LinearAxis).Maximum.Value; } set { if (MaxU.Equals(value).Equals(false)) (Chart_U.Axes.ElementAt(0) as LinearAxis).Maximum = value; } }


        public double ScaleI { get { return _scaleI; } set { if (ScaleI.Equals(value).Equals(false)) { _scaleI = value; if (ValueI > ScaleI) ValueI = ScaleI; else SetAxisI(); RaisePropertyChanged("ScaleI"); RaisePropertyChanged("TextScaleI"); } } }
        public string TextScaleI { get { return $"{ScaleI * 100:F0}%"; } }
        public double ValueI { get { return _valueI; } set { if (ValueI.Equals(value).Equals(false)) { _valueI = value; SetAxisI(); RaisePropertyChanged("ValueI"); } } }
        public double MinI { get { return (Chart_I.Axes.ElementAt(0) as LinearAxis).Minimum.Value; } set { if (MinI.Equals(value).Equals(false)) (Chart_I.Axes.ElementAt(0) as LinearAxis).Minimum = value; } }
        public double MaxI { get { return (Chart_I.Axes.ElementAt(0) as LinearAxis).Maximum.Value; } set { if (MaxI.Equals(value).Equals(false)) (Chart_I.Axes.ElementAt(0) as LinearAxis).Maximum = value; } }

        //Command
        public static ExecutedRoutedEventHandler ScaleUExecuted { get { return new ExecutedRoutedEventHandler((sender, e) => new Action<ChartsViewModel>(vm => { if ((vm == null).Equals(false)) vm.ScaleU = 1; }).Invoke((e.Parameter as ChartsViewModel))); } }
        /// <summary>
        /// The reset is enabled only when the U zoom is above 1. A missing or wrong parameter
        /// counts as 1, so the command is disabled.
        /// </summary>
        public static CanExecuteRoutedEventHandler ScaleUCanExecute { get { return new CanExecuteRoutedEventHandler((sender, e) => { e.CanExecute = ((e.Parameter as ChartsViewModel)?.ScaleU ?? 1) > 1; e.Handled = true; }); } }
        public static ExecutedRoutedEventHandler ScaleIExecuted { get { return new ExecutedRoutedEventHandler((sender, e) => new Action<ChartsViewModel>(vm => { if ((vm == null).Equals(false)) vm.ScaleI = 1; }).Invoke((e.Parameter as ChartsViewModel))); } }
        public static CanExecuteRoutedEventHandler ScaleICanExecute { get { return new CanExecuteRoutedEventHandler((sender, e) => { e.CanExecute = ((e.Parameter as ChartsViewModel)?.ScaleI ?? 1) > 1; e.Handled = true; }); } }

        /// <summary>
        /// Sets Scale to 1 on the ChartsViewModel passed as the command parameter; Scale's setter
        /// then clamps Offset and rebuilds both charts.
        /// </summary>
        public static ExecutedRoutedEventHandler ScaleDateExecuted { get { return new ExecutedRoutedEventHandler((sender, e) => new Action<ChartsViewModel>(vm => { if ((vm == null).Equals(false)) vm.Scale = 1; }).Invoke((e.Parameter as ChartsViewModel))); } }
        /// <summary>
        /// Marking the event handled stops routing, so this result is final for the command.
        /// </summary>
        public static CanExecuteRoutedEventHandler ScaleDateCanExecute { get { return new CanExecuteRoutedEventHandler((sender, e) => { e.CanExecute = ((e.Parameter as ChartsViewModel)?.Scale ?? 1) > 1; e.Handled = true; }); } }
    }
}
