/*
 * Contract to read the latest stored FECAEResponse, as a list, inside a transaction.
 */
using System.Data.SQLite;

using ServiceReference2;

namespace Gestion4.Afip.wsfe.SQLite
{
    public interface ILeerUltimaFE
    {
        List<FECAEResponse> Leer(SQLiteConnection connection, SQLiteTransaction transaction);
    }

}
