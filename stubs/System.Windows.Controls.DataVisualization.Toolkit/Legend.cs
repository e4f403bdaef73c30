// Stand-in for the WPF toolkit's charting library (System.Windows.Controls.DataVisualization), which
// NuGet does not serve here: the legend types exist only as targets of the styles the charts are given.
namespace System.Windows.Controls.DataVisualization
{
    public class Legend : Control { }

    public class LegendItem : Control { }
}
