/*
 * Adds stock from a Carro's contents, using the caller's SQLite connection and transaction.
 */
using System.Data.SQLite;

using Gestion4.RegistrosVentas;

namespace Gestion4.StockProductos.SQLite
{
    public interface IAgregarStockUsandoCarro
    {
        void Agregar(SQLiteConnection connection, SQLiteTransaction transaction, Carro carro);
    }
}
