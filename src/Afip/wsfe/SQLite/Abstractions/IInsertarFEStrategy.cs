/*
 * Insert step that receives its connection and transaction from the caller.
 */
using System.Data.SQLite;

namespace Gestion4.Afip.wsfe.SQLite
{
    public interface IInsertarFEStrategy
    {
        void Insertar(SQLiteConnection connection, SQLiteTransaction transaction);
    }
}
