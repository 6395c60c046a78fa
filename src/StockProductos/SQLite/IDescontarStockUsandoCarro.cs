using System.Data.SQLite;

using Gestion4.RegistrosVentas;

namespace Gestion4.StockProductos.SQLite
{
    /// <summary>
    /// Takes the cart as the sale and runs inside the caller's transaction, so the stock change can
    /// be grouped with saving the sale.
    /// </summary>
    public interface IDescontarStockUsandoCarro
    {
        /// <summary>
        /// Descuenta stock del <see cref="ProductoStore"/> utilizando una venta.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="transaction"></param>
        /// <param name="carro">venta</param>
        void Descontar(SQLiteConnection connection, SQLiteTransaction transaction, Carro carro);
    }
}
