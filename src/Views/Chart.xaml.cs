using System.Windows;

namespace ActivatorViewer.Views
{
    /// <summary>
    /// Логика взаимодействия для Chart.xaml
    /// </summary>
    public partial class Chart : Window
    {
        /// <summary>
        /// Chart window defined wholly in XAML.
        /// </summary>
        public Chart()
        {
            InitializeComponent();
        }
    }
}
