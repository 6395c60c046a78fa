using Gestion4.Herramientas;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Gestion4.Caja
{
    /// <summary>
    /// Lógica de interacción para VentanaEditarCantidad.xaml
    /// </summary>
    public partial class VentanaEditarCantidad : Window
    {
        #region CONSTRUCTOR
        public double NuevaCantidad = 0.0;
        public ICommand CommandCerrarVentana { get; set; }
        public ICommand CommandGuardarRapido { get; set; }
        public bool Exito = true;

        public VentanaEditarCantidad(ProductoCarro productoCarro)
        {
            InitializeComponent();
            // The window is its own DataContext so the XAML bindings find CommandCerrarVentana and
            // CommandGuardarRapido.
            this.DataContext = this;
            this.Titulo.Text = productoCarro.Nombre ?? "";
            this.EntradaCantidad.Text = productoCarro.Cantidad.ToString();
            CommandCerrarVentana = new Herramientas.RelayCommand(() => executeCerrarVentana());
            CommandGuardarRapido = new Herramientas.RelayCommand(() => crearElementoAccion());
        }
        #endregion

        #region COMMANDS_FUNCTIONS

        private void executeCerrarVentana() {
            this.Close();
        }

        /// <summary>
        /// Se crea u elemento d elacción para permitir la ejecución de código en este método 
        /// a través de presionar la tecla 'F2'
        /// </summary>
        private void crearElementoAccion() {
            try {
                // Raises the Click event of botonEditarVarios, so the shortcut acts the same as
                // pressing that button.
                this.botonEditarVarios.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
            catch (Exception e) {
                Carteles.Error("EXCEPCION DEBUG: "+e.Message);
            }
        }

        #endregion

        #region EVENTS

        /// <summary>
        /// Intenta modificar la cantidad del Producto del Carro, a través de los datos suministrados.
        /// Cierra el cartel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e) {
            Double cantidadModificar;
            // TryParse uses the current culture, so the accepted decimal separator depends on the
            // machine settings. On failure NuevaCantidad keeps its previous value and the window
            // stays open.
            if (!Double.TryParse(this.EntradaCantidad.Text, out cantidadModificar)) {
                Carteles.Error("CANTIDAD INGRESADO INCORRECTO!");
                e.Handled = true;
                return;
            }
            NuevaCantidad = cantidadModificar;
            e.Handled = true;
            Exito = true;
            // Setting DialogResult tells the caller that opened the window with ShowDialog that
            // the new quantity was accepted.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Se selecciona todo en el espacio de donde ingresa la cantidad, 
        /// por si el usuario levanta el cartel sin intenciones de poner la cantidad actual
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            this.EntradaCantidad.Focus();
            // Selecting everything means the first key typed replaces the current quantity instead
            // of adding to it.
            this.EntradaCantidad.SelectAll();
        }


        /// <summary>
        /// Añade un key down para interactuar desde el teclado
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EntradaCantidad_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (sender is TextBox && e.Key == Key.Enter) {
                try {
                    // Marking Enter handled in the preview stage keeps it from reaching the
                    // TextBox. Then the same Click as the button is raised.
                    e.Handled = true;
                    this.botonEditarVarios.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }
                catch (Exception _e) {
                    Carteles.Error("EXCEPCION DEBUG: " + _e.Message);
                }
            }
        }
        #endregion
    }
}
