/*
 * Home menu inside the main window: the caja button opens a separate maximized window, while the
 * products and configuration buttons replace the main window's ContentControl content with a new
 * control.
 */
using Gestion4.Caja;
using System.Windows;
using System.Windows.Controls;

namespace Gestion4
{
    /// <summary>
    /// Menu principal: un boton por pantalla.
    /// </summary>
    public partial class ControlHome : UserControl
    {
        public ControlHome()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each click creates and shows a new VentanaCaja, so repeated clicks open several
        /// independent windows.
        /// </summary>
        private void AbrirCaja(object sender, RoutedEventArgs e)
        {
            VentanaCaja ventanaCaja = new VentanaCaja();
            ventanaCaja.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ventanaCaja.WindowState = WindowState.Maximized;
            ventanaCaja.Show();
        }

        private void IrProductos(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).ContentControl.Content = new ControlProductos();
        }

        private void IrConfiguracion(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).ContentControl.Content = new ControlConfiguracion();
        }
    }
}
