/*
 * A window that shows the error text it receives and offers a command that closes it.
 */
using Gestion4.Herramientas;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Gestion4.Caja
{
    /// <summary>
    /// Lógica de interacción para VentanaErrorAgregando.xaml
    /// </summary>
    public partial class VentanaErrorAgregando : Window
    {
        #region CONSTRUCTOR

        public ICommand CommandCerrarVentana { get; private set; }

        public VentanaErrorAgregando(string error)
        {
            InitializeComponent();
            // The window is its own DataContext, so the XAML bindings can reach
            // CommandCerrarVentana.
            this.DataContext = this;
            this.Descripcion.Text = error;
            CommandCerrarVentana = new RelayCommand(()=> accionCerrarVentana());
        }

        #endregion

        #region COMMANDS_FUNCTIONS

        private void accionCerrarVentana() {
            this.Close();
        }

        #endregion
    }
}
