/*
 * Records a finished cart as a sale and shows it. The constructor renders the products in a table
 * and shows their summed total. Once the control is loaded, it saves a new ticket, or rewrites the
 * ticket that the host VentanaCaja already holds. It then adds back the stock of the host's
 * previous cart, discounts the current cart and stores that cart as the new previous one. That way
 * a later pass on the same ticket replaces the earlier stock movement instead of adding to it. The
 * ticket number and the previous cart live on the host window and are reached through
 * Window.GetWindow, so both need the control to sit inside a VentanaCaja. Buttons print a ticket,
 * go back to scanning with the same elements, or open an electronic invoice window.
 */
using Gestion4.ConfiguracionDB;
using Gestion4.Herramientas;
using Gestion4.Productos;
using Gestion4.RegistrosVentas;
using Gestion4.StockProductos.SQLite;
using Gestion4.Tablas;
using Gestion4.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Gestion4.Caja
{
    /// <summary>
    /// Lógica de interacción para ControlTotal.xaml
    /// </summary>
    public partial class ControlTotal : UserControl
    {
        Tabla tabla = new Tabla();
        /// <summary>
        /// The table viewer; its Elementos list is what the total, the sale record, the stock
        /// updates and the printed ticket all read.
        /// </summary>
        VisorTabla<ProductoCarro> visor;
        AccionesTablaCarro<ProductoCarro> accionesTabla;
        ProductosDB baseDatos;
        ConfiguracionDBSQLite configTicket;


        public ControlTotal(List<ProductoCarro> _lista)
        {

            InitializeComponent();

            // Makes XAML bindings resolve against this control's members.
            DataContext = this;

            

            baseDatos = new Productos.ProductosDB("BaseDatos.db");

            configurarTabla(_lista);
            // The total is summed from the rendered elements and formatted with the current
            // culture, so items totalling 150 and 49.5 show "Total: $199.5" or "Total: $199,5".
            ValorTotal.Text = "Total: $" + sumaTotal(visor.Elementos).ToString();

            configTicket = new ConfiguracionDBSQLite("Configuracion.db");

            scrollTotal.ScrollToBottom();

            // Recording is deferred to Loaded because Window.GetWindow returns null until the
            // control is attached to a window, and every ticket or cart lookup depends on it.
            Loaded += ControlTotal_Loaded; 
        }
        void configurarTabla(List<ProductoCarro> lista) {

            tabla.TablaElementos = TablaCarro;
            visor = new VisorTabla<ProductoCarro>(1000, tabla);
            accionesTabla = new AccionesTablaCarro<ProductoCarro>(visor, baseDatos);
            visor.Renderizar(lista);

            tabla.TablaElementos.PreviewMouseWheel += scrollTablaIgnorarAccion;
        }
        private void ControlTotal_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null number means this window has no recorded sale yet, so a new one is saved;
                // otherwise the existing ticket is overwritten with the current elements.
                long? numeroTicket = GetNumeroTicketVentana();

                if (numeroTicket == null)
                {

                    // Returning here skips the stock section, so stock moves only after the sale
                    // record succeeded.
                    if (!GuardarVenta(visor.Elementos)) return;
                }
                else
                {
                    if (!ModificarVenta(visor.Elementos, (long)numeroTicket)) return;

                }
                // Re-read from the window so a newly saved sale shows the number GuardarVenta just
                // stored.
                NumeroTicketTextBlock.Text = $"Numero ticket: {GetNumeroTicketVentana().GetValueOrDefault()}";
            }
            catch (Exception em)
            {
                // Clearing the ticket makes the next load save a fresh sale, and resetting the
                // previous cart to an empty one means no old stock is added back.
                SetNumeroTicketVentana(null);
                SetUltimoCarro(null);
                Carteles.Excepcion("ControlTotal", "Funcion loaded, hubo una excepcion ya sa en GuardarVenta o ModificarVenta", em);
                return;

            }


            try
            {
                Carro carroAnterior = GetUltimoCarro();
                // Null comes back when the host is not a VentanaCaja; GetUltimoCarro has already
                // shown the error.
                if (carroAnterior == null)
                {
                    return;
                }

                // Undo the previous cart's discount before applying the current one. If the
                // previous cart held 3 of a product and the current holds 5, 3 are added back and
                // 5 discounted, for a net of 5.
                AgregarStockService agregarStockService = new AgregarStockService("BaseDatos.db");
                if (!agregarStockService.Agregar(new AgregarStockFactory().UsandoCarro(carroAnterior)))
                {
                    Carteles.Error("NO SE PUDO AGREGAR STOCK DE ULTIMO CARRO");
                    return;
                }

                DescontarStockService descontarStockService = new DescontarStockService("BaseDatos.db");
                if (!descontarStockService.Descontar(new DescontarStockFactory().UsandoCarro(new Carro(visor.Elementos, 1))))
                {
                    Carteles.Error("NO SE PUDO DESCONTAR STOCK DE CARRO");
                    return;
                }

                // The current cart becomes the baseline that the next load will add back.
                if (!SetUltimoCarro(new Carro(visor.Elementos, 1)))
                {
                    Carteles.Error("NO SE SETEAR ULTIMO CARRO");
                }



            }

            catch (Exception ex)
            {
                // Same reset as for a failed save, so a retry starts from a new ticket with an
                // empty previous cart.
                SetNumeroTicketVentana(null);
                SetUltimoCarro(null);

                Carteles.Excepcion("ControlTotal", "Funcion loaded, hubo una excepcion en la parte de descontar stock", ex);
            }



        }

        



        Carro GetUltimoCarro()
        {      
            Window window = Window.GetWindow(this);
            if (window is VentanaCaja ventanaCaja)
            {
                return ventanaCaja.ultimoCarro;
            }
            else
            {
                Carteles.Error("NO SE PUDO OBTENER EL ULTIMO CARRO");
                return null;
            }
        }
        /// <summary>
        /// Passing null stores an empty cart rather than null. Otherwise a cart is built from a new
        /// list of each product's Clonar result, so the stored cart does not share a list with the
        /// table. Returns false, after showing the container's title or a debug note, when the host
        /// is not a VentanaCaja.
        /// </summary>
        bool SetUltimoCarro(Carro carro)
        {



            Window window = Window.GetWindow(this);
            if (window is VentanaCaja ventanaCaja) {
                if (carro == null)
                {
                    ventanaCaja.ultimoCarro = new Carro(new List<ProductoCarro>(), 0);
                }
                else
                {
                    List<ProductoCarro> productosClonados = new List<ProductoCarro>();

                    foreach (ProductoCarro productoC  in carro.Productos)
                    {
                        productosClonados.Add(productoC.Clonar());

                    }
                    ventanaCaja.ultimoCarro = new Carro(productosClonados, 0);
                }

                return true;
            }
            

            Window ventanaError = Window.GetWindow(this);
            if (ventanaError != null)
            {
                MessageBox.Show("La ventana que contiene este control es: " + ventanaError.Title, "Ventana Contenedora");
            }
            else
            {
                Carteles.Debug("NO SE PUDO OBTENER VENTANA ??????");
            }


            return false;

        }

        /// <summary>
        /// Null both when no ticket was recorded and when the host is not a VentanaCaja.
        /// </summary>
        long? GetNumeroTicketVentana()
        {
            Window window = Window.GetWindow(this);
            if (window is VentanaCaja ventanaCaja)
                return ventanaCaja.NumeroTicket;
            else
                return null;



        }
        bool SetNumeroTicketVentana(long? valor)
        {
            Window window = Window.GetWindow(this);
            if (window is VentanaCaja ventanaCaja)
            {
                ventanaCaja.NumeroTicket = valor;
                return true;
            }

            Window ventanaError = Window.GetWindow(this);
            if (ventanaError != null)
            {
                MessageBox.Show("La ventana que contiene este control es: " + ventanaError.Title, "Ventana Contenedora");
            }
            else
            {
                Carteles.Debug("NO SE PUDO OBTENER VENTANA ??????");
            }


            return false;
        }


        /// <summary>
        /// Ensures the sale tables exist in RegistroDeVentas.db, saves the elements, then stores
        /// the returned ticket number on the window; it reports false at the first failing step.
        /// </summary>
        bool GuardarVenta(List<ProductoCarro> elementos) {

            Gestion4.RegistrosVentas2.SQLite.Venta venta = new Gestion4.RegistrosVentas2.SQLite.Venta();
            venta.Productos = elementos;

            Gestion4.RegistrosVentas2.SQLite.CrearTablasVentaService crearTablasVentaService = new Gestion4.RegistrosVentas2.SQLite.CrearTablasVentaService("RegistroDeVentas.db");

            if (!crearTablasVentaService.Crear(new Gestion4.RegistrosVentas2.SQLite.CrearTablasVentaFactory().PorDefecto())) {
                Carteles.Error("ERROR AL CREAR TABLAS");
                return false;
            }

            Gestion4.RegistrosVentas2.SQLite.GuardarVentaService guardarVentaService = new Gestion4.RegistrosVentas2.SQLite.GuardarVentaService("RegistroDeVentas.db");


            // Guardar yields the new ticket number, or null when saving failed.
            long? result = guardarVentaService.Guardar(new Gestion4.RegistrosVentas2.SQLite.GuardarVentaFactory().PorDefecto(venta.ToCarro()));
            if ( result == null)
            {
                Carteles.Error("ERROR AL GUARDAR VENTA");
                return false;
            }

            // Once stored, the next load in this window takes the ModificarVenta path for this
            // ticket.
            if (!SetNumeroTicketVentana(result))
            {
                Carteles.Error("ERROR AL SETEAR NUMERO TICKET VENTA");
                return false;
            }

            Carteles.Exito($"VENTADA GUARDADA CORRECTAMENTE CON TICKET : {result}");
            return true;


        }

        /// <summary>
        /// Replaces the products saved under an existing ticket. No tables are created here,
        /// because they were made when GuardarVenta issued that ticket.
        /// </summary>
        bool ModificarVenta(List<ProductoCarro> elementos,long numeroTicket) {

            Gestion4.RegistrosVentas2.SQLite.Venta venta = new Gestion4.RegistrosVentas2.SQLite.Venta();
            venta.Productos = elementos;

            Gestion4.RegistrosVentas2.SQLite.ModificarVentaService modificarVentaService = new Gestion4.RegistrosVentas2.SQLite.ModificarVentaService("RegistroDeVentas.db");


            if (!modificarVentaService.Modificar(new Gestion4.RegistrosVentas2.SQLite.ModificarVentaFactory().PorNumeroTicket(numeroTicket, venta)))
            {
                Carteles.Error("ERROR AL MODIFICAR VENTA");
                return false;
            }


            Carteles.Exito($"VENTADA MODIFICADA CORRECTAMENTE CON TICKET : {numeroTicket}");
            return true;


        }

        /// <summary>
        /// Funcion que suma los totales de los productos definidos por parametro, en forma de valor doble y los returnea
        /// </summary>
        /// <param name="_productos"></param>
        /// <returns></returns>
        double sumaTotal(List<ProductoCarro> _productos)
        {

            // An empty cart sums to 0.
            double result = 0;
            foreach (ProductoCarro p in _productos)
                result += p.Total;

            return result;

        }

        /// <summary>
        /// The table would otherwise consume the wheel and stop the outer area from scrolling. The
        /// event is marked handled and a copy is raised on the table's logical parent; with no
        /// parent the wheel is simply swallowed.
        /// </summary>
        void scrollTablaIgnorarAccion(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((Control)sender).Parent as UIElement;
                parent?.RaiseEvent(eventArg);
            }
        }

        private void Imprimir_Click(object sender, RoutedEventArgs e)
        {
            RegistroSimple registroSimple = new RegistroSimple();
            try
            {
                // With no saved configuration the ticket uses a default title, empty phone and
                // address, and no number.
                ConfiguracionTicket? config = configTicket.ObtenerConfiguracion();
                if (config == null)
                {
                    registroSimple.GenerarTicketImpresionHTML(new Carro(visor.Elementos, 1), "Negocio", "", "", null);

                }
                else
                {

                    if (config.ImprimirNumeroTicket)
                    {
                        // With no recorded ticket, GetValueOrDefault prints number 0.
                        registroSimple.GenerarTicketImpresionHTML(new Carro(visor.Elementos, 1), config.Titulo, config.Telefono, config.Direccion, (int)GetNumeroTicketVentana().GetValueOrDefault());
                    }
                    else
                    {
                        registroSimple.GenerarTicketImpresionHTML(new Carro(visor.Elementos, 1), config.Titulo, config.Telefono, config.Direccion, null);
                    }



                }
            }
            catch (Exception em)
            {   
                // Only the exception message is passed on here.
                Carteles.Excepcion("ControlTotal","Imprimir_Click", em.Message);
            }
        }



        private void SeguirEscaneando_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            // Nothing happens unless the host is a VentanaCaja; there the current elements are
            // handed to a new cart view.
            if (window is VentanaCaja ventanaCaja)
            {
                // Cambiar el contenido de ContentControl
                ventanaCaja.ContentControl.Content = new ControlCarrito(visor.Elementos);

            }
        }

        private void BotonHacerFactura_Click(object sender, RoutedEventArgs e)
        {
            // Opened non-modally, so this control stays usable while the invoice window is open.
            VentanaFacturaElectronica window = new VentanaFacturaElectronica(visor.Elementos);

            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            window.WindowState = System.Windows.WindowState.Maximized;
            window.Show();

        }
    }
}
