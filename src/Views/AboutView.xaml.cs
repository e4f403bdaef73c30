using System.Windows;

namespace ActivatorViewer.Views
{
    /// <summary>
    /// Логика взаимодействия для AboutView.xaml
    /// </summary>
    public partial class AboutView : Window
    {
        /// <summary>
        /// Window built entirely from its XAML.
        /// </summary>
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
