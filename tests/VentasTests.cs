/*
 * Runs the sale services against BaseDatos.db, seeded with two products, and RegistroDeVentas.db.
 * The tests cover saving sales, editing one ticket, moving stock from one cart to the next,
 * deleting by date range or by ticket, and the daily summary. The carro helper turns pairs of code
 * and quantity into cart lines, and detalle reads a ticket's stored lines in insert order.
 */
using Gestion4.Caja;
using Gestion4.Productos;
using Gestion4.RegistrosVentas;
using Gestion4.RegistrosVentas2.SQLite;
using Gestion4.Resumenes;
using Gestion4.StockProductos.SQLite;

namespace Gestion4.Tests
{
    /// <summary>
    /// Los pasos de ControlTotal: guardar la venta, modificarla en un segundo total y mover el stock.
    /// </summary>
    [Collection("Carpeta de trabajo")]
    public class VentasTests : CarpetaTemporal
    {
        private readonly ProductosDB productos;

        public VentasTests()
        {
            productos = new ProductosDB("BaseDatos.db");
            productos.AddProducto(new Producto { Codigo = 1001, Nombre = "Yerba", Precio = 100, Stock = 10 });
            productos.AddProducto(new Producto { Codigo = 1002, Nombre = "Azucar", Precio = 50, Stock = 5.5 });
        }

        private List<ProductoCarro> carro(params (long codigo, double cantidad)[] lineas)
        {
            // Code 0 skips the product lookup and gives a manual line priced 7. Any other code
            // copies the seeded product and overrides only Cantidad.
            return lineas.Select(linea => linea.codigo == 0
                ? new ProductoCarro { Nombre = "Manual", Precio = 7, Cantidad = linea.cantidad }
                : new ProductoCarro(productos.GetProductoByCodigo(linea.codigo)) { Cantidad = linea.cantidad }).ToList();
        }

        // ControlTotal.GuardarVenta
        private static long? guardarVenta(Carro carro)
        {
            // Table creation runs before every save and must still return true, so it has to
            // accept tables that already exist.
            Assert.True(new CrearTablasVentaService("RegistroDeVentas.db").Crear(new CrearTablasVentaFactory().PorDefecto()));
            return new GuardarVentaService("RegistroDeVentas.db").Guardar(new GuardarVentaFactory().PorDefecto(carro));
        }

        private static long? guardarVenta(List<ProductoCarro> productos)
        {
            // Wraps the lines in a Venta only to obtain its Carro.
            return guardarVenta(new Venta { Productos = productos }.ToCarro());
        }

        private static List<object[]> detalle(long numeroTicket)
        {
            // numeroTicket is a long, so interpolating it into the SQL can only insert digits.
            return Filas("RegistroDeVentas.db", $"SELECT CodigoProducto, Nombre, Precio, Cantidad, Total FROM DetalleVentas WHERE NumeroTicket = {numeroTicket} ORDER BY Id");
        }

        [Fact]
        public void CadaTotalGuardaLaVentaConElNumeroDeTicketSiguiente()
        {
            Assert.Equal(1, guardarVenta(carro((1001, 2), (1002, 1))));
            Assert.Equal(2, guardarVenta(carro((1002, 3))));

            // Each total is the sum of price times quantity: 100×2 + 50×1 = 250 and 50×3 = 150.
            Assert.Equal(new[] { 250.0, 150.0 }, Filas("RegistroDeVentas.db", "SELECT Total FROM InformacionVentas ORDER BY Id").Select(fila => (double)fila[0]));
            // CodigoProducto comes back as text, while price, quantity and total come back as
            // doubles.
            Assert.Equal(new[] { new object[] { "1001", "Yerba", 100.0, 2.0, 200.0 }, new object[] { "1002", "Azucar", 50.0, 1.0, 50.0 } }, detalle(1));
            Assert.Equal(new[] { new object[] { "1002", "Azucar", 50.0, 3.0, 150.0 } }, detalle(2));
        }

        [Fact]
        public void ElPrimerNumeroDeTicketQuedaGuardado()
        {
            // On a new database the first ticket number is 1, and it is written to UltimoTicket
            // immediately.
            Assert.Equal(1, new RegistrosVentasDB("RegistroDeVentas.db").ObtenerNumeroTicket());
            Assert.Equal(new object[] { 1L }, Filas("RegistroDeVentas.db", "SELECT NumeroTicket FROM UltimoTicket").Select(fila => fila[0]));
        }

