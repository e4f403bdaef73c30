/*
 * Builds the voltage and current charts for an `ActivatorModel` and lets the user zoom and pan
 * each axis. `ViewData` takes the part of `model.Measurements` selected by `Scale` and `Offset`
 * and thins it if needed. It rescales voltage or current according to fields of `model.Version`,
 * then puts the result in a fresh list bound to two newly built charts that replace `Chart_U` and
 * `Chart_I`. `SetAxisU` and `SetAxisI` only move the value-axis limits of the charts already
 * shown, and they work through the `MinU`/`MaxU` and `MinI`/`MaxI` properties, which read and
 * write the first axis of each chart directly. Zoom and offset setters keep each offset no larger
 * than its zoom factor and trigger a single redraw or axis update. Static routed-command handlers
 * reset a zoom to 1, and each one is enabled only while that zoom is above 1.
 */
using ActivatorViewer.Models;
using ActivatorViewer.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace ActivatorViewer.ViewModels
{
    /// <summary>
    /// Контекст визуализации данных
    /// </summary>
    internal class ChartViewModel: BaseChartView
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public ChartViewModel(ActivatorModel model) : base(model)
        {
            // Must run here: `Chart_U` and `Chart_I` are created only by `ViewData`, and `MinU`,
            // `MaxU`, `MinI` and `MaxI` dereference them, so the axis setters can only be used
            // after this call.
            ViewData();
        }

        /// <summary>
        /// Визуализация данных
        /// </summary>
        public override void ViewData()
        {
            // Holds the model's monitor for the whole rebuild, so code that also locks `model`
            // cannot change `Measurements` or `Commands` while they are read; `finally` releases
            // it even when parsing or chart building throws.
            Monitor.Enter(model);
            try
            {
                // Parameters: `version` is the first field of `model.Version`, `type_connect` is 0
                // or 1 from the fourth field, and `ext` is the third field, whose ones digit and
                // tens digit act as separate multipliers.
                Action<int, int, int> showData = (version, type_connect, ext) =>
                    {
                        // `window` is the number of measurements shown at the current zoom, `Count
                        // / Scale`; with 1000 measurements and `Scale` = 4 it is 250. `number`
                        // carries the last thinning bucket between items, and `list` is the
                        // previous data list, emptied once the new one is built.
                        Action<List<Measurement>, int, int> checkingData = (list, window, number) =>
                          {
                              // A point is kept only when Convert.ToInt32(index * 150 / window)
                              // differs from the last computed bucket, so about 150 points
                              // survive. For a window of 300, indexes 0 and 1 map to 0 (0.5 rounds
                              // to even), and index 2 maps to 1. Because number starts at -1, index
                              // 0 is always kept. Windows of 150 or fewer pass through whole.
                              Func<IEnumerable<Measurement>, IEnumerable<Measurement>> thinning = (points) =>
                                  new List<Measurement>(window > pointsChart ? points.Where((item, index) =>
                                  {
                                      // Writes to the captured `number`, so each item's test
                                      // depends on the item before it; this is why the filter is
                                      // evaluated once, in order, by the `List` constructor.
                                      Func<int, bool> changed = (oldNumber) =>
                                          {
                                              number = Convert.ToInt32(index * pointsChart / window);
                                              return !number.Equals(oldNumber);
                                          };
                                      return changed(number);
                                  }) : points).Select(item => new Measurement
                                  {
                                      Date            = item.Date.ToLocalTime(),
                                      U               = item.U * (1 + (type_connect * (model.Commands.ElementAt(item.NumberCommand).Mode.Equals(ModeWork.Discharge) ? ext % 10 : ext / 10))),
                                      I               = item.I * (1 + (type_connect.Equals(0) ? (model.Commands.ElementAt(item.NumberCommand).Mode.Equals(ModeWork.Discharge) ? ext % 10 : ext / 10) : 0)),
                                      NumberCommand   = item.NumberCommand,
                                      Q               = item.Q,
                                      State           = item.State
                                  });
                              // The slice starts at `Offset * window - window` and takes `window`
                              // items: with `window` = 250 and `Offset` = 2 it covers indexes 250
                              // to 499. `Offset` = 1 starts at 0, and `Offset` = `Scale` ends near
                              // the last measurement. In the mapping, exactly one of `U` or `I` is
                              // scaled: `U` when `type_connect` is 1, `I` when it is 0. The factor
                              // is 1 plus the ones digit of `ext` for commands in Discharge mode,
                              // or 1 plus its tens digit otherwise, using integer division. With
                              // `ext` = 32 that gives 3 and 4.
                              charting = thinning(model.Measurements.Where((item, index) => index >= Convert.ToInt32(Offset * window) - window).Take(window)).ToList();
                              // `charting` already points to the new list, so this empties only
                              // the old list that is still bound to the previous charts' series.
                              list.Clear();
                          }; checkingData(charting, Convert.ToInt32(model.Measurements.Count / Scale), -1);

                        // `oldchart` is the chart being replaced. It is read through `Chart_U`
                        // inside the axis initializer before `Chart_U` is reassigned, so the new
                        // chart inherits the current `MinU`/`MaxU` zoom, and defaults apply only
                        // on the first build.
                        Action<Chart, Chart> showU = (oldchart, chart_u) =>
                            {
                                // This axis must stay the first one added, because `MinU` and
                                // `MaxU` fetch it with `ElementAt(0)`. The default maximum grows
                                // by `type_connect * ext / 10` in integer arithmetic, so with
                                // `ext` = 32 and `type_connect` = 1 the top is multiplied by 4,
                                // and by 1 when `type_connect` is 0.
                                chart_u.Axes.Add(new LinearAxis
                                {
                                    FontStyle       = FontStyles.Italic,
                                    Orientation     = AxisOrientation.Y,
                                    ShowGridLines   = true,
                                    Minimum         = Chart_U == null ? (version.Equals(21) ? minValueU_2 : minValueU_1) : MinU,
                                    Maximum         = Chart_U == null ? (version.Equals(21) ? maxValueU_2 : maxValueU_1) * (1 + type_connect * ext / 10) : MaxU,
                                    Title           = Strings.U + ", " + Strings.V
                                });
                                // A zero `Height` collapses the time axis of the voltage chart, so
                                // the time scale is shown only on the current chart below it.
                                chart_u.Axes.Add(new DateTimeAxis
                                {
                                    FontStyle       = FontStyles.Italic,
                                    Orientation     = AxisOrientation.X,
                                    ShowGridLines   = true,
                                    Background      = new SolidColorBrush(Colors.White),
                                    Height          = 0
                                });
                                // Both series use the same `charting` list as `ItemsSource`, so
                                // the two charts always show the same measurement slice.
                                chart_u.Series.Add(new LineSeries
                                {
                                    LegendItemStyle         = legendItemStyle,
                                    DataPointStyle          = dataPointStyle_U,
                                    IndependentValuePath    = "Y",
                                    ItemsSource             = charting,
                                    DependentValueBinding   = new Binding("U"),
                                    IndependentValueBinding = new Binding("Date")
                                });
                                // Published only after the new chart is fully built; the old
                                // chart's series is cleared afterwards.
                                Chart_U = chart_u;
                                oldchart?.Series.Clear();
                            }; showU(Chart_U, new Chart 
                        { 
                            LegendStyle         = legendStyle, 
                            VerticalAlignment   = VerticalAlignment.Stretch, 
                            HorizontalAlignment = HorizontalAlignment.Stretch, 
                            BorderBrush         = new SolidColorBrush(Colors.Transparent)
                        });

                        // Same replacement order as for voltage: the current `MinI`/`MaxI` are
                        // read from the old chart before `Chart_I` is reassigned.
                        Action<Chart, Chart> showI = (oldchart, chart_i) =>
                            {
                                // The default minimum uses the ones digit of `ext` and the maximum
                                // the tens digit, both only when `type_connect` is 0. For version
                                // 21 with `ext` = 32 this gives -16·3 = -48 to 16·4 = 64. It must
                                // stay the first axis because of `MinI` and `MaxI`.
                                chart_i.Axes.Add(new LinearAxis
                                {
                                    FontStyle       = FontStyles.Italic,
                                    Orientation     = AxisOrientation.Y,
                                    ShowGridLines   = true,
                                    Minimum         = Chart_I == null ? (version.Equals(21) ? minValueI_2 : minValueI_1) * (1 + (type_connect.Equals(0) ? ext % 10 : 0)) : MinI,
                                    Maximum         = Chart_I == null ? (version.Equals(21) ? maxValueI_2 : maxValueI_1) * (1 + (type_connect.Equals(0) ? ext / 10 : 0)) : MaxI,
                                    Title           = Strings.I + ", A"
                                });
                                // Unlike the voltage chart, this time axis keeps its height, so
                                // its labels are visible.
                                chart_i.Axes.Add(new DateTimeAxis
                                {
                                    FontStyle       = FontStyles.Italic,
                                    Orientation     = AxisOrientation.X,
                                    ShowGridLines   = true,
                                    Background      = new SolidColorBrush(Colors.White)
                                });
                                chart_i.Series.Add(new LineSeries
                                {
                                    LegendItemStyle         = legendItemStyle,
                                    DataPointStyle          = dataPointStyle_I,
                                    IndependentValuePath    = "Y",
                                    ItemsSource             = charting,
                                    DependentValueBinding   = new Binding("I"),
                                    IndependentValueBinding = new Binding("Date")
                                });
                                // After this, `MinI`/`MaxI` act on the new chart's axis.
                                Chart_I = chart_i;
                                oldchart?.Series.Clear();
                            }; showI(Chart_I, new Chart
                        { 
                            LegendStyle         = legendStyle, 
                            VerticalAlignment   = VerticalAlignment.Stretch, 
                            HorizontalAlignment = HorizontalAlignment.Stretch, 
                            BorderBrush         = new SolidColorBrush(Colors.Transparent) 
                        });
                    };
                showData(int.Parse(model.Version.Split('.').First()), int.Parse(model.Version.Split('.').ElementAt(3)) & 1, int.Parse(model.Version.Split('.').ElementAt(2)));
            }
            finally
            {
                Monitor.Exit(model);
            }
        }

        /// <summary>
        /// Корректировка оси напряжения по амплитуде
        /// </summary>
        private void SetAxisU()
        {
            // `Ku` is computed as `1 + type_connect * ext / 10` in integer arithmetic, the same
            // factor as the initial voltage axis maximum, so zooming covers the same full range
            // the chart starts with.
            Action<int, int> scaleAxis = (version, Ku) =>
                {
                    // Splits the full range into `ScaleU` equal spans and shows one of them.
                    // `ValueU` = `ScaleU` gives the bottom span, and `ValueU` = 1 gives the top
                    // one. For version 21 with `Ku` = 1 (0 to 66) and `ScaleU` = 2: `ValueU` = 1
                    // shows 33 to 66, and `ValueU` = 2 shows 0 to 33.
                    Action<double, double> calculationEdgeData = (minimumU, maximumU) =>
                        {
                            Action<double> getMin = (min) =>
                                {
                                    Action<double> getMax = (max) =>
                                        {
                                            // The order of assignments depends on the direction of
                                            // the move. When the new minimum is above the current
                                            // maximum, the maximum is raised first; otherwise the
                                            // minimum is set first. Either way the axis never
                                            // holds a minimum above its maximum between the two
                                            // writes.
                                            if (min > MaxU)
                                            {
                                                MaxU = max;
                                                MinU = min;
                                            }
                                            else
                                            {
                                                MinU = min;
                                                MaxU = max;
                                            }
                                        }; getMax(min + (((maximumU - minimumU) / ScaleU)));
                                }; getMin(minimumU + (((maximumU - minimumU) / ScaleU) * (ScaleU - ValueU)));
                        }; calculationEdgeData((version.Equals(21) ? minValueU_2 : minValueU_1), (version.Equals(21) ? maxValueU_2 : maxValueU_1) * Ku);
                }; scaleAxis(int.Parse(model.Version.Split('.').First()), 1 + (int.Parse(model.Version.Split('.').ElementAt(3)) & 1) * int.Parse(model.Version.Split('.').ElementAt(2)) / 10);
        }

        /// <summary>
        /// Корректировка оси тока по амплитуде
        /// </summary>
        private void SetAxisI()
        {
            // Here `type_connect` is a bool that is true when the connection bit is 0, matching
            // the condition under which `ViewData` scales the current axis.
            Action<int, bool, int> scaleAxis = (version, type_connect, ext) =>
                {
                    // Uses the same span selection as `SetAxisU`. The full range is first widened
                    // by the ones digit of `ext` at the bottom and by the tens digit at the top,
                    // matching the chart's default axis limits.
                    Action<double, double> calculationEdgeData = (minimumI, maximumI) =>
                        {
                            Action<double> getMin = (min) =>
                                {
                                    Action<double> getMax = (max) =>
                                        {
                                            // Same ordering rule as for voltage, so the current
                                            // axis never holds a minimum above its maximum between
                                            // the two writes.
                                            if (min > MaxI)
                                            {
                                                MaxI = max;
                                                MinI = min;
                                            }
                                            else
                                            {
                                                MinI = min;
                                                MaxI = max;
                                            }
                                        }; getMax(min + (((maximumI - minimumI) / ScaleI)));
                                }; getMin(minimumI + (((maximumI - minimumI) / ScaleI) * (ScaleI - ValueI)));
                        }; calculationEdgeData((version.Equals(21) ? minValueI_2 : minValueI_1) * (1 + (type_connect ? ext % 10 : 0)), (version.Equals(21) ? maxValueI_2 : maxValueI_1) * (1 + (type_connect ? ext / 10 : 0)));
                }; scaleAxis(int.Parse(model.Version.Split('.').First()), (int.Parse(model.Version.Split('.').ElementAt(3)) & 1).Equals(0), int.Parse(model.Version.Split('.').ElementAt(2)));
        }

        /// <summary>
        /// Number of equal spans the voltage range is split into; 1 shows the whole range.
        /// </summary>
        private double _scaleU = 1;
        
        /// <summary>
        /// Which voltage span is shown, from 1 (top) up to `ScaleU` (bottom); the `ScaleU` setter
        /// keeps it no larger than `ScaleU`.
        /// </summary>
        private double _valueU = 1;
        
        /// <summary>
        /// Number of equal spans the current range is split into; 1 shows the whole range.
        /// </summary>
        private double _scaleI = 1;
        
        /// <summary>
        /// Which current span is shown, from 1 (top) up to `ScaleI` (bottom); the `ScaleI` setter
        /// keeps it no larger than `ScaleI`.
        /// </summary>
        private double _valueI = 1;

        /// <summary>
        /// Time zoom: the shown window is the measurement count divided by this value.
        /// </summary>
        private double _scale  = 1;

        /// <summary>
        /// Time window position, multiplied by the window size to get the end index; it is kept no
        /// larger than `_scale`.
        /// </summary>
        private double _offset = 1;

        /// <summary>
        /// Масштаб оси временных интервалов
        /// </summary>
        public double Scale
        {
            // Only one redraw happens either way. If `Offset` exceeds the new zoom, assigning it
            // through its setter redraws; otherwise `ViewData` is called directly.
            set
            {
                if (!Scale.Equals(value))
                {
                    _scale = value;
                    if (Offset > Scale)
                        Offset = Scale;
                    else
                        ViewData();
                    RaisePropertyChanged("Scale");
                    RaisePropertyChanged("TextScale");
                }
            }
            get
            {
                return _scale;
            }
        }

        /// <summary>
        /// Масштаб оси временных интервалов в формате
        /// </summary>
        public string TextScale
        {
            // Formats the zoom as a percentage with no decimals, so 2.5 becomes "250%".
            get { return $"{(Scale * 100.0).ToString("F0")}%"; }
        }

        /// <summary>
        /// Смещение оси временных интервалов 
        /// </summary>
        public double Offset
        {
            // Every real change rebuilds both charts from the new time window.
            set
            {
                if (!Offset.Equals(value))
                {
                    _offset = value;
                    ViewData();
                    RaisePropertyChanged("Offset");
                }
            }
            get
            {
                return _offset;
            }
        }

        /// <summary>
        /// Масштаб оси напряжения
        /// </summary>
        public double ScaleU
        {
            set
            {
                if (!ScaleU.Equals(value))
                {
                    _scaleU = value;
                    // As with `Scale`, clamping `ValueU` lets its setter update the axis, so
                    // `SetAxisU` runs exactly once either way.
                    if (ValueU > ScaleU)
                        ValueU = ScaleU;
                    else
                        SetAxisU();
                    RaisePropertyChanged("ScaleU");
                    RaisePropertyChanged("TextScaleU");
                }
            }
            get
            {
                return _scaleU;
            }
        }

        /// <summary>
        /// Масштаб оси напряжения в формате
        /// </summary>
        public string TextScaleU
        {
            get { return $"{(ScaleU * 100.0).ToString("F0")}%"; }
        }

        /// <summary>
        /// Смещение оси напряжения
        /// </summary>
        public double ValueU
        {
            set
            {
                if (!ValueU.Equals(value))
                {
                    _valueU = value;
                    SetAxisU();
                    RaisePropertyChanged("ValueU");
                }
            }
            get
            {
                return _valueU;
            }
        }

        /// <summary>
        /// Минимальное значение напряжения в графической форме
        /// </summary>
        public double MinU
        {
            // Has no backing field: reads and writes the first axis of `Chart_U`, so it requires
            // `ViewData` to have run. The getter's cast to `double` throws if the axis `Minimum`
            // was never set.
            set
            {
                if (!MinU.Equals(value))
                    ((Chart_U.Axes.ElementAt(0) as LinearAxis)).Minimum = value;
            }
            get
            {
                // No change notification is raised for `MinU`, `MaxU`, `MinI` or `MaxI`; the chart
                // reflects the change through the axis itself.
                return (double)((Chart_U.Axes.ElementAt(0) as LinearAxis)).Minimum;
            }
        }

        /// <summary>
        /// Максимальное значение напряжения в графической форме
        /// </summary>
        public double MaxU
        {
            set
            {
                if (!MaxU.Equals(value))
                    ((Chart_U.Axes.ElementAt(0) as LinearAxis)).Maximum = value;
            }
            get
            {
                return (double)((Chart_U.Axes.ElementAt(0) as LinearAxis)).Maximum;
            }
        }

        /// <summary>
        /// Масштаб оси тока
        /// </summary>
        public double ScaleI
        {
            set
            {
                if (!ScaleI.Equals(value))
                {
                    _scaleI = value;
                    // Clamping `ValueI` triggers `SetAxisI` through its setter, so the axis is
                    // updated once either way.
                    if (ValueI > ScaleI)
                        ValueI = ScaleI;
                    else
                        SetAxisI();
                    RaisePropertyChanged("ScaleI");
                    RaisePropertyChanged("TextScaleI");
                }
            }
            get
            {
                return _scaleI;
            }
        }

        /// <summary>
        /// Масштаб оси тока в формате
        /// </summary>
        public string TextScaleI
        {
            get { return $"{(ScaleI * 100.0).ToString("F0")}%"; }
        }

        /// <summary>
        /// Смещение оси тока
        /// </summary>
        public double ValueI
        {
            set
            {
                if (!ValueI.Equals(value))
                {
                    _valueI = value;
                    SetAxisI();
                    RaisePropertyChanged("ValueI");
                }
            }
            get
            {
                return _valueI;
            }
        }

        /// <summary>
        /// Минимальное значение тока в графической форме
        /// </summary>
        public double MinI
        {
            set
            {
                // Like `MinU`, this acts directly on the first axis of `Chart_I`.
                if (!MinI.Equals(value))
                    ((Chart_I.Axes.ElementAt(0) as LinearAxis)).Minimum = value;
            }
            get
            {
                return (double)((Chart_I.Axes.ElementAt(0) as LinearAxis)).Minimum;
            }
        }

        /// <summary>
        /// Максимальное значение тока в графической форме
        /// </summary>
        public double MaxI
        {
            set
            {
                if (!MaxI.Equals(value))
                    ((Chart_I.Axes.ElementAt(0) as LinearAxis)).Maximum = value;
            }
            get
            {
                return (double)((Chart_I.Axes.ElementAt(0) as LinearAxis)).Maximum;
            }
        }

        /// <summary>
        /// Default voltage range for every version other than 21; the `_2` constants are used when
        /// the first version field is 21.
        /// </summary>
        private const double maxValueU_1 = 26.0;

        private const double minValueU_1 = 0;

        private const double maxValueU_2 = 66.0;

        private const double minValueU_2 = 0;

        /// <summary>
        /// Default current range for every version other than 21, symmetric around zero because
        /// current can be negative.
        /// </summary>
        private const double maxValueI_1 = 37.0;

        private const double minValueI_1 = -37.0;

        private const double maxValueI_2 = 16.0;

        private const double minValueI_2 = -16.0;

        /// <summary>
        /// A new handler is created on each get. It resets the voltage zoom of the view model
        /// passed as the command parameter; if `ValueU` is above 1, the setter clamps it to 1,
        /// which shows the full range.
        /// </summary>
        public static ExecutedRoutedEventHandler ScaleUExecuted
        {
            get
            {
                return new ExecutedRoutedEventHandler((sender, e) =>
                {
                    Action<ChartViewModel> executed = (vm) =>
                        {
                            if (!(vm is null))
                                vm.ScaleU = 1.0;
                        }; executed(e.Parameter as ChartViewModel);
                });
            }
        }

        public static CanExecuteRoutedEventHandler ScaleUCanExecute
        {
            get
            {
                return new CanExecuteRoutedEventHandler((sender, e) =>
                {
                    // A missing or wrong-typed parameter yields null, and the lifted comparison
                    // with null is false, so the command is disabled.
                    e.CanExecute = (e.Parameter as ChartViewModel)?.ScaleU > 1;
                    e.Handled = true;
                });
            }
        }

        /// <summary>
        /// Resets the current zoom of the parameter's view model to 1, which also clamps `ValueI`
        /// back to 1.
        /// </summary>
        public static ExecutedRoutedEventHandler ScaleIExecuted
        {
            get
            {
                return new ExecutedRoutedEventHandler((sender, e) =>
                {
                    Action<ChartViewModel> executed = (vm) =>
                        {
                            if (!(vm is null))
                                vm.ScaleI = 1.0;
                        }; executed(e.Parameter as ChartViewModel);
                });
            }
        }

        /// <summary>
        /// Enabled only while the current axis is zoomed in; a null parameter disables it.
        /// </summary>
        public static CanExecuteRoutedEventHandler ScaleICanExecute
        {
            get
            {
                return new CanExecuteRoutedEventHandler((sender, e) =>
                {
                    e.CanExecute = (e.Parameter as ChartViewModel)?.ScaleI > 1;
                    e.Handled = true;
                });
            }
        }

        /// <summary>
        /// Resetting `Scale` to 1 clamps `Offset` to 1 through the setter, so the charts show the
        /// whole measurement record.
        /// </summary>
        public static ExecutedRoutedEventHandler ScaleDateExecuted
        {
            get
            {
                return new ExecutedRoutedEventHandler((sender, e) =>
                {
                    Action<ChartViewModel> executed = (vm) =>
                        {
                            if (!(vm is null))
                                vm.Scale = 1.0;
                        }; executed(e.Parameter as ChartViewModel);
                });
            }
        }

        public static CanExecuteRoutedEventHandler ScaleDateCanExecute
        {
            get
            {
                return new CanExecuteRoutedEventHandler((sender, e) =>
                {
                    // Marking the event handled stops the query from travelling further up the
                    // element tree.
                    e.CanExecute = (e.Parameter as ChartViewModel)?.Scale > 1;
                    e.Handled = true;
                });
            }
        }
    }
}
