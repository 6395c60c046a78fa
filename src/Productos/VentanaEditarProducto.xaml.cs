using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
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
                Carteles.Error("EXCEPCION DEBUG: " + ex.Message, null);
            }
        }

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
            this.ComandoEliminarAlternativo = new RelayCommand<int>(new Action<int>(this.accionEliminarAlternativo));
            TextBox texto = this.TextBlockCodigo;
            long? codigo = this.productoParaEditar.Codigo;
            texto.Text = ((codigo != null) ? codigo.GetValueOrDefault().ToString() : null) ?? "";
            this.TextBlockCreacion.Text = "Fecha creacion: " + this.productoParaEditar.FechaCreacion.ToString();
            this.TextBlockModificacion.Text = "Fecha modificacion: " + this.productoParaEditar.FechaModificacion.ToString();
            this.EntradaNombre.Text = this.productoParaEditar.Nombre;
            this.EntradaPrecio.Text = this.productoParaEditar.Precio.ToString();
            this.EntradaStock.Text = this.productoParaEditar.Stock.ToString();
            this.CommandCerrarVentana = new RelayCommand(new Action(this.CerrarVentana), null);
            this.CommandGuardarRapido = new RelayCommand(new Action(this.crearElementoAccion), null);
        }

        private List<CodigoProducto> leerCodigosQueApuntan()
        {
            List<CodigoProducto> list = new List<CodigoProducto>();
            foreach (long num in this.baseDatos.ListarCodigosApuntanProducto(this.productoParaEditar))
            {
                list.Add(new CodigoProducto
                {
                    Codigo = num,
                    Apunta = 0L
                });
            }
            return list;
        }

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

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.EntradaNombre.Text))
            {
                Carteles.Error("NOMBRE INGRESADO VACIO!");
                e.Handled = true;
                return;
            }
            double num;
            if (!double.TryParse(this.EntradaPrecio.Text, out num))
            {
                Carteles.Error("PRECIO INGRESADO INCORRECTO!");
                e.Handled = true;
                return;
            }
            double num2;
            if (!double.TryParse(this.EntradaStock.Text, out num2))
            {
                Carteles.Error("STOCK INGRESADO INCORRECTO!");
                e.Handled = true;
                return;
            }
            if (this.codigosQueApuntan.Count > 0 && !this.baseDatos.DesapuntarTodosCodigoProducto(this.productoParaEditar))
            {
                Carteles.Error("ERROR EDITANDO PRODUCTO: NO SE PUDO DESANPUNTAR TODOS LOS CODIGOS", null);
                e.Handled = true;
                return;
            }
            foreach (CodigoProducto codigoProducto in this.visorCodigosAlternativos.Elementos)
            {
                if (codigoProducto.Codigo == this.productoParaEditar.Codigo)
                {
                    Carteles.Error("ERROR APUNTANDO CODIGO: NO SE PUEDE APUNTAR MISMO CODIGO!", null);
                    e.Handled = true;
                    return;
                }
            }
            this.productoParaEditar.Nombre = this.EntradaNombre.Text;
            this.productoParaEditar.Precio = num;
            this.productoParaEditar.Stock = num2;
            this.productoParaEditar.FechaModificacion = DateTime.Now;
            if (!this.baseDatos.UpdateProducto(this.productoParaEditar))
            {
                Carteles.Error("ERROR EDITADO CODIGO: NO SE PUDO ACTUALIZAR PRODUCTO!", null);
                e.Handled = true;
                return;
            }
            foreach (CodigoProducto codigoProducto2 in this.visorCodigosAlternativos.Elementos)
            {
                if (!this.baseDatos.ApuntarCodigoProducto(codigoProducto2.Codigo, this.productoParaEditar))
                {
                    Carteles.Error(string.Format("ERROR APUNTANDO EL CODIGO {0}", codigoProducto2.Codigo), null);
                    e.Handled = true;
                    return;
                }
            }
            Carteles.Exito("PRODUCTO EDITADO CORRECTAMENTE!");
            this.Exito = true;
            base.DialogResult = new bool?(true);
            e.Handled = true;
            base.Close();
        }

        private void TextBox_PreviewKeyUp(object sender, KeyEventArgs e)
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
                foreach (CodigoProducto codigoProducto in this.visorCodigosAlternativos.Elementos)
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
                this.accionesTablaCodigosAlternativos.AgregarElemento(codigoProducto2);
                this.visorCodigosAlternativos.Refrescar(true);
                textBox.Text = string.Empty;
                return;
            }
            Carteles.Error("ERROR CAMBIANDO CANTIDAD ELEMENTOS TAB MAN: NO ES TEXTO LA ENTRADA", null);
        }

        private VisorTabla<CodigoProducto> visorCodigosAlternativos;

        private AccionesTabla<CodigoProducto> accionesTablaCodigosAlternativos;

        private ProductosDB baseDatos;

        public bool Exito = true;

        public Producto productoParaEditar = new Producto();

        private List<CodigoProducto> codigosQueApuntan = new List<CodigoProducto>();

        private Tabla tablaCodigosAlternativos = new Tabla();
    }
}
