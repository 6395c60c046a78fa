/*
 * A dialog for entering a product by hand: the name must not be blank, and price and quantity must
 * parse as numbers. After all three checks pass, they are copied into ProductoCreado, Exito is set
 * and the dialog closes with DialogResult true. Any failed check shows an error and leaves the
 * window open, with ProductoCreado unchanged.
 */
using Gestion4.Herramientas;
using Gestion4.Productos;
using Gestion4.Tablas;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Gestion4.Caja
{
    /// <summary>
    /// Lógica de interacción para VentanaAgregarManualmente.xaml
    /// </summary>
    public partial class VentanaAgregarManualmente : Window
    {

        /// <summary>
        /// Stays false when closed through CommandCerrarVentana.
        /// </summary>
        public bool Exito = false;
        /// <summary>
        /// Comando para cerrar la ventanat
        /// </summary>
        public ICommand CommandCerrarVentana { get; private set; }

        /// <summary>
        /// Producto creado manualmente el cual se le atribuye un carro que utilizara la caja
        /// </summary>
        public ProductoCarro ProductoCreado = new ProductoCarro();
        public VentanaAgregarManualmente()
        {
            InitializeComponent();
            DataContext = this;

            CommandCerrarVentana = new RelayCommand(accionCerrarVentana);
        }



        void accionCerrarVentana()
        {
            this.Close();

        }
 

        private void AgregarManualmente_Click(object sender, RoutedEventArgs e)
        {
            
            if (string.IsNullOrWhiteSpace(EntradaNombre.Text))
            {

                Carteles.Error("NOMBRE INGRESADO VACIO!"); 
                e.Handled = true;
                return;
            }


            // Parsing follows the current culture, so where the decimal separator is a comma
            // "12,5" gives 12.5. Zero and negative values are accepted.
            if (!double.TryParse(EntradaPrecio.Text, out double precioDouble))
            {
                Carteles.Error("PRECIO INGRESADO INCORRECTO!");
                e.Handled = true;
                return;

            }

            if (!double.TryParse(EntradaCantidad.Text, out double cantidadDouble))
            {
                Carteles.Error("CANTIDAD INGRESADO INCORRECTO!");
                e.Handled = true;
                return;
            }

            // The fields are assigned only after every check passed.
            ProductoCreado.Nombre = EntradaNombre.Text;
            ProductoCreado.Precio = precioDouble;
            ProductoCreado.Cantidad = cantidadDouble;


            Exito = true;

            // Establece DialogResult en true para indicar que la operación fue exitosa
            DialogResult = true;
            // Marking the click handled stops it from reaching other handlers before the dialog
            // closes.
            e.Handled = true;
            this.Close();



        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Selecting the name lets typing replace any existing text at once.
            EntradaNombre.Focus();
            EntradaNombre.SelectAll();
        }
    }
}
