/*
 * Window that lists the cart's products and total and, on click, records an electronic invoice for
 * the entered CUIT in RegistroDeVentas.db. The click validates the CUIT, makes sure the invoice
 * table exists and inserts the invoice through CrearFEStrategy. It then reads the latest stored
 * invoice back to show its number, CAE and CAE expiry. Each step stops at the first failure,
 * showing an error.
 */
using Gestion4.Afip.wsfe.SQLite;
using Gestion4.Caja;
using Gestion4.Herramientas;
using ServiceReference2;
using System.Windows;

namespace Gestion4.Views
{
    /// <summary>
    /// Emite la factura electrónica (AFIP) del carro y muestra su número y CAE.
    /// </summary>
    public partial class VentanaFacturaElectronica : Window
    {
        private const string baseDatos = "RegistroDeVentas.db";
        private readonly double total;

        public VentanaFacturaElectronica(List<ProductoCarro> productos)
        {
            InitializeComponent();

            // The total is computed once here and reused both for display and as the invoice
            // amount.
            total = productos.Sum(producto => producto.Total);
            TablaProductos.ItemsSource = productos;
            ValorTotal.Text = "Total: $" + total.ToString();
        }

        private void EmitirFactura_Click(object sender, RoutedEventArgs e)
        {
            if (!long.TryParse(EntradaCuit.Text, out long cuit))
            {
                Carteles.Error("CUIT INGRESADO INCORRECTO!");
                return;
            }

            if (!new CrearTablaRegistroFEService(baseDatos).Crear(new CrearTablaRegistroFEStrategy(new CrearTablaRegistroFE())))
            {
                Carteles.Error("ERROR AL CREAR TABLA FACTURAS ELECTRONICAS");
                return;
            }

            // Only the header fields and the customer's document type and number are filled here.
            // Number and CAE are shown from the stored record read afterwards.
            FECAEResponse datosFactura = new FECAEResponse
            {
                FeCabResp = new FECAECabResponse { PtoVta = 666, CantReg = 1, CbteTipo = 1 },
                FeDetResp = new[] { new FECAEDetResponse { DocTipo = 80, DocNro = cuit } }
            };

            if (!new InsertarFEService(baseDatos).Insertar(new CrearFEStrategy(new LeerUltimaFE(), new InsertarFEProvisorio(), new ActualizarFE(), datosFactura, total)))
            {
                Carteles.Error("ERROR AL EMITIR FACTURA ELECTRONICA");
                return;
            }

            List<FECAEResponse> ultimaFactura = new LeerFEService(baseDatos).Leer(new LeerUltimaFEStrategy(new LeerUltimaFE()));
            // With no stored invoice the method returns without a message and leaves the labels
            // unchanged.
            if (ultimaFactura.Count == 0)
            {
                return;
            }

            FECAEDetResponse detalle = ultimaFactura[0].FeDetResp[0];
            TextoNumero.Text = $"Numero: {detalle.CbteHasta}";
            TextoCAE.Text = $"CAE: {detalle.CAE}";
            TextoVencimientoCAE.Text = $"Vencimiento CAE: {detalle.CAEFchVto}";
        }
    }
}
