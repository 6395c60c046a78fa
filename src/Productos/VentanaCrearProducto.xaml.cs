using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Gestion4.Tablas;
using Gestion4.Herramientas;
using System.Windows.Controls;

namespace Gestion4.Productos
{
    public partial class VentanaCrearProducto : Window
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
                BotonCrearElemento.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
            catch (Exception ex)
            {
                Carteles.Error("EXCEPCION DEBUG: " + ex.Message);
            }
        }

        public VentanaCrearProducto(List<CodigoProducto> lista)
        {
            this.InitializeComponent();
            base.DataContext = this;
            this.baseDatos = new ProductosDB("BaseDatos.db");
            this.tabla.TablaElementos = this.TablaCodigos;
            this.visor = new VisorTabla<CodigoProducto>(1000, this.tabla);
            this.accionesTabla = new AccionesTabla<CodigoProducto>(this.visor);
            this.visor.Renderizar(lista);
            this.ComandoEliminarAlternativo = new RelayCommand<int>(new Action<int>(this.accionEliminarAlternativo));
            this.CommandCerrarVentana = new RelayCommand(new Action(this.CerrarVentana), null);
            this.CommandGuardarRapido = new RelayCommand(new Action(this.crearElementoAccion), null);
        }

        private void CrearElemento(object sender, RoutedEventArgs e)
        {
            long num;
            if (!long.TryParse(this.EntradaCodigo.Text, out num))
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
            double num2;
            if (!double.TryParse(this.EntradaPrecio.Text, out num2))
            {
                Carteles.Error("PRECIO INGRESADO INCORRECTO!");
                e.Handled = true;
                return;
            }
            double num3;
            if (!double.TryParse(this.EntradaStock.Text, out num3))
            {
                Carteles.Error("STOCK INGRESADO INCORRECTO!");
                e.Handled = true;
                return;
            }
            Producto productoByCodigo = this.baseDatos.GetProductoByCodigo(num);
            if (productoByCodigo != null)
            {
                Carteles.Error("ERROR REGISTRANDO PRODUCTO: CODIGO YA REGISTRADO PARA " + productoByCodigo.Nombre, null);
                e.Handled = true;
                return;
            }
            foreach (CodigoProducto codigoProducto in this.visor.Elementos)
            {
                if (codigoProducto.Codigo == num)
                {
                    Carteles.Error("ERROR APUNTANDO CODIGO: NO SE PUEDE APUNTAR MISMO CODIGO!", null);
                    e.Handled = true;
                    return;
                }
            }
            this.ProductoCreado = new Producto
            {
                Codigo = num,
                FechaCreacion = DateTime.Now,
                FechaModificacion = DateTime.Now,
                Nombre = this.EntradaNombre.Text,
                Precio = num2,
                Stock = num3
            };
            if (!this.baseDatos.AddProducto(this.ProductoCreado))
            {
                Carteles.Error("ERROR REGISTRANDO PRODUCTO: NO SE PUDO REGISTRAR", null);
                e.Handled = true;
                return;
            }
            foreach (CodigoProducto codigoProducto2 in this.visor.Elementos)
            {
                if (!this.baseDatos.ApuntarCodigoProducto(codigoProducto2.Codigo, this.ProductoCreado))
                {
                    Carteles.Error(string.Format("ERROR APUNTANDO EL CODIGO {0}", codigoProducto2.Codigo), null);
                    e.Handled = true;
                    this.baseDatos.DeleteProducto(this.ProductoCreado.Codigo);
                    return;
                }
            }
            Carteles.Exito("PRODUCTO CREADO CORRECTAMENTE!");
            this.Exito = true;
            base.DialogResult = new bool?(true);
            e.Handled = true;
            base.Close();
        }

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

        private void agregarCodigoAlternativoAccion(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                if (e.Key != Key.Return)
                {
                    return;
                }
                long num;
                if (!long.TryParse(textBox.Text, out num))
                {
                    return;
                }
                Producto productoByCodigo = this.baseDatos.GetProductoByCodigo(num);
                if (productoByCodigo != null)
                {
                    Carteles.Error(string.Format("ERROR AÑADIENDO CODIGO ALTERNATIVO: EL CODIGO APUNTA A\n CODIGO: {0}\n NOMBRE: {1}", productoByCodigo.Codigo, productoByCodigo.Nombre), null);
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(textBox), null);
                    Keyboard.ClearFocus();
                    return;
                }
                foreach (CodigoProducto codigoProducto in this.visor.Elementos)
                {
                    if (codigoProducto.Codigo == num)
                    {
                        Carteles.Error(string.Format("ERROR AÑADIENDO CODIGO ALTERNATIVO: CODIGO REPETIDO EN POSICION {0}", codigoProducto.indiceMostrable), null);
                        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(textBox), null);
                        Keyboard.ClearFocus();
                        return;
                    }
                }
                CodigoProducto codigoProducto2 = new CodigoProducto();
                codigoProducto2.Codigo = num;
                codigoProducto2.Apunta = 0L;
                this.accionesTabla.AgregarElemento(codigoProducto2);
                this.visor.Refrescar(true);
                textBox.Text = string.Empty;
                return;
            }
            Carteles.Error("ERROR CAMBIANDO CANTIDAD ELEMENTOS TAB MAN: NO ES TEXTO LA ENTRADA", null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.EntradaCodigo.Focus();
        }

        public bool Exito;

        private VisorTabla<CodigoProducto> visor;

        private AccionesTabla<CodigoProducto> accionesTabla;

        private ProductosDB baseDatos;

        public Producto ProductoCreado = new Producto();

        private Tabla tabla = new Tabla();
    }
}
