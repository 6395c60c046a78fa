/*
 * Modification step run on a caller-supplied SQLite connection and transaction.
 */
using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    public interface IModificarVentaStrategy
    {
        void Modificar(SQLiteConnection connection, SQLiteTransaction transaction);
    }
}
