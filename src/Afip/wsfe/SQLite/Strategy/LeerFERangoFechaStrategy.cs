/*
 * Holds a checked date range and passes it with the caller's connection and transaction to an
 * ILeerFERangoFecha, so LeerFEService can run a date query through the common ILeerFEStrategy
 * shape. Any exception passes through unchanged, so the service can roll back and report it.
 */
using System.Data.SQLite;
using ServiceReference2;

namespace Gestion4.Afip.wsfe.SQLite
{
    public class LeerFERangoFechaStrategy : ILeerFEStrategy
    {
        private readonly DateTime _fechaInicio;
        private readonly DateTime _fechaFin;

        private readonly ILeerFERangoFecha _leerFERangoFecha;

        public LeerFERangoFechaStrategy(ILeerFERangoFecha leerFERangoFecha, DateTime fechaInicio, DateTime fechaFin)
        {
            _leerFERangoFecha = leerFERangoFecha ?? throw new ArgumentNullException(nameof(leerFERangoFecha));

            // The same rule as in the reader, but it fails when the strategy is built, before any
            // connection is opened; equal dates pass.
            if (fechaInicio > fechaFin)
            {
                throw new ArgumentException("La fecha de inicio no puede ser posterior a la fecha de fin.", nameof(fechaInicio));
            }

            _fechaInicio = fechaInicio ;
            _fechaFin = fechaFin;
        }

        public List<FECAEResponse> Leer(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));

            // The reader repeats this check; doing it here fails before the delegate is called.
            if (connection.State != System.Data.ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                return _leerFERangoFecha.Leer(connection, transaction, _fechaInicio, _fechaFin);
            }
            catch
            {
                // Rethrows as-is, keeping the stack trace and leaving wrapping to the reader.
                throw;
            }
        }
  
    }
}
