/*
 * Contract to insert an FECAEResponse and its file name inside a caller's transaction.
 */
using System.Data.SQLite;

using ServiceReference2;

namespace Gestion4.Afip.wsfe.SQLite
{
    public interface IInsertarFE
    {
        void Insertar(SQLiteConnection connection, SQLiteTransaction transaction, FECAEResponse fECAEResponse, string nombreArchivo);
    }

}
