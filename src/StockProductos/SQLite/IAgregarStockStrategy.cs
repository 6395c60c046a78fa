using System.Data.SQLite;

namespace Gestion4.StockProductos.SQLite
{
    /// <summary>
    /// Estrategia de modificación de stock desde un estado a otro.
    /// </summary>
    public interface IAgregarStockStrategy
    {
        /// <summary>
        /// The service supplies the connection and transaction; the strategy decides the stock
        /// change.
        /// </summary>
        void Agregar(SQLiteConnection connection, SQLiteTransaction transaction);
    }
}
