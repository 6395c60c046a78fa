/*
 * One read query, run on an open connection and transaction from its caller.
 */
using ServiceReference2;
using System.Data.SQLite;

namespace Gestion4.Afip.wsfe.SQLite
{
    public interface ILeerFEStrategy
    {
        List<FECAEResponse> Leer(SQLiteConnection connection, SQLiteTransaction transaction);
    }
}
