/*
 * Code-behind for a WPF product screen. The constructor wires the named XAML controls into a
 * Tabla, loads every product from the SQLite-backed ProductosDB and hands them to a VisorTabla,
 * which renders them in pages. AccionesTablaProducto applies add, edit, delete and search
 * operations to that viewer. Commands exposed through DataContext drive the edit, delete and
 * shortcut actions. After each successful change the viewer is refreshed and
 * database.GetAllProductos() reloads ListaProductos, so later searches filter current data.
 */
using Gestion4.Productos;
using Gestion4.Tablas;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Gestion4
{
    public partial class ControlProductos : System.Windows.Controls.UserControl   
    {
        /// <summary>
        /// Holds references to the paging and grid controls; it is filled in the constructor before
        /// the VisorTabla that receives it is created.
        /// </summary>
        private Tabla tabla = new Tabla();
        private VisorTabla<Producto> visor;
		private AccionesTablaProducto<Producto> accionesTabla;
		private ProductosDB database;
		public ICommand ComandoEditar { get; private set; }
        public ICommand ComandoEliminar { get; private set; }
		public ICommand CommandAtajoFocusEscanear {  get; private set; }
		public ICommand CommandAgregarManualmente { get; private set; }
		/// <summary>
		/// Removes from the host window only those of this control's bindings that Loaded copied
		/// there, then replaces the main content with a new ControlHome; otherwise the window would
		/// keep this control's shortcuts after it is replaced.
		/// </summary>
		private void Volver(object sender, RoutedEventArgs e)
		{
			// If the main window is not a MainWindow, the method does nothing.
			MainWindow ventana = Application.Current.MainWindow as MainWindow;
			if (ventana != null)
			{
				// quitar input bindings a control productos
				Window hostWindow = Window.GetWindow(this);

				foreach (InputBinding binding in this.InputBindings)
				{
					if (hostWindow.InputBindings.Contains(binding))
					{
						hostWindow.InputBindings.Remove(binding);
					}
				}

				ventana.ContentControl.Content = new ControlHome();
			}
		}

		public ControlProductos()
        {
            InitializeComponent();
            // XAML command bindings resolve against this instance, and the double-click handler
            // also relies on DataContext being this control.
            this.DataContext = this;

			tabla.BotonAvanzar = BotonAvanzar;
			tabla.BotonRetroceder = BotonRetroceder;
			tabla.TablaElementos = TablaProductos;
			tabla.EntradaCantidadElementos = CantidadPorPagina;
			tabla.EntradaSelectorPagina = SelectorPaginaActual;
			tabla.TextoReferencia = TextoReferencia;
			tabla.TextoCantidadElementosSeleccionados = TextoCantidadSeleccionada;

			// The export handler opens the same database file through its own connection string.
			database = new ProductosDB("BaseDatos.db");
			// inicializando visor de forma permanente ya que es el manager de la tabla
			visor = new VisorTabla<Producto>(10, tabla);
            // pasando todos los productos al visor
            database.GetAllProductos();
            // GetAllProductos fills ListaProductos; the viewer receives a new list built from it,
            // not the database's own list.
            visor.Renderizar(new List<Producto>(database.ListaProductos));
            accionesTabla = new AccionesTablaProducto<Producto>(visor);

			
			// The int parameter is not read by either handler; both act on
			// visor.ElementosSeleccionados.
			ComandoEditar = new Gestion4.Herramientas.RelayCommand<int>(AccionEditarProducto);
			ComandoEliminar = new Gestion4.Herramientas.RelayCommand<int>(AccionEliminarProducto);
			CommandAtajoFocusEscanear = new Gestion4.Herramientas.RelayCommand(AtajoRapidoFocusEscanear);
			CommandAgregarManualmente = new Gestion4.Herramientas.RelayCommand(AtajoAgregarManualmente);

			// Key bindings are copied in Loaded because Window.GetWindow needs the control to
			// already be inside a window.
			Loaded += ControlProductos_Loaded;
		}

		private void AtajoRapidoFocusEscanear()
		{
			TextoBuscador.Focus();
		}

		private void AtajoAgregarManualmente()
		{
			// Reuses the click handler with placeholder arguments because the handler ignores
			// them.
			IrCrearNuevoProducto(new object(), new RoutedEventArgs());
		}

		private void ControlProductos_Loaded(object sender, RoutedEventArgs e)
		{
			TextoBuscador.Focus();
			var window = Window.GetWindow(this);
			foreach (InputBinding binding in this.InputBindings)
			{
				window.InputBindings.Add(binding);
			}
		}

		private void IrCrearNuevoProducto(object sender, RoutedEventArgs e)
        {
			// The creation dialog is given an empty list of product codes.
			VentanaCrearProducto ventanaCrearProductos = new VentanaCrearProducto(new List<CodigoProducto>());
			ventanaCrearProductos.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			ventanaCrearProductos.Owner = Window.GetWindow(this);
			// A change is applied only when the dialog returns true and also reports Exito.
			bool? resultadoDialogCrearProducto = ventanaCrearProductos.ShowDialog();
			if(resultadoDialogCrearProducto == true)
			{
				if (ventanaCrearProductos.Exito == true)
				{
					// The table is updated and refreshed first, then ListaProductos is reloaded so
					// the search box filters the new product too.
					accionesTabla.AgregarElemento(ventanaCrearProductos.ProductoCreado);
					visor.Refrescar(true);
					database.GetAllProductos();
				}
			}
		}

		/// <summary>
		/// Handles both single and multiple selection; an empty selection shows an error and
		/// returns.
		/// </summary>
		private void AccionEditarProducto(int n)
        {
			// error si seleccion vacia
			if (visor.ElementosSeleccionados.Count == 0)
			{
				Herramientas.Carteles.Error("ERROR EDITANDO ELEMENTO: LISTA SELECCIONADA VACIA");
				return;
			}
			// if list is having one item, the method used is a single product modification
			if(visor.ElementosSeleccionados.Count == 1)
			{
				VentanaEditarProducto ventanaEditarProducto = new VentanaEditarProducto(visor.ElementosSeleccionados[0]);
				ventanaEditarProducto.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				ventanaEditarProducto.Owner = Window.GetWindow(this);
				ventanaEditarProducto.WindowState = System.Windows.WindowState.Maximized;
				bool? resultadoDialog = ventanaEditarProducto.ShowDialog();
				//resultado del dialog
				if(resultadoDialog == true)
				{
					// guardando resultado de edicion si salio todo biean
					if (ventanaEditarProducto.Exito == true)
					{
						// indiceTabla of the selected product identifies the row to replace.
						// Selection is cleared before Refrescar so the refreshed view holds no
						// stale selection.
						accionesTabla.EditarElemento(visor.ElementosSeleccionados[0].indiceTabla, ventanaEditarProducto.productoParaEditar);
						visor.DeseleccionarElementos();
						visor.Refrescar(true);
						database.GetAllProductos();
						TextoBuscador.Focus();
					}
				}
			} else
			{
				// caso de multiples productos
				VentanaEditarVariosProductos ventanaEditarVariosProductos = new VentanaEditarVariosProductos(visor.ElementosSeleccionados);
				ventanaEditarVariosProductos.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				ventanaEditarVariosProductos.Owner = Window.GetWindow(this);
				ventanaEditarVariosProductos.WindowState = System.Windows.WindowState.Maximized;
				bool? resultadoDialog = ventanaEditarVariosProductos.ShowDialog();
				//resultado del dialog
				if(resultadoDialog == true)
				{
					if(ventanaEditarVariosProductos.Exito == true)
					{
						// variable donde se guardaran los por editar
						List<int> indices = new List<int>();
						// se sacan los indices para editar
						foreach (Producto producto in visor.ElementosSeleccionados)
						{
							// Indices are collected in the order of ElementosSeleccionados, which
							// is the same list the dialog was given.
							indices.Add(producto.indiceTabla);
						}

						// editando elementos
						accionesTabla.EditarElemento(indices, ventanaEditarVariosProductos.productosParaEditar);
						visor.DeseleccionarElementos();
						visor.Refrescar(true);
						database.GetAllProductos();
						TextoBuscador.Focus();
					}
				}
			}
        }

        private void AccionEliminarProducto(int n)
        {
			// error si no hay ninguno seleccionado
			if (visor.ElementosSeleccionados.Count == 0)
			{
				Herramientas.Carteles.Error("ERROR EDITANDO ELEMENTOS: LISTA SELECCIONADA VACIA");
				return;
			}
			// The confirmation dialog receives only the number of selected products.
			VentanaEliminarProducto ventanaEliminarProducto = new VentanaEliminarProducto(visor.ElementosSeleccionados.Count);
			ventanaEliminarProducto.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			ventanaEliminarProducto.Owner = Window.GetWindow(this);
			ventanaEliminarProducto.WindowState = System.Windows.WindowState.Maximized;
			bool? resultadoDialog = ventanaEliminarProducto.ShowDialog();
			if (resultadoDialog == true)
			{
				// Confirmation is read from Result, not Exito.
				if (ventanaEliminarProducto.Result)
				{
					// Rows are deleted in the database by Codigo first. If that fails, the method
					// returns and leaves the table and selection untouched.
					List<long> codigos = new List<long>();

					foreach(Producto producto in visor.ElementosSeleccionados)
					{
						codigos.Add(producto.Codigo);
					}

					if (!database.DeleteProducto(codigos)) 
					{
						Herramientas.Carteles.Error("ERROR ELIMINANDO PRODUCTOS");
						return;
					} else
					{
						Herramientas.Carteles.Exito("EXITO ELIMINANDO PRODUCTOS!");
					}
					// Indices are gathered while the selection is still populated;
					// DeseleccionarElementos clears it only after EliminarElemento.
					List<int> indices = new List<int>();
					foreach(var elemento in visor.ElementosSeleccionados)
					{
						indices.Add(elemento.indiceTabla);
					}

					// If the table update throws, the database rows have already been deleted, and
					// only a message is shown.
					try
					{
						accionesTabla.EliminarElemento(indices);
						visor.DeseleccionarElementos();
						visor.Refrescar(true);
						database.GetAllProductos();
						TextoBuscador.Focus();
					} catch(Exception ex)
					{
						Herramientas.Carteles.Excepcion("ControlProductos", "AccionEliminarProductos", ex.Message);
					}
				}
			}
        }

        /// <summary>
        /// Runs on each key event and filters the full ListaProductos again, so deleting characters
        /// widens the results.
        /// </summary>
        private void textoBuscarAccion(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // paso argumentos a textbox
            System.Windows.Controls.TextBox? box= sender as System.Windows.Controls.TextBox;

            // manejando si no se puede pasar el elemento a la caja da error
            if(box != null)
            {
                // texto buscado por el usuario
                string texto = box.Text;

                if(texto == string.Empty) 
                {
                    // Clearing the box renders the whole product list. This call passes
                    // database.ListaProductos directly, unlike the copy made in the constructor.
                    visor.Renderizar(database.ListaProductos);
                    return;
                }

                List<Producto> resultadoBusqueda = accionesTabla.BuscarProductos(database.ListaProductos, texto, database);
                
                visor.Renderizar(resultadoBusqueda);
            
            } else
            {
                Herramientas.Carteles.Error("ERROR CAMBIANDO CANTIDAD ELEMENTOS TAB MAN: NO ES TEXTO LA ENTRADA");
            }
        }

		private void ExportarBoton_Click(object sender, RoutedEventArgs e)
		{
			// The export reads the database directly rather than the in-memory list, so every
			// column of Productos is written in table order.
			string conexionDatabase = "Data Source=BaseDatos.db;Version=3;";

            try
            {
				// creando var para save path
				Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog
				{
					Filter = "CSV files (*.csv)|*.csv",
					DefaultExt = ".csv",
					Title = "Guardar archivo CSV"
				};

				// condicion si el resultado es true
				if (saveFileDialog.ShowDialog() == true)
				{
					using (SQLiteConnection conexion = new SQLiteConnection(conexionDatabase))
					{
						conexion.Open();
						// Ejecuta solo el SELECT y escribe los datos en el archivo CSV con codificación UTF-8
						using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM Productos", conexion))
						using (SQLiteDataReader reader = command.ExecuteReader())
						using (StreamWriter writer = new StreamWriter(saveFileDialog.FileName, false, Encoding.UTF8))
						{
							// Escribe el encabezado
							for (int i = 0; i < reader.FieldCount; i++)
							{
								// The header row uses column names separated by commas, with no
								// trailing comma after the last column.
								writer.Write(reader.GetName(i));
								if (i < reader.FieldCount - 1) writer.Write(",");
							}
							writer.WriteLine();

							// Escribe las filas
							while (reader.Read())
							{
								for (int i = 0; i < reader.FieldCount; i++)
								{
									// A null value becomes an empty field.
									string? valor = reader[i]?.ToString() ?? "";
									// Si el texto contiene coma, comillas o saltos de linea, lo encierra entre comillas y duplica las internas
									if (valor.Contains(",") || valor.Contains("\"") || valor.Contains("\n") || valor.Contains("\r"))
										valor = "\"" + valor.Replace("\"", "\"\"") + "\"";
									// Quoting example: the value a,"b" is written as "a,""b""",
									// while a plain value such as 42 is written unchanged.
									writer.Write(valor);
									if (i < reader.FieldCount - 1) writer.Write(",");
								}
								// Each database row becomes one CSV line.
								writer.WriteLine();
							}
						}
					}
						// Mensaje de éxito
						MessageBox.Show("Exportación completada con éxito!", "Éxito", MessageBoxButton.OK, MessageBoxImage.Information);
						// volviendo a foco escanear
						TextoBuscador.Focus();
				}
            }
            catch (Exception ex)
            {
				// Any failure, from opening the file or the database through writing, is reported
				// here, and the success message is skipped.
				MessageBox.Show("Error al exportar: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
        }

		private void TablaProductos_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Reads the grid's SelectedItem rather than the clicked cell. ComandoEditar ignores
			// its argument and edits visor.ElementosSeleccionados, so the edit depends on the
			// viewer's selection.
			var celda = (sender as DataGrid)?.SelectedItem as Producto;
			if (celda != null)
			{
				// Suponiendo que tienes acceso al comando ComandoEditar desde el DataContext
				var viewModel = this.DataContext as ControlProductos;
				if (viewModel?.ComandoEditar.CanExecute(celda.indiceTabla) == true)
				{
					viewModel.ComandoEditar.Execute(celda.indiceTabla);
				}
			}
		}
    }
}
