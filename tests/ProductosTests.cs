/*
 * Tests ProductosDB on a new BaseDatos.db for each test. The constructor stores one product with
 * fractional price and stock, so every test starts from it. The tests cover lookup by single code
 * and by list, alternate codes that point to a product, editing, and deleting.
 */
using Gestion4.Productos;

namespace Gestion4.Tests
{
    /// <summary>
    /// ProductosDB tal como lo usan ControlProductos, VentanaCrearProducto y VentanaEditarProducto.
    /// </summary>
    [Collection("Carpeta de trabajo")]
    public class ProductosTests : CarpetaTemporal
    {
        private readonly ProductosDB baseDatos;
        /// <summary>
        /// A stock of 2.5 checks that stock is stored as a fractional number and not truncated.
        /// </summary>
        private readonly Producto yerba = new Producto { Codigo = 7790001, Nombre = "Yerba", Precio = 1250.5, Stock = 2.5 };

        public ProductosTests()
        {
            baseDatos = new ProductosDB("BaseDatos.db");
            Assert.True(baseDatos.AddProducto(yerba));
        }

        [Fact]
        public void CrearProductoLoGuardaConStockFraccionario()
        {
            Producto leido = baseDatos.GetProductoByCodigo(7790001);
            Assert.Equal(("Yerba", 1250.5, 2.5), (leido.Nombre, leido.Precio, leido.Stock));

            // GetAllProductos fills ListaProductos instead of returning the list, so it must run
            // before the property is read.
            baseDatos.GetAllProductos();
            Assert.Equal(new long[] { 7790001 }, baseDatos.ListaProductos.Select(producto => producto.Codigo));

            // Un codigo de barras EAN-13 no entra en un int.
            Assert.True(baseDatos.AddProducto(new Producto { Codigo = 7790001000015, Nombre = "Mate", Precio = 10, Stock = 1 }));
            // The list overload must also handle a code above the int range.
            Assert.Equal(new long[] { 7790001000015 }, baseDatos.GetProductoByCodigo(new List<long> { 7790001000015 }).Select(producto => producto.Codigo));
        }

        [Fact]
        public void UnCodigoAlternativoEncuentraAlProductoHastaQueSeDesapunta()
        {
            // 555 becomes an alternate code, so looking it up returns the product stored under
            // 7790001.
            Assert.True(baseDatos.ApuntarCodigoProducto(555, yerba));
            Assert.Equal(7790001, baseDatos.GetProductoByCodigo(555).Codigo);
            Assert.Equal(new long[] { 555 }, baseDatos.ListarCodigosApuntanProducto(yerba));

            Assert.True(baseDatos.DesapuntarTodosCodigoProducto(yerba));
            // After unlinking, the alternate code finds nothing, while the main code still does.
            Assert.Null(baseDatos.GetProductoByCodigo(555));
            Assert.Empty(baseDatos.ListarCodigosApuntanProducto(yerba));
            Assert.NotNull(baseDatos.GetProductoByCodigo(7790001));

            // Sin codigos alternativos no hay nada que desapuntar, y eso no es un error.
            Assert.True(baseDatos.DesapuntarTodosCodigoProducto(yerba));
            Assert.NotNull(baseDatos.GetProductoByCodigo(7790001));
        }

        [Fact]
        public void EditarCambiaNombrePrecioYStockYEliminarQuitaProductosYCodigos()
        {
            var azucar = new Producto { Codigo = 7790002, Nombre = "Azucar", Precio = 900, Stock = 3 };
            Assert.True(baseDatos.AddProducto(azucar));
            Assert.True(baseDatos.ApuntarCodigoProducto(556, azucar));

            Assert.True(baseDatos.UpdateProducto(new Producto { Codigo = 7790001, Nombre = "Yerba 1kg", Precio = 1400, Stock = 0.75 }));
            Producto editado = baseDatos.GetProductoByCodigo(7790001);
            Assert.Equal(("Yerba 1kg", 1400.0, 0.75), (editado.Nombre, editado.Precio, editado.Stock));

            // Deleting both products must also remove alternate code 556, which pointed to one of
            // them.
            Assert.True(baseDatos.DeleteProducto(new List<long> { 7790001, 7790002 }));
            Assert.Null(baseDatos.GetProductoByCodigo(7790001));
            Assert.Null(baseDatos.GetProductoByCodigo(7790002));
            Assert.Null(baseDatos.GetProductoByCodigo(556));
        }
    }
}