        [Fact]
        public void ModificarUnTicketReemplazaSusLineasYTotalSinTocarLosOtros()
        {
            guardarVenta(carro((1001, 2), (1002, 1)));
            guardarVenta(carro((1002, 3)));

            // ControlTotal.ModificarVenta
            var venta = new Venta { Productos = carro((1001, 1), (0, 2)) };
            Assert.True(new ModificarVentaService("RegistroDeVentas.db").Modificar(new ModificarVentaFactory().PorNumeroTicket(1, venta)));

            // Ticket 1 becomes 100×1 + 7×2 = 114, and ticket 2 keeps its 150.
            Assert.Equal(new[] { 114.0, 150.0 }, Filas("RegistroDeVentas.db", "SELECT Total FROM InformacionVentas ORDER BY Id").Select(fila => (double)fila[0]));
            // The manual line is stored with code 0 and name Manual.
            Assert.Equal(new[] { new object[] { "1001", "Yerba", 100.0, 1.0, 100.0 }, new object[] { "0", "Manual", 7.0, 2.0, 14.0 } }, detalle(1));
            Assert.Equal(new[] { new object[] { "1002", "Azucar", 50.0, 3.0, 150.0 } }, detalle(2));
        }

        [Fact]
        public void ElStockQuedaDescontadoSoloPorElUltimoCarroYLoAgregadoAManoNoLoToca()
        {
            // ControlTotal_Loaded: devuelve el stock del carro anterior y descuenta el nuevo.
            Carro ultimoCarro = new Carro(new List<ProductoCarro>(), 0);
            foreach (Carro nuevo in new[] { new Carro(carro((1001, 2), (1002, 1), (0, 3)), 1), new Carro(carro((1001, 1), (1002, 0.5), (0, 1)), 1) })
            {
                // The previous cart's stock is returned first, then the new cart is deducted.
                Assert.True(new AgregarStockService("BaseDatos.db").Agregar(new AgregarStockFactory().UsandoCarro(ultimoCarro)));
                Assert.True(new DescontarStockService("BaseDatos.db").Descontar(new DescontarStockFactory().UsandoCarro(nuevo)));
                ultimoCarro = nuevo;
            }

            // Only the last cart counts: 10 − 1 = 9 and 5.5 − 0.5 = 5. The manual lines with code
            // 0 change no stock.
            Assert.Equal(9, productos.GetProductoByCodigo(1001).Stock);
            Assert.Equal(5, productos.GetProductoByCodigo(1002).Stock);
        }

        [Fact]
        public void BorrarPorRangoDeFechasYPorTicketQuitaSoloEsasVentas()
        {
            foreach (int mes in new[] { 1, 2, 3 })
            {
                // Saves one sale per month, each on day 10 at 9:00, with quantity equal to the
                // month number.
                guardarVenta(new Carro(carro((1001, mes)), 1, new DateTime(2026, mes, 10, 9, 0, 0)));
            }

            var borrar = new BorrarVentaService("RegistroDeVentas.db");
            // The date range covers only the second month's sale.
            Assert.True(borrar.Borrar(new BorrarVentaRangoFechaStrategy(new BorrarVentaRangoFecha(), new DateTime(2026, 2, 1), new DateTime(2026, 2, 28))));
            // Ticket 3 is the third month's sale, so only ticket 1 remains.
            Assert.True(borrar.Borrar(new BorrarVentaNumeroTicketStrategy(new BorrarVentaNumeroTicket(), 3)));

            Assert.Equal(new object[] { 1L }, Filas("RegistroDeVentas.db", "SELECT Id FROM InformacionVentas").Select(fila => fila[0]));
        }

        [Fact]
        public void ResumenDaUnaFilaPorDiaConCantidadTotalMenorMayorYPromedio()
        {
            guardarVenta(new Carro(carro((1002, 1)), 1, new DateTime(2026, 5, 4, 9, 0, 0)));
            guardarVenta(new Carro(carro((1001, 2)), 1, new DateTime(2026, 5, 4, 18, 30, 0)));
            guardarVenta(new Carro(carro((1001, 1)), 1, new DateTime(2026, 5, 5, 10, 0, 0)));
            guardarVenta(new Carro(carro((1001, 9)), 1, new DateTime(2026, 6, 1, 10, 0, 0)));

            // The range covers the first three sales. The fourth falls in the next month and is
            // left out.
            List<ResumenModel> resumenes = new ResumenRepository("RegistroDeVentas.db").ObtenerResumenes(new DateTime(2026, 5, 1), new DateTime(2026, 5, 31));

            // The first day has two sales: 50 + 200 = 250, minimum 50, maximum 200, mean 125. The
            // second day has a single sale of 100.
            Assert.Equal(
                new[] { (new DateTime(2026, 5, 4), 2, 250.0, 50.0, 200.0, 125.0), (new DateTime(2026, 5, 5), 1, 100.0, 100.0, 100.0, 100.0) },
                resumenes.Select(r => (r.Fecha, r.Cantiad, r.Total, r.Menor, r.Mayor, r.Promedio)));
        }
    }
}
