using System.Windows.Controls;
using System.Windows.Controls.Ribbon;

namespace ActivatorViewer.Views
{
    /// <summary>
    /// Логика взаимодействия для MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        /// <summary>
        /// Main content control, including ribbon parts, built from XAML.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }
    }
}
