/*
 * Contract to update record id from an FECAEResponse and file name inside a caller's transaction.
 */
using System.Data.SQLite;

using ServiceReference2;

namespace Gestion4.Afip.wsfe.SQLite
{
    public interface IActualizarFE
    {
        void Actualizar(SQLiteConnection connection, SQLiteTransaction transaction, FECAEResponse fECAEResponse, string nombreArchivo, int id);
    }

}
