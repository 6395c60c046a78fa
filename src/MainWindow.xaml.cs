/*
 * Main window whose ContentControl starts on ControlHome, which other screens later replace.
 */
using System.Windows;

namespace Gestion4
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            ContentControl.Content = new ControlHome();
        }
    }
}
