/*
 * Contract to read stored FECAEResponse records for a ticket number range inside a caller's
 * transaction.
 */
using System.Data.SQLite;

using ServiceReference2;

namespace Gestion4.Afip.wsfe.SQLite
{
    public interface ILeerFERangoNumeroTicket
    {
        List<FECAEResponse> Leer(SQLiteConnection connection, SQLiteTransaction transaction, long numeroTicketInicio, long numeroTicketFin);
    }

}
