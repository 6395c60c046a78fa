/*
 * Runs an insert strategy in its own SQLite connection and transaction, committing on success and
 * rolling back on any exception. Failures are reported as false and the exception is not rethrown.
 */
using System;
using System.Data.SQLite;


namespace Gestion4.Afip.wsfe.SQLite
{
    public class InsertarFEService : IInsertarFEService
    {
        private readonly string _connectionString;

        public InsertarFEService(string dbPath)
        {
            // A null dbPath throws at construction; the connection string is built once and reused
            // for every call.
            _connectionString = $"Data Source={dbPath ?? throw new ArgumentNullException(nameof(dbPath))};Version=3;";
        }

        public bool Insertar(IInsertarFEStrategy estrategia)
        {
            estrategia = estrategia ?? throw new ArgumentNullException(nameof(estrategia));

            using (var connection = new SQLiteConnection(_connectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // The strategy gets the open connection and the new transaction, and its
                        // rows become permanent only on the Commit that follows.
                        estrategia.Insertar(connection, transaction);
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Rollback undoes everything the strategy wrote; the exception then goes
                        // to Carteles.Excepcion and the call returns false.
                        transaction.Rollback();
                        Gestion4.Herramientas.Carteles.Excepcion("Guardar", "GuardarVentaSQLiteService", ex);
                        return false;
                    }
                    finally
                    {
                        // Runs after either return, so the connection is closed before the using
                        // blocks dispose the transaction and the connection.
                        connection.Close();
                    }
                }
            }
        }
    }
}
