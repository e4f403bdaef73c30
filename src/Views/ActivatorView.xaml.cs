using System.Windows.Controls;

namespace ActivatorViewer.Views
{
    /// <summary>
    /// Логика взаимодействия для ActivatorView.xaml
    /// </summary>
    public partial class ActivatorView : UserControl
    {
        /// <summary>
        /// Control for one program tab; all layout lives in XAML.
        /// </summary>
        public ActivatorView()
        {
            InitializeComponent();
        }
    }
}
