/*
 * Table-creation step that runs on a given connection and transaction.
 */
using System.Data.SQLite;

namespace Gestion4.Afip.wsfe.SQLite
{
    public interface ICrearTablaRegistroFEStrategy
    {
        void Crear(SQLiteConnection connection, SQLiteTransaction transaction);
    }
}
