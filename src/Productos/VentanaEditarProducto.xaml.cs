/*
 * Edits the name, price and stock of one existing product and rewrites the set of alternative
 * codes that point at it. The constructor loads the codes currently pointing at the product,
 * renders them in a table viewer, and fills the entries from the product. Adding or removing codes
 * only changes the viewer's list; nothing reaches the database until Button_Click. That handler
 * updates the product, unpoints all its old codes, and points every code left in the list. The
 * quick-save command raises the edit button's Click so it takes the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Gestion4.Tablas;
using Gestion4.Herramientas;

namespace Gestion4.Productos
{
    public partial class VentanaEditarProducto : Window
    {
        public ICommand ComandoEliminarAlternativo { get; private set; }

        public ICommand CommandCerrarVentana { get; set; }

        public ICommand CommandGuardarRapido { get; set; }

        private void CerrarVentana()
        {
            base.Close();
        }

        private void crearElementoAccion()
        {
            try
            {
                this.botonEditar.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
            catch (Exception ex)
            {
                Carteles.Error("EXCEPCION DEBUG: " + ex.Message);
            }
        }

        /// <summary>
        /// The product must be assigned before leerCodigosQueApuntan queries by it, and the table
        /// host before the viewer is built. The main code goes into a TextBlock, not an entry, so
        /// this window cannot change it. Price and stock are shown with ToString and read back with
        /// double.TryParse, both in the current culture.
        /// </summary>
        public VentanaEditarProducto(Producto _productoParaEditar)
        {
            this.InitializeComponent();
            base.DataContext = this;
            this.baseDatos = new ProductosDB("BaseDatos.db");
            this.productoParaEditar = _productoParaEditar;
            this.codigosQueApuntan = this.leerCodigosQueApuntan();
            this.tablaCodigosAlternativos.TablaElementos = this.TablaCodigos;
            this.visorCodigosAlternativos = new VisorTabla<CodigoProducto>(1000, this.tablaCodigosAlternativos);
            this.accionesTablaCodigosAlternativos = new AccionesTabla<CodigoProducto>(this.visorCodigosAlternativos);
            this.visorCodigosAlternativos.Renderizar(this.codigosQueApuntan);
            this.ComandoEliminarAlternativo = new RelayCommand<int>(this.accionEliminarAlternativo);
            this.TextBlockCodigo.Text = this.productoParaEditar.Codigo.ToString();
            this.TextBlockCreacion.Text = "Fecha creacion: " + this.productoParaEditar.FechaCreacion.ToString();
            this.TextBlockModificacion.Text = "Fecha modificacion: " + this.productoParaEditar.FechaModificacion.ToString();
            this.EntradaNombre.Text = this.productoParaEditar.Nombre;
            this.EntradaPrecio.Text = this.productoParaEditar.Precio.ToString();
            this.EntradaStock.Text = this.productoParaEditar.Stock.ToString();
            this.CommandCerrarVentana = new RelayCommand(this.CerrarVentana);
            this.CommandGuardarRapido = new RelayCommand(this.crearElementoAccion);
        }

        /// <summary>
        /// Wraps each code returned for the product in a CodigoProducto with Apunta 0, the same
        /// shape the Enter handler creates, so loaded and newly typed rows look alike. The list is
        /// empty when nothing points at the product.
        /// </summary>
        private List<CodigoProducto> leerCodigosQueApuntan()
        {
            List<CodigoProducto> list = new List<CodigoProducto>();
            foreach (long codigo in this.baseDatos.ListarCodigosApuntanProducto(this.productoParaEditar))
            {
                list.Add(new CodigoProducto
                {
                    Codigo = codigo,
                    Apunta = 0L
                });
            }
            return list;
        }

        /// <summary>
        /// Only removes rows from the viewer; the removed codes are unpointed in the database when
        /// Button_Click runs.
        /// </summary>
        private void accionEliminarAlternativo(int n)
        {
            string messageBoxText = string.Format("DESEA ELIMINAR {0} CODIGOS ALTERNATIVOS?", this.visorCodigosAlternativos.ElementosSeleccionados.Count);
            if (MessageBox.Show(messageBoxText, "ELIMINAR CODIGOS", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }
            List<int> list = new List<int>();
            foreach (CodigoProducto codigoProducto in this.visorCodigosAlternativos.ElementosSeleccionados)
            {
                list.Add(codigoProducto.indiceTabla);
            }
            if (list.Count > 0)
            {
                this.accionesTablaCodigosAlternativos.EliminarElemento(list);
                this.visorCodigosAlternativos.DeseleccionarElementos();
                this.visorCodigosAlternativos.Refrescar(true);
            }
        }

        /// <summary>
        /// Validates name, price and stock, and rejects the product's own code in the alternative
        /// list. Writes then happen in order: update fields, UpdateProducto, unpoint all, then
        /// point each listed code. The new values are written onto the passed-in Producto before
        /// the update, so the caller's object carries them even if a later step reports an error.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.EntradaNombre.Text))
            {
                Carteles.Error("NOMBRE INGRESADO VACIO!");
                e.Handled = true;
                return;
            }
            double precio;
            if (!double.TryParse(this.EntradaPrecio.Text, out precio))
            {
                Carteles.Error("PRECIO INGRESADO INCORRECTO!");
                e.Handled = true;
                return;
            }
            double stock;
            if (!double.TryParse(this.EntradaStock.Text, out stock))
            {
                Carteles.Error("STOCK INGRESADO INCORRECTO!");
                e.Handled = true;
                return;
            }
            foreach (CodigoProducto codigoProducto in this.visorCodigosAlternativos.Elementos)
            {
                if (codigoProducto.Codigo == this.productoParaEditar.Codigo)
                {
                    Carteles.Error("ERROR APUNTANDO CODIGO: NO SE PUEDE APUNTAR MISMO CODIGO!");
                    e.Handled = true;
                    return;
                }
            }
            this.productoParaEditar.Nombre = this.EntradaNombre.Text;
            this.productoParaEditar.Precio = precio;
            this.productoParaEditar.Stock = stock;
            this.productoParaEditar.FechaModificacion = DateTime.Now;
            if (!this.baseDatos.UpdateProducto(this.productoParaEditar))
            {
                Carteles.Error("ERROR EDITADO CODIGO: NO SE PUDO ACTUALIZAR PRODUCTO!");
                e.Handled = true;
                return;
            }
            // The && skips DesapuntarTodosCodigoProducto when no codes were loaded at open.
            // Example: 2 codes loaded, one deleted and one added gives unpoint all, then the 2
            // listed codes pointed.
            if (this.codigosQueApuntan.Count > 0 && !this.baseDatos.DesapuntarTodosCodigoProducto(this.productoParaEditar))
            {
                Carteles.Error("ERROR EDITANDO PRODUCTO: NO SE PUDO DESANPUNTAR TODOS LOS CODIGOS");
                e.Handled = true;
                return;
            }
            // Every code still in the viewer, old or new, is pointed again, because all earlier
            // links were removed just above.
            foreach (CodigoProducto codigoAlternativo in this.visorCodigosAlternativos.Elementos)
            {
                if (!this.baseDatos.ApuntarCodigoProducto(codigoAlternativo.Codigo, this.productoParaEditar))
                {
                    Carteles.Error(string.Format("ERROR APUNTANDO EL CODIGO {0}", codigoAlternativo.Codigo));
                    e.Handled = true;
                    return;
                }
            }
            Carteles.Exito("PRODUCTO EDITADO CORRECTAMENTE!");
            this.Exito = true;
            base.DialogResult = true;
            e.Handled = true;
            base.Close();
        }

        /// <summary>
        /// Same Enter logic as the create window. Typing this product's own code is caught by
        /// GetProductoByCodigo, because that code is already stored.
        /// </summary>
        private void TextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                if (e.Key != Key.Return)
                {
                    return;
                }
                long codigo;
                if (!long.TryParse(textBox.Text, out codigo))
                {
                    return;
                }
                Producto productoByCodigo = this.baseDatos.GetProductoByCodigo(codigo);
                if (productoByCodigo != null)
                {
                    Carteles.Error(string.Format("ERROR AÑADIENDO CODIGO ALTERNATIVO: EL CODIGO APUNTA A\n CODIGO: {0}\n NOMBRE: {1}", productoByCodigo.Codigo, productoByCodigo.Nombre));
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(textBox), null);
                    Keyboard.ClearFocus();
                    return;
                }
                foreach (CodigoProducto codigoProducto in this.visorCodigosAlternativos.Elementos)
                {
                    if (codigoProducto.Codigo == codigo)
                    {
                        Carteles.Error(string.Format("ERROR AÑADIENDO CODIGO ALTERNATIVO: CODIGO REPETIDO EN POSICION {0}", codigoProducto.indiceMostrable));
                        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(textBox), null);
                        Keyboard.ClearFocus();
                        return;
                    }
                }
                CodigoProducto codigoAlternativo = new CodigoProducto();
                codigoAlternativo.Codigo = codigo;
                codigoAlternativo.Apunta = 0L;
                this.accionesTablaCodigosAlternativos.AgregarElemento(codigoAlternativo);
                this.visorCodigosAlternativos.Refrescar(true);
                textBox.Text = string.Empty;
                return;
            }
            Carteles.Error("ERROR CAMBIANDO CANTIDAD ELEMENTOS TAB MAN: NO ES TEXTO LA ENTRADA");
        }

        private VisorTabla<CodigoProducto> visorCodigosAlternativos;

        private AccionesTabla<CodigoProducto> accionesTablaCodigosAlternativos;

        private ProductosDB baseDatos;

        /// <summary>
        /// Starts as true and is only ever assigned true in this class, so it reads true even when
        /// the window closes without saving.
        /// </summary>
        public bool Exito = true;

        public Producto productoParaEditar = new Producto();

        /// <summary>
        /// Loaded at open and handed to the viewer; Button_Click reads its Count to decide whether
        /// the unpoint step runs.
        /// </summary>
        private List<CodigoProducto> codigosQueApuntan = new List<CodigoProducto>();

        private Tabla tablaCodigosAlternativos = new Tabla();
    }
}
