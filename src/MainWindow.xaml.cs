/*
 * A ribbon main window whose layout and bindings come from its XAML, loaded by
 * InitializeComponent.
 */
using ActivatorViewer.Views;
using System.Windows;
using System.Windows.Controls.Ribbon;

namespace ActivatorViewer
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
