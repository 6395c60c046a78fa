/*
 * A product picker that lists every product from BaseDatos.db in a paged table and hands back the
 * one chosen. The constructor wires the XAML controls into a Tabla, loads all products once into
 * database.ListaProductos and renders a copy of that list. Typing in the search box re-renders
 * either the full list or a search result drawn from that loaded list. Double-clicking a row runs
 * ComandoElegir with the row's indiceTabla; that checks the index, stores ProductoElegido, sets
 * Exito and closes through DialogResult.
 */
using Gestion4.Herramientas;
using Gestion4.Productos;
using Gestion4.Tablas;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Gestion4.Caja
{
    /// <summary>
    /// Lógica de interacción para VentanaAgregarLista.xaml
    /// </summary>
    public partial class VentanaAgregarLista : Window
    {
        Tabla tabla = new Tabla();
        VisorTabla<Producto> visor;
        AccionesTablaProducto<Producto> accionesTabla;
        ProductosDB database;
        /// <summary>
        /// Stays false when the window closes without a product chosen.
        /// </summary>
        public bool Exito = false;
        /// <summary>
        /// Comando para cerrar la ventanat
        /// </summary>
        public ICommand CommandCerrarVentana { get; private set; }
        /// <summary>
        /// Comando para elegir un producto determinado
        /// </summary>
        public ICommand ComandoElegir { get; private set; }
        
        
        /// <summary>
        /// Producto elegido por la tabla el cual se le atribuye un carro que utilizara la caja
        /// </summary>
        public Producto ProductoElegido = new Producto();
        public VentanaAgregarLista()
        {
            InitializeComponent();
            DataContext = this;

            tabla.BotonAvanzar = BotonAvanzar;
            tabla.BotonRetroceder = BotonRetroceder;
            tabla.TablaElementos = TablaProductos;
            tabla.EntradaCantidadElementos = CantidadPorPagina;
            tabla.EntradaSelectorPagina = SelectorPaginaActual;
            tabla.TextoReferencia = TextoReferencia;

            database = new ProductosDB("BaseDatos.db");
            visor = new VisorTabla<Producto>(10, tabla);
            // Fills database.ListaProductos, which the search box reuses instead of querying
            // again.
            database.GetAllProductos();
            visor.Renderizar(new List<Producto>(database.ListaProductos));

            accionesTabla = new AccionesTablaProducto<Producto>(visor);
            ComandoElegir = new RelayCommand<int>(accionElegirProducto);

            CommandCerrarVentana = new RelayCommand(accionCerrarVentana);
        }



        void accionCerrarVentana() {

            this.Close();
        
        }
        void accionElegirProducto(int indice)
        {

            // The index is checked against the currently rendered elements, which after a search
            // are the filtered results.
            if (Misc.ListIntContieneIndiceFueraRango(new List<int>() { indice }, visor.Elementos)) {
                Carteles.Error("ERROR AGREGANDO: INDICE FUERA DE RANGO");
                return;
            }

            ProductoElegido = visor.Elementos[indice];
            Exito = true;

            // Establece DialogResult en true para indicar que la operación fue exitosa
            this.DialogResult = true;
            this.Close();
        }

        private void TextoBuscador_PreviewKeyUp(object sender, KeyEventArgs e)
        {

            if (sender is TextBox textBox)
            {
                // Obtener el valor del TextBox
                string valor = textBox.Text;
                
                // An empty box restores the full loaded list.
                if (valor == string.Empty)
                {
                    visor.Renderizar(database.ListaProductos);
                    return;
                }

                visor.Renderizar(accionesTabla.BuscarProductos(database.ListaProductos, valor, database));
            }
            else
            {
                Carteles.Error("ERROR CAMBIANDO CANTIDAD ELEMENTOS TAB MAN: NO ES TEXTO LA ENTRADA");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TextoBuscador.Focus();
        }

        private void TablaProductos_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (TablaProductos.SelectedItem is Producto productoSeleccionado)
            {
                // DataContext is this window, so win is this instance; CanExecute is checked
                // before running the command.
                var win = DataContext as VentanaAgregarLista;
                if (win != null && win.ComandoElegir.CanExecute(productoSeleccionado.indiceTabla))
                {
                    win.ComandoElegir.Execute(productoSeleccionado.indiceTabla);
                }
            }


        }
    }
}
