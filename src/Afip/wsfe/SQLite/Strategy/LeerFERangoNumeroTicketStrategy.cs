/*
 * Holds a ticket number range and passes it with the caller's connection and transaction to an
 * ILeerFERangoNumeroTicket, so LeerFEService can run a number query through the common
 * ILeerFEStrategy shape. Exceptions pass through unchanged.
 */
using System.Data.SQLite;
using ServiceReference2;

namespace Gestion4.Afip.wsfe.SQLite
{
    public class LeerFERangoNumeroTicketStrategy : ILeerFEStrategy
    {
        private readonly long _numeroTicketInicio;
        private readonly long _numeroTicketFin;
        private readonly ILeerFERangoNumeroTicket _leerFERangoNumeroTicket;

        public LeerFERangoNumeroTicketStrategy(ILeerFERangoNumeroTicket leerFERangoNumeroTicket, long numeroTicketInicio, long numeroTicketFin)
        {
            // Each bound must be at least 1, e.g. 0 throws ArgumentOutOfRangeException. Start not
            // above end is not checked here; the reader checks it only once the transaction is
            // already open.
            _numeroTicketInicio = (numeroTicketInicio >= 1) ? numeroTicketInicio : throw new ArgumentOutOfRangeException(nameof(numeroTicketInicio));
            _numeroTicketFin = (numeroTicketFin >= 1) ? numeroTicketFin : throw new ArgumentOutOfRangeException(nameof(numeroTicketFin));

            // The delegate is checked after the bounds, so a bad bound is reported first even when
            // the delegate is also null.
            _leerFERangoNumeroTicket = leerFERangoNumeroTicket ?? throw new ArgumentNullException(nameof(leerFERangoNumeroTicket));
        }

        public List<FECAEResponse> Leer(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));

            if (connection.State != System.Data.ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                return _leerFERangoNumeroTicket.Leer(connection, transaction, _numeroTicketInicio, _numeroTicketFin);
            }
            catch
            {
                // Rethrows as-is, leaving wrapping to the reader.
                throw;
            }
        }
    }

}
