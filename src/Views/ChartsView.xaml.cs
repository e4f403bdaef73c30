using System.Windows;

namespace ActivatorViewer.Views
{
    /// <summary>
    /// Логика взаимодействия для ChartsView.xaml
    /// </summary>
    public partial class ChartsView : Window
    {
        /// <summary>
        /// Window for several charts, defined in XAML.
        /// </summary>
        public ChartsView()
        {
            InitializeComponent();
        }
    }
}
