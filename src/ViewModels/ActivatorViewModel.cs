/*
 * Loads a file of commands and measurements from a stream into a view model for WPF bindings, and
 * supplies the routed-command handlers that chart and print it. The constructor picks a parser by
 * file extension: XML whose commands carry measurement lists, or JSON whose commands carry packed
 * 16-byte binary records that are decoded into measurements. Both paths derive each command's
 * charge and duration, create one ActivatorModel with a BaseChartView over it, and then call
 * UpdatePage to notify bindings. The read-only properties forward to that model. The static
 * handlers find the view model through the command parameter, and Print moves the view's content
 * into a scaled page layout, prints it, puts it back, and prints the charts as a second page when
 * measurements exist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Xml.Linq;
using System.Xml.Serialization;
using ActivatorViewer.Models;
using ActivatorViewer.Resources;
using ActivatorViewer.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using TextBlock = System.Windows.Controls.TextBlock;
using Window = System.Windows.Window;
using RoutedEventHandler = System.Windows.RoutedEventHandler;
using Border = System.Windows.Controls.Border;
using Control = ActivatorViewer.Models.Control;

namespace ActivatorViewer.ViewModels
{
    /// <summary>
    /// Holds one opened file. Everything is built in the constructor and nothing afterwards
    /// replaces the model or chart, so a new file needs a new instance.
    /// </summary>
    class ActivatorViewModel : BaseViewModel
    {
        /// <summary>
        /// Assigned inside the constructor's parse expression, before UpdatePage runs; every
        /// forwarding property below dereferences it.
        /// </summary>
        private ActivatorModel model = null;
        /// <summary>
        /// Reads the stream from its current position and picks a parser from the extension in
        /// name. An unknown extension throws with Strings.FileError, and malformed XML, JSON or
        /// numbers surface as exceptions from the parsers.
        /// </summary>
        public ActivatorViewModel (Stream stream,string name)
        {
            // FileName keeps name as given; DisplayName keeps only what follows the last
            // backslash, so "data\run.act" displays as "run.act".
            DisplayName = (FileName = name).Split('\\').Last();
            // The extension is the text after the last dot and is matched case-sensitively, so
            // "RUN.ACT" reaches the default branch and throws.
            switch(DisplayName.Split('.').Last())
            {
                // XML format: the root element is deserialized as the command list, each command
                // carrying its own measurements, while NameBattery, DeltaV, U and R come from root
                // attributes. A missing DeltaV becomes 300 and a missing U or R becomes 0.0; U and
                // R are parsed with English culture, so "1.5" reads as 1.5 on any system locale.
                // The version passed to the model is null.
                case "act":
                    // measurements and prev are lambda parameters captured by the inner Func,
                    // which reassigns them per command. This relies on argument order: new
                    // ObservableCollection<Command> enumerates the Select fully while the first
                    // constructor argument is evaluated, so when the second argument reads
                    // measurements it already holds every command's measurements.
                    new Action<ObservableCollection<Measurement>, XElement, CommandEx>((measurements,root, prev) 
                    => Chart = new BaseChartView(
                    model = new ActivatorModel(
                        new ObservableCollection<Command> ((new XmlSerializer(typeof(ObservableCollection<CommandEx>))
                        .Deserialize(root.CreateReader()) as ObservableCollection<CommandEx>).Select(item => new Func<Measurement, Measurement, Command>((firstMeasure, lastMeasure) =>
                        {
                            // A command without measurements adds nothing to the list and keeps
                            // CurrentQ and Duration at zero, as neither is serialized.
                            if (firstMeasure != null && lastMeasure != null)
                            {
                                // Builds a new collection each time rather than adding in place,
                                // appending this command's measurements after those of earlier
                                // commands in file order.
                                measurements = new ObservableCollection<Measurement>(measurements.Concat(item.Measurements));
                                // Charge is the counter difference across the command: a first Q
                                // of 1.25 and a last Q of 3.75 give a CurrentQ of 2.5.
                                item.CurrentQ = lastMeasure.Q - firstMeasure.Q;
                                // Duration runs from the last measurement of the previous command
                                // that has any, or from this command's own first one when none
                                // does.
                                item.Duration = lastMeasure.Date - (prev == null ? firstMeasure.Date : prev.Measurements.Last().Date);
                                // prev only advances past commands that have measurements, so an
                                // empty command in between does not break the duration chain.
                                prev = item;
                            }
                            // The Command is constructed only after CurrentQ and Duration have
                            // been set on item.
                            return new Command(item);
                        })(item.Measurements?.FirstOrDefault(),item.Measurements?.LastOrDefault()))),
                        measurements, 
                        root.Attribute("NameBattery")?.Value,
                        int.Parse(root.Attribute("DeltaV")?.Value ?? "300"),
                        double.Parse(root.Attribute("U")?.Value ?? "0.0", new CultureInfo("en")),
                        double.Parse(root.Attribute("R")?.Value ?? "0.0", new CultureInfo("en")),
                        null)))
                    (new ObservableCollection<Measurement>(), XElement.Load(stream), null);break;
                // JSON format: each command carries Data, a byte array of 16-byte records. All
                // commands' Data are concatenated into the measurement list, and each command's
                // own first and last records give its CurrentQ and Duration.
                case "jac":
                    // Reads byte by byte until the first '{' and seeks to its index, so any bytes
                    // before the JSON object are skipped; the index counts from where reading
                    // starts, and if no '{' is found FirstOrDefault returns 0 and the stream is
                    // moved back to position 0.
                    stream.Seek(Enumerable.Range(0,Convert.ToInt32(stream.Length)).FirstOrDefault(item => stream.ReadByte().Equals('{')), SeekOrigin.Begin);
                    // Record layout by offset: 0 to 5 hour, minute, second, day, month and year
                    // minus 2000; 6 to 7 voltage in thousandths, big-endian; 8 to 9 current
                    // magnitude in thousandths; 10 index of the owning command in Commands; 11 to
                    // 14 a 32-bit big-endian charge in hundredths; 15 state in its low seven bits.
                    // Length >> 4 counts whole records, zero meaning none. Current is negated when
                    // the command at that index has mode Discharge, so bytes 0x01 0xF4 give 0.5 or
                    // -0.5.
                    new Action<ArrayOfCommand, CommandPure>((arrayOfCommand,prev) 
                    => Chart = new BaseChartView(
                    model = new ActivatorModel(
                        new ObservableCollection<Command> (arrayOfCommand.Commands.Select(item => new Func<Command, Command>(command => {
                            // The Command argument is built before this body runs, so inside its
                            // initializer prev still refers to the previous item with records.
                            // Assigning prev here hands the current item to the next one when it
                            // has records.
                            if ((item.Data.Length >> 4).Equals(0).Equals(false)) prev = item;
                            // CurrentQ is the last record (offset Data.Length - 16) minus the
                            // first (offset 0), divided by 100. Since + binds tighter than <<,
                            // each step shifts the running sum left by 8 before adding the next
                            // byte: last bytes 00 00 04 E2 (1250) and first bytes 00 00 00 64
                            // (100) give 11.5. Commands without records get 0 and a zero Duration.
                            return command;
                        })(new Command()
                        {
                            Mode = (ModeWork)Enum.Parse(typeof(ModeWork), item.Mode),
                            WorkParameter = (Parameter) Enum.Parse(typeof(Parameter),item.WorkParameter),
                            WorkValue = item.WorkValue,
                            ControlValue = item.ControlValue,
                            ControlAttribute = (Control) Enum.Parse(typeof(Control), item.Control),
                            AsymmetricalCurrent = item.AsymmetricalCurrent,
                            Time = item.Time,
                            Q = item.Q,
                            EnabledRestriction = (item.SelectedTime || item.SelectedQ),
                            SelectedTime = item.SelectedTime,
                            SelectedQ = item.SelectedQ,
                            State = (StateCommand) Enum.Parse(typeof(StateCommand), item.State),
                            Success = item.Success,
                            CurrentQ = (item.Data.Length >> 4).Equals(0) ? 0 : new Func<int,double>(offset => ((((item.Data[offset+11] << 8) + item.Data[offset + 12] << 8) + item.Data[offset + 13] << 8) + item.Data[offset + 14] - 
                                             ((((item.Data[11] << 8) + item.Data[12] << 8) + item.Data[13] << 8) + item.Data[14])) / 100.0)(item.Data.Length - 16),
                            Duration = (item.Data.Length >> 4).Equals(0) ? new TimeSpan() : new Func<int, TimeSpan>(offset =>
                            {
                                // Decodes the command's last record: year is byte 5 plus 2000,
                                // month byte 4, day byte 3, hour byte 0, minute byte 1, second
                                // byte 2; an out-of-range byte makes the DateTime constructor
                                // throw.
                                var time = new DateTime(2000 + item.Data[offset + 5], item.Data[offset + 4], 
                                item.Data[offset + 3], item.Data[offset], item.Data[offset + 1], item.Data[offset + 2]);
                                // The first command with records measures its duration from its
                                // own first record. Every later one runs from the last record of
                                // the previous command with records, so gaps between commands
                                // count toward the later one.
                                var otherTime = prev == null ? new DateTime(2000 + item.Data[5], item.Data[4], item.Data[3], 
                                item.Data[0], item.Data[1], item.Data[2]) : new Func<int, DateTime> (o => new DateTime(prev.Data[o + 5] + 2000, prev.Data[o + 4], prev.Data[o + 3], 
                                prev.Data[o], prev.Data[o + 1], prev.Data[o + 2])) (prev.Data.Length - 16);
                                // For a first command with records at 10:00:00 and 10:20:00,
                                // Duration is 20 minutes; if the next command's last record is at
                                // 10:50:00, its Duration is 30 minutes wherever its own first
                                // record falls.
                                return time - otherTime;
                            })(item.Data.Length - 16)
                        }))),
                        new ObservableCollection<Measurement> (new Func<byte[],IEnumerable<Measurement>>(data => (data.Length >> 4).Equals(0) ? new ObservableCollection<Measurement>() : 
                        Enumerable.Range(0, data.Length >> 4).Select(index => new Func<int, Measurement>(offset => new Measurement()
                        {
                            Date = new DateTime(2000 + data.ElementAt(offset + 5), data.ElementAt(offset + 4), data.ElementAt(offset + 3),
                                data.ElementAt(offset), data.ElementAt(offset + 1), data.ElementAt(offset + 2), DateTimeKind.Utc),
                            U = ((data.ElementAt(offset + 6) << 8 ) + data.ElementAt(offset + 7)) * 0.001,
                            I = ((data.ElementAt(offset + 8) << 8) + data.ElementAt(offset + 9)) *
                            (arrayOfCommand.Commands.ElementAt(data.ElementAt(offset + 10)).Mode.Equals(ModeWork.Discharge.ToString()) ? -0.001 : 0.001),
                            NumberCommand = data.ElementAt(offset + 10),
                            Q = ((((data.ElementAt(offset+11) << 8) + data.ElementAt(offset + 12) << 8) + data.ElementAt(offset + 13)  << 8) + data.ElementAt(offset + 14)) / 100.0,
                            State = (StateCommand)(data.ElementAt(offset + 15) & 127)
                        }) (index * 0x10))) 
                        (arrayOfCommand.Commands.SelectMany( item => item.Data).ToArray())),
                        arrayOfCommand.NameBattery,
                        arrayOfCommand.DeltaV,
                        arrayOfCommand.U,
                        arrayOfCommand.R,
                        arrayOfCommand.Version)))
                    (new DataContractJsonSerializer(typeof(ArrayOfCommand)).ReadObject(stream) as ArrayOfCommand, null);break;
            default:
                throw new Exception(Strings.FileError);
            }
            // Reached for both formats once model and Chart are set.
            UpdatePage();
        }

        /// <summary>
        /// Announces the model-backed properties and asks the chart to load its data before
        /// announcing Chart, so a binding to Chart sees it after ViewData has run.
        /// </summary>
        private void UpdatePage()
        {
            RaisePropertyChanged("Commands");
            RaisePropertyChanged("NameBattery");
            RaisePropertyChanged("DeltaV");
            RaisePropertyChanged("U");
            RaisePropertyChanged("R");
            RaisePropertyChanged("TotalTime");
            Chart.ViewData();
            RaisePropertyChanged("Chart");
        }

        public string DisplayName { get; private set; }
        public string FileName { get; private set; }
        public BaseChartView Chart { get; private set; }
        public ObservableCollection<Command> Commands => model.Commands;
        public ObservableCollection<Measurement> Measurements => model.Measurements;
        public string NameBattery => model.NameBattery;
        public string Version => model.Version;
        public double U => model.U;
        /// <summary>
        /// Decimal places shrink as resistance grows: below 10 three places, below 100 two, below
        /// 1000 one, otherwise none. So 4.56789 shows "4.568", 250 shows "250.0" and 1234.4 shows
        /// "1234"; English culture keeps '.' as the separator.
        /// </summary>
        public string R => model.R.ToString(model.R < 100.0 ? (model.R < 10 ? "F3" : "F2") : (model.R < 1000.0 ? "F1" : "F0"),new CultureInfo("en"));
        public TimeSpan TotalTime => model.TotalTime;
        public int DeltaV => model.DeltaV;

        /// <summary>
        /// Opens the chart as a modal dialog over this file's model; a parameter that is not an
        /// ActivatorViewModel does nothing.
        /// </summary>
        public static ExecutedRoutedEventHandler ViewChart => new ExecutedRoutedEventHandler((sender,e) => new Action<ActivatorViewModel>(vm =>
        {
            if ((vm == null).Equals(false)) new Chart() { DataContext = new ChartViewModel(vm.model) }.ShowDialog();
        })(e.Parameter as ActivatorViewModel));

        public static CanExecuteRoutedEventHandler CanViewChart => new CanExecuteRoutedEventHandler((sender,e) => 
        {
            // With no parameter or one of another type, the lifted comparison null > 0 is false,
            // so the command is disabled; it is also disabled when there are no measurements.
            // Handled stops the query from routing further.
            e.CanExecute = (e.Parameter as ActivatorViewModel)?.model.Measurements.Count > 0;
            e.Handled = true;
        });

        /// <summary>
        /// Prints the view passed as the command parameter, whose DataContext must be an
        /// ActivatorViewModel. Page one is the view's own content scaled to fit a landscape page
        /// frame; page two, only when measurements exist, holds Chart_U and Chart_I. The view's
        /// content is moved into the print layout and returned afterwards.
        /// </summary>
        public static ExecutedRoutedEventHandler Print => new ExecutedRoutedEventHandler((sender, e) 
        => new Action<ActivatorViewModel, System.Windows.Controls.PrintDialog>((vm, printDialog) =>
        {
            // Nothing is built or printed unless the user confirms the dialog.
            if(printDialog.ShowDialog().Value)
            {
                // pageSize and the page grid use PrintableAreaHeight as width and
                // PrintableAreaWidth as height, laying the page out in landscape; the grid is 60
                // smaller each way, leaving room for the 30-unit left and top margin given to the
                // canvas.
                new Action<Canvas, Size, Border>((OuterCanvas,pageSize, border) =>
                {
                    // The page grid is the border's parent; placing it on the canvas and running a
                    // layout pass at page size gives the frame its sizes before the document is
                    // put in.
                    OuterCanvas.Children.Add(border.Parent as UIElement);
                    OuterCanvas.Margin = new Thickness(30,30,0,0);
                    OuterCanvas.Measure(pageSize);
                    OuterCanvas.Arrange(new Rect(pageSize));
                    OuterCanvas.UpdateLayout();
                    
                    // printableParent is the view's content grid and document its first child; txt
                    // is the page number, "1 of 2" when measurements will fill a second page, else
                    // "1 of 1"; container is a 2000 by 10000 border that hosts the document while
                    // printing.
                    new Action<Grid, FrameworkElement, TextBlock, Border>((printableParent,document, txt, container) =>
                    {
                        Grid.SetRow(txt, 0); (border.Parent as Grid).Children.Add(txt);
                        // An element can have only one parent, so the document is removed from the
                        // view before becoming the container's child.
                        printableParent.Children.Remove(document); container.Child = document;
                        // The oversized layout lets the document take its natural size, whose
                        // ActualWidth and ActualHeight feed the scale below.
                        document.Measure(new Size(2000, 10000)); document.Arrange(new Rect(new Size(2000, 10000)));
                        document.UpdateLayout();

                        // Scale is the smaller of two fits: border width less 10 over the first
                        // DataGrid's width, and border height less 15 over the summed heights of
                        // all document children. With a 996 by 726 border, a grid 1200 wide and
                        // heights summing to 900, the fits are about 0.82 and 0.79, so 0.79
                        // applies to both axes.
                        new Action<double>(scale =>
                        {
                            //Определение исходного размера документа исходя из размеров таблицы, занимающей сверху вниз страницу целиком
                            //и выставление масштабного множителя исходя из поправленного размера документа и установленного размера страницы
                            document.RenderTransform = new ScaleTransform() { ScaleX = scale, ScaleY = scale };
                            container.Width = border.Width - 10;
                            // RenderTransform shrinks the document only when drawn, not in layout,
                            // so the container's layout height is divided by the scale: 711 / 0.79
                            // gives 900, enough for the unscaled content.
                            container.Height = (border.Height - 15) / scale;
                            container.Margin = new Thickness(5); 
                            
                        })(new Func<List<UIElement>, double>(UIElements => Math.Min((border.Width - 10) /(UIElements.Where(item => item.GetType().Equals(typeof(DataGrid))).FirstOrDefault()  as DataGrid).ActualWidth,
                        (border.Height - 15) / UIElements.Select(item => (item as FrameworkElement).ActualHeight).Sum())) 
                        (new Func<UIElementCollection, List<UIElement>>(UIElementsCollection => new List<UIElement>(Enumerable.Range(0, UIElementsCollection.Count).Select(index => UIElementsCollection[index])))
                        ((document as Grid).Children)));

                        // Laid out at the border's size before going into the border, so the page
                        // is complete when PrintVisual renders the canvas.
                        container.Measure(new Size(border.Width, border.Height)); container.Arrange(new Rect(new Size(border.Width, border.Height)));
                        container.UpdateLayout(); border.Child = container;

                        //Для печати скрываем элементы, которые не должны печататься
                        ((((document as Grid).Children[0] as StackPanel).Children[1] as Grid).Children[1] as FrameworkElement).Visibility = Visibility.Hidden;
                        ((((document as Grid).Children[0] as StackPanel).Children[1] as Grid).Children[2] as FrameworkElement).Visibility = Visibility.Hidden;

                        // Prints page one: the whole canvas, including header, footer and the page
                        // number text.
                        printDialog.PrintVisual(OuterCanvas, "Activator Document");

                        //После печати восстанавливаем размеры документа, возвращаем его на исходную канву рабочего пространства, 
                        //отключаем масштабный множитель и возвращаем видимость элементам, которые не должны печататься

                        container.Child = null; border.Child = null; (border.Parent as Grid).Children.Remove(txt);
                        ((((document as Grid).Children[0] as StackPanel).Children[1] as Grid).Children[1] as FrameworkElement).Visibility = Visibility.Visible;
                        ((((document as Grid).Children[0] as StackPanel).Children[1] as Grid).Children[2] as FrameworkElement).Visibility = Visibility.Visible;
                        // Undoes the print-only changes so the view shows the document unscaled;
                        // it is re-added with Children.Add, which places it last among the grid's
                        // children.
                        document.Margin = new Thickness(); document.RenderTransform = null;
                        printableParent.Children.Add(document);
                    })
                    ((e.Parameter as ContentControl).Content as Grid,((e.Parameter as ActivatorView).Content as Grid).Children[0] as FrameworkElement, 
                    new TextBlock() { Text = Strings.Page + " 1 " + Strings.From + " " + (vm.model.Measurements.Count.Equals(0) ? "1":"2"), FontSize = 11, VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Right }, new Border() {DataContext = vm, Height = 10000, Width = 2000 });

                    // With no measurements the job ends after one page and the charts are not
                    // printed.
                    if (vm.model.Measurements.Count.Equals(0)) return;
                    (border.Parent as Grid).Children.Add(new Func<TextBlock,TextBlock>(txt => { Grid.SetRow(txt,0); return txt; })(new TextBlock() { Text = Strings.Page + " 2 " + Strings.From + " 2", FontSize = 11, VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Right }));

                    // Refreshes the chart data before Chart_U and Chart_I are placed into the
                    // print grid.
                    vm.Chart.ViewData();

                    // The chart grid is first shown in a temporary window. The window closes
                    // itself once activated, and its Unloaded handler then moves the grid into the
                    // page border and prints page two as a separate PrintVisual call, after the
                    // Print handler has returned.
                    new Action<Window, Grid>((wnd, chart) => 
                    { 
                        wnd.Content = chart;
                        // BeginInvoke queues Close on the dispatcher, so the window closes after
                        // the activation event completes rather than inside it.
                        wnd.Activated += (obj, arg) => Application.Current.Dispatcher.BeginInvoke( new Action(() => wnd.Close()) );
                        wnd.Unloaded += (obj, arg) => {
                            // The grid is detached from the window before becoming the border's
                            // child, since it can have only one parent; the page-one number was
                            // already removed, leaving "2 of 2" in the header row.
                            wnd.Content = null; border.Child = chart;
                            border.Measure(pageSize); border.Arrange(new Rect(pageSize)); border.UpdateLayout();
                            printDialog.PrintVisual(OuterCanvas, "Activator Document");
                        };
                        wnd.Show();
                    })
                    (new Window(), new Func<Grid,Grid>(container =>
                    {
                        // Two equal rows, one chart per row, each chart 10 less than half the grid
                        // height and 10 narrower than the grid.
                        container.RowDefinitions.Add(new RowDefinition()); container.RowDefinitions.Add(new RowDefinition());
                        new Action<ContentControl>(graph => { Grid.SetRow(graph, 0); container.Children.Add(graph); }) 
                        (new ContentControl() {Height = container.Height / 2 - 10, Width = container.Width - 10, Content = vm.Chart.Chart_U});
                        new Action<ContentControl>(graph => { Grid.SetRow(graph, 1); container.Children.Add(graph); })
                        (new ContentControl() { Height = container.Height / 2 - 10, Width = container.Width - 10, Content = vm.Chart.Chart_I });
                        return container;
                    })(new Grid() {Height = border.Height - 10, Width = border.Width - 10, Margin = new Thickness(5) }));
                })
                (new Canvas() { DataContext = vm }, new Size(printDialog.PrintableAreaHeight, printDialog.PrintableAreaWidth),
                 new Func<Grid, Border> (grid => 
                 {
                     // Rows of the page frame: a 15-unit header, a body taking the remaining
                     // height, and a 15-unit footer.
                     grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(15) }); grid.RowDefinitions.Add(new RowDefinition());
                     grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(15) });
                     new Action<TextBlock>(txt => { Grid.SetRow(txt,0); grid.Children.Add(txt); })(new TextBlock() { Text = "Activator", FontSize = 11, VerticalAlignment = VerticalAlignment.Top,
                             HorizontalAlignment = HorizontalAlignment.Left });
                     // The footer shows the file's display name on the left and the print date and
                     // time on the right, both in row 2.
                     new Action<TextBlock>(txt => { Grid.SetRow(txt, 2); grid.Children.Add(txt); })(new TextBlock() { Text = vm.DisplayName, FontSize = 11, VerticalAlignment = VerticalAlignment.Bottom,
                             HorizontalAlignment = HorizontalAlignment.Left });
                     new Action<TextBlock>(txt => { Grid.SetRow(txt, 2); grid.Children.Add(txt); })
                     (new TextBlock() { Text = $"{DateTime.Now.ToShortDateString()} {DateTime.Now.ToShortTimeString()}", FontSize = 11, VerticalAlignment = VerticalAlignment.Bottom,
                             HorizontalAlignment = HorizontalAlignment.Right });

                     // The border fills the body row: full grid width, grid height less both
                     // 15-unit rows. A printable area of 816 by 1056 gives a 996 by 756 grid and a
                     // 996 by 726 border.
                     return new Func<Border,Border>(border => { Grid.SetRow(border, 1); grid.Children.Add(border); return border; })(new Border()
                     {
                         BorderThickness = new Thickness(1),
                         BorderBrush = new SolidColorBrush(Colors.Gray),
                         HorizontalAlignment = HorizontalAlignment.Left,
                         VerticalAlignment = VerticalAlignment.Top,
                         Width = grid.Width,
                         Height = grid.Height - grid.RowDefinitions.First().Height.Value - grid.RowDefinitions.Last().Height.Value
                     });
                     
                 })(new Grid() {Width = printDialog.PrintableAreaHeight - 60, Height = printDialog.PrintableAreaWidth - 60 }));
            }
        })
        ((e.Parameter as ActivatorView).DataContext as ActivatorViewModel, new PrintDialog()));

        public static CanExecuteRoutedEventHandler CanPrint => new CanExecuteRoutedEventHandler((sender, e) =>
        {
            // Enabled only when the parameter is a view whose DataContext is an ActivatorViewModel
            // with at least one command; otherwise the null comparison yields false.
            e.CanExecute = ((e.Parameter as ActivatorView)?.DataContext as ActivatorViewModel)?.Commands.Count > 0;
            e.Handled = true;
        });
    }
}
