/*
 * Opens a new SQLite connection for each call, starts a transaction and hands both to an
 * ILeerFEStrategy. On success it commits and returns the strategy's list. On any exception it
 * rolls back, shows the error through Carteles.Excepcion and returns an empty list, so an error
 * and an empty result both come back as an empty list.
 */
using System.Data.SQLite;
using Gestion4.Herramientas;
using ServiceReference2;

namespace Gestion4.Afip.wsfe.SQLite
{
    public class LeerFEService : ILeerFEService
    {
        private readonly string _connectionString;

        public LeerFEService(string dbPath)
        {
            // A null path throws here, at construction, instead of at first use.
            _connectionString = $"Data Source={dbPath ?? throw new ArgumentNullException(nameof(dbPath))};Version=3;";
        }

        public List<FECAEResponse> Leer(ILeerFEStrategy estrategia)
        {
            estrategia = estrategia ?? throw new ArgumentNullException(nameof(estrategia));

            using (var connection = new SQLiteConnection(_connectionString))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        var lista = estrategia.Leer(connection, transaction);
                        // Commit is called even though the strategy only reads, which ends the
                        // transaction before the connection is closed.
                        transaction.Commit();
                        return lista;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        Carteles.Excepcion("LeerVentaService", "Leer", ex);
                        // Callers never receive an exception from the read; they get an empty list
                        // instead.
                        return new List<FECAEResponse>();
                    }
                    finally
                    {
                        // Closes explicitly before the using blocks dispose the transaction and
                        // connection.
                        if (connection.State != System.Data.ConnectionState.Closed)
                        {
                            connection.Close();
                        }
                    }
                }
            }
        }
    }
}
