/*
 * Sets one price on a list of products at once. Button_Click first asks for a Yes/No confirmation
 * showing the count, then parses the price and updates each product in turn, stamping its
 * modification time. The quick-save command raises the edit button's Click to take the same path,
 * and success closes with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Gestion4.Herramientas;
using Gestion4.Tablas;
using System.Windows.Controls;

namespace Gestion4.Productos
{
    public partial class VentanaEditarVariosProductos : Window
    {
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
                this.botonEditarVarios.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
            catch (Exception ex)
            {
                Carteles.Error("EXCEPCION DEBUG: " + ex.Message);
            }
        }

        public VentanaEditarVariosProductos(List<Producto> _productosParaEditar)
        {
            this.InitializeComponent();
            base.DataContext = this;
            this.baseDatos = new ProductosDB("BaseDatos.db");
            this.productosParaEditar = _productosParaEditar;
            this.Titulo.Text = string.Format("Editar {0} productos", this.productosParaEditar.Count);
            this.CommandCerrarVentana = new RelayCommand(this.CerrarVentana);
            this.CommandGuardarRapido = new RelayCommand(this.crearElementoAccion);
        }

        /// <summary>
        /// Stops at the first product that fails to update: products earlier in the list stay
        /// written, and the failing one keeps the new price in memory. Declining the confirmation
        /// returns without marking the event handled.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(string.Format("DESEA EDITAR {0} PRODUCTOS?", this.productosParaEditar.Count), "EDITAR PRODUCTOS", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }
            double precio;
            if (!double.TryParse(this.EntradaPrecio.Text, out precio))
            {
                Carteles.Error("PRECIO INGRESADO INCORRECTO!");
                e.Handled = true;
                return;
            }
            foreach (Producto producto in this.productosParaEditar)
            {
                producto.Precio = precio;
                producto.FechaModificacion = DateTime.Now;
                if (!this.baseDatos.UpdateProducto(producto))
                {
                    Carteles.Error(string.Format("ERROR EDITANDO VARIOS PRODUCTOS: NO SE PUDO MODIFICAR EL SIGUIENTE PRODUCTO\n\nCODIGO: {0}\n\nNOMBRE: {1}", producto.Codigo, producto.Nombre));
                    e.Handled = true;
                    return;
                }
            }
            Carteles.Exito("PRODUCTOS EDITADOS CORRECTAMENTE!");
            this.Exito = true;
            base.DialogResult = true;
            e.Handled = true;
            base.Close();
        }

        private ProductosDB baseDatos;

        /// <summary>
        /// Starts as true and is only assigned true, so it does not tell a cancelled window from a
        /// saved one.
        /// </summary>
        public bool Exito = true;

        public List<Producto> productosParaEditar = new List<Producto>();
    }
}
