using System.Data.SQLite;

namespace Gestion4.StockProductos.SQLite
{
    /// <summary>
    /// Estrategia de descuento de stock
    /// </summary>
    public interface IDescontarStockStrategy
    {
        /// <summary>
        /// Runs on the service's connection and transaction, so it commits or fails with them.
        /// </summary>
        void Descontar(SQLiteConnection connection, SQLiteTransaction transaction);
    }
}
