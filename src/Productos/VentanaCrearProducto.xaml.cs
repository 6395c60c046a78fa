/*
 * Builds a new product from the code, name, price and stock entries plus a table of alternative
 * codes, saves it to the product database, and then points each listed alternative code at it. The
 * constructor wraps the passed-in list in a table viewer and its actions object, and binds three
 * commands to the window. The quick-save command raises the create button's Click, so keyboard and
 * mouse both run CrearElemento. Pressing Enter in the code box adds alternative codes and the
 * delete command removes them; both change the viewer's Elementos, which CrearElemento reads at
 * save time. A full success sets Exito and closes with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Gestion4.Tablas;
using Gestion4.Herramientas;
using System.Windows.Controls;

namespace Gestion4.Productos
{
    public partial class VentanaCrearProducto : Window
    {
        /// <summary>
        /// Bound command for removing the selected alternative codes; accionEliminarAlternativo
        /// ignores its int argument.
        /// </summary>
        public ICommand ComandoEliminarAlternativo { get; private set; }

        public ICommand CommandCerrarVentana { get; set; }

        public ICommand CommandGuardarRapido { get; set; }

        private void CerrarVentana()
        {
            base.Close();
        }

        /// <summary>
        /// Raising a synthetic Click sends the quick-save shortcut through the same validation as
        /// the button. Any exception from the handler is shown in a message instead of escaping the
        /// command.
        /// </summary>
        private void crearElementoAccion()
        {
            try
            {
                BotonCrearElemento.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
            catch (Exception ex)
            {
                Carteles.Error("EXCEPCION DEBUG: " + ex.Message);
            }
        }

        /// <summary>
        /// Order matters here: the table needs its element host before the viewer is built over it,
        /// and the viewer must exist before the actions object and the first render of the
        /// passed-in list.
        /// </summary>
        public VentanaCrearProducto(List<CodigoProducto> lista)
        {
            this.InitializeComponent();
            base.DataContext = this;
            this.baseDatos = new ProductosDB("BaseDatos.db");
            this.tabla.TablaElementos = this.TablaCodigos;
            this.visor = new VisorTabla<CodigoProducto>(1000, this.tabla);
            this.accionesTabla = new AccionesTabla<CodigoProducto>(this.visor);
            this.visor.Renderizar(lista);
            this.ComandoEliminarAlternativo = new RelayCommand<int>(this.accionEliminarAlternativo);
            this.CommandCerrarVentana = new RelayCommand(this.CerrarVentana);
            this.CommandGuardarRapido = new RelayCommand(this.crearElementoAccion);
        }

        /// <summary>
        /// Checks run in this order: code parses as long, name not blank, price and stock parse as
        /// double (current culture), code not already a product's main code, and code not among the
        /// pending alternatives. Each failure shows a message and leaves the window open. For
        /// example, "12a" in the code box stops at the first check.
        /// </summary>
        private void CrearElemento(object sender, RoutedEventArgs e)
        {
            long codigo;
            if (!long.TryParse(this.EntradaCodigo.Text, out codigo))
            {
                Carteles.Error("CODIGO INGRESADO INCORRECTO!");
                e.Handled = true;
                return;
            }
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
            // A non-null result means the entered code already belongs to a stored product.
            Producto productoByCodigo = this.baseDatos.GetProductoByCodigo(codigo);
            if (productoByCodigo != null)
            {
                Carteles.Error("ERROR REGISTRANDO PRODUCTO: CODIGO YA REGISTRADO PARA " + productoByCodigo.Nombre);
                e.Handled = true;
                return;
            }
            // The main code may not also appear in the alternative list being attached to it.
            foreach (CodigoProducto codigoProducto in this.visor.Elementos)
            {
                if (codigoProducto.Codigo == codigo)
                {
                    Carteles.Error("ERROR APUNTANDO CODIGO: NO SE PUEDE APUNTAR MISMO CODIGO!");
                    e.Handled = true;
                    return;
                }
            }
            this.ProductoCreado = new Producto
            {
                Codigo = codigo,
                FechaCreacion = DateTime.Now,
                FechaModificacion = DateTime.Now,
                Nombre = this.EntradaNombre.Text,
                Precio = precio,
                Stock = stock
            };
            // The insert runs before any pointing, so the alternatives are pointed at a product
            // that is already stored.
            if (!this.baseDatos.AddProducto(this.ProductoCreado))
            {
                Carteles.Error("ERROR REGISTRANDO PRODUCTO: NO SE PUDO REGISTRAR");
                e.Handled = true;
                return;
            }
            foreach (CodigoProducto codigoAlternativo in this.visor.Elementos)
            {
                if (!this.baseDatos.ApuntarCodigoProducto(codigoAlternativo.Codigo, this.ProductoCreado))
                {
                    Carteles.Error(string.Format("ERROR APUNTANDO EL CODIGO {0}", codigoAlternativo.Codigo));
                    e.Handled = true;
                    // Deletes the product inserted above, so a retry with the same code is not
                    // stopped by the existing-code check.
                    this.baseDatos.DeleteProducto(this.ProductoCreado.Codigo);
                    return;
                }
            }
            Carteles.Exito("PRODUCTO CREADO CORRECTAMENTE!");
            this.Exito = true;
            // DialogResult can only be set on a window opened with ShowDialog.
            base.DialogResult = true;
            e.Handled = true;
            base.Close();
        }

        /// <summary>
        /// The confirmation shows the number of selected rows. On Yes, it collects their
        /// indiceTabla values and deletes them in one call, then clears the selection before
        /// refreshing. With nothing selected, the message reads 0 and Yes changes nothing.
        /// </summary>
        private void accionEliminarAlternativo(int n)
        {
            string messageBoxText = string.Format("DESEA ELIMINAR {0} CODIGOS ALTERNATIVOS?", this.visor.ElementosSeleccionados.Count);
            if (MessageBox.Show(messageBoxText, "ELIMINAR CODIGOS", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }
            List<int> list = new List<int>();
            foreach (CodigoProducto codigoProducto in this.visor.ElementosSeleccionados)
            {
                list.Add(codigoProducto.indiceTabla);
            }
            if (list.Count > 0)
            {
                this.accionesTabla.EliminarElemento(list);
                this.visor.DeseleccionarElementos();
                this.visor.Refrescar(true);
            }
        }

        /// <summary>
        /// Acts only on Enter with text that parses as long; other keys and non-numeric text are
        /// ignored without a message. A code that is already a product's main code, or already in
        /// the list, is rejected with its product or displayed position, and focus is cleared.
        /// Otherwise a row with Apunta 0 is added and the box is emptied for the next code.
        /// </summary>
        private void agregarCodigoAlternativoAccion(object sender, KeyEventArgs e)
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
                    // Focus is cleared both in the box's focus scope and at the keyboard, so
                    // further typing does not land in the box after the error.
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(textBox), null);
                    Keyboard.ClearFocus();
                    return;
                }
                foreach (CodigoProducto codigoProducto in this.visor.Elementos)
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
                this.accionesTabla.AgregarElemento(codigoAlternativo);
                this.visor.Refrescar(true);
                textBox.Text = string.Empty;
                return;
            }
            // Reached only when the sender is not a TextBox.
            Carteles.Error("ERROR CAMBIANDO CANTIDAD ELEMENTOS TAB MAN: NO ES TEXTO LA ENTRADA");
        }

        /// <summary>
        /// Puts the cursor in the code entry on open so typing can start at once.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.EntradaCodigo.Focus();
        }

        /// <summary>
        /// Set to true only at the end of a complete successful create.
        /// </summary>
        public bool Exito;

        private VisorTabla<CodigoProducto> visor;

        private AccionesTabla<CodigoProducto> accionesTabla;

        private ProductosDB baseDatos;

        /// <summary>
        /// Replaced in CrearElemento just before the insert, so after a failed save it holds the
        /// attempted product.
        /// </summary>
        public Producto ProductoCreado = new Producto();

        private Tabla tabla = new Tabla();
    }
}
