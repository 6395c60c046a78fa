using Gestion4.Herramientas;
using Gestion4.RegistrosVentas;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Gestion4.Caja
{
    // <summary>
    // Ventana principal que contiene toda la interfaz para el manejo de la caja
    // </summary>
    public partial class VentanaCaja : Window
    {
        public Carro ultimoCarro { get; set; } = new Carro(new List<ProductoCarro>(), 0);       
        public ICommand CommandCajaNueva { get; set; }
        public ICommand CommandCerrarVentana { get; set; }

        public ICommand CommandAbrirCajaNuevaYCerrarActual { get; set; }



        public int ContadorVecesPresionadoTotal { get; set; }
        public long? NumeroTicket { get; set; }


        public VentanaCaja()
        {
            InitializeComponent();

            // Bindings in the XAML resolve against this window's own properties, including the
            // commands below.
            DataContext = this;

            // The command properties raise no change notification, so any binding that reads them
            // before they are assigned gets null.
            configurarComandos();

        }

        // <summary>
        // Configura los comandos de relé para la ventana
        // </summary>
        void configurarComandos()
        {
            CommandCajaNueva = new Herramientas.RelayCommand(AbrirCajaNueva);
            CommandCerrarVentana = new Herramientas.RelayCommand(CerrarVentana);
            CommandAbrirCajaNuevaYCerrarActual = new Herramientas.RelayCommand(AbirCajaNuevaYCerrar);

        }


        /// <summary>
        /// Opens another independent cash window. The current one stays open.
        /// </summary>
        void AbrirCajaNueva()
        {

            VentanaCaja pdvf = new VentanaCaja();
            pdvf.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            pdvf.WindowState = System.Windows.WindowState.Maximized;

            // Permite abrir una nueva caja en una nueva ventana
            pdvf.Show();

        }
        void CerrarVentana()
        {
            this.Close();
        }

        void AbirCajaNuevaYCerrar()
        {

            // The new window is built before this one closes, but it is only shown once the close
            // has actually gone through.
            VentanaCaja pdvf = new VentanaCaja();
            pdvf.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            pdvf.WindowState = System.Windows.WindowState.Maximized;
           
            // Permite abrir una nueva caja y cerrar la actual
            this.Close();
            if (IsVisible)   // se cancelo el cierre: la caja nueva no se muestra
            {
                // Never shown, so IsVisible is false and Window_Closing lets it close without
                // asking.
                pdvf.Close();
                return;
            }

            pdvf.Show();
        }




        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Asks only while the window is visible, so a window that was never shown closes
            // without the question. Answering No cancels the close.
            if (IsVisible && MessageBox.Show("¿Está seguro de que desea cerrar la ventana?", "Advertencia", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                e.Cancel = true;
        }
    }
}
