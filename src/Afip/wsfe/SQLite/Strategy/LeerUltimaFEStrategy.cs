/*
 * Adapts ILeerUltimaFE to ILeerFEStrategy so LeerFEService can fetch the highest-Id record. It
 * checks the connection and transaction first, then passes any exception through unchanged.
 */
using System.Data.SQLite;
using ServiceReference2;

namespace Gestion4.Afip.wsfe.SQLite
{
    public class LeerUltimaFEStrategy : ILeerFEStrategy
    {
        private readonly ILeerUltimaFE _leerUltimaFE;

        public LeerUltimaFEStrategy(ILeerUltimaFE leerUltimaFE)
        {
            _leerUltimaFE = leerUltimaFE ?? throw new ArgumentNullException(nameof(leerUltimaFE));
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
                return _leerUltimaFE.Leer(connection, transaction);
            }
            catch
            {
                // Rethrows as-is, so LeerFEService sees the reader's ApplicationException.
                throw;
            }
        }
    }
}
