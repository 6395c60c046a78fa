/*
 * Creates the record table inside a caller-supplied connection and transaction.
 */
using System.Data.SQLite;

namespace Gestion4.Afip.wsfe.SQLite
{
    public interface ICrearTablaRegistroFE
    {
        void Crear(SQLiteConnection connection, SQLiteTransaction transaction);
    }
}
