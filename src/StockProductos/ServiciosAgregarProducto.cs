/*
 * Adds stock from a Carro in the same way stock is discounted. AgregarStockService owns the
 * connection and transaction, and AgregarStockUsandoCarroStrategy holds the cart and passes it
 * with that transaction to IAgregarStockUsandoCarro. Either every change the strategy makes is
 * committed or all of them are rolled back.
 */
using Gestion4.Caja;
using Gestion4.Herramientas;
using Gestion4.RegistrosVentas;
using System.Data.SQLite;

namespace Gestion4.StockProductos.SQLite
{
    /// <summary>
    /// Binds a cart to an adder so the service only has to supply the connection and transaction.
    /// </summary>
    public class AgregarStockUsandoCarroStrategy : IAgregarStockStrategy
    {
        private readonly IAgregarStockUsandoCarro _agregarStockUsandoCarro;
        private readonly Carro _carro;

        public AgregarStockUsandoCarroStrategy(IAgregarStockUsandoCarro agregarStockUsandoCarro, Carro carro)
        {
            _agregarStockUsandoCarro = agregarStockUsandoCarro ?? throw new ArgumentNullException(nameof(agregarStockUsandoCarro));
            _carro = carro ?? throw new ArgumentNullException(nameof(carro));
        }

        public void Agregar(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));

            if (connection.State != System.Data.ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                _agregarStockUsandoCarro.Agregar(connection, transaction, _carro);
            }
            catch
            {
                // Relanza la excepción para que el servicio maneje el rollback
                throw;
            }
        }
    }

    public class AgregarStockService : IAgregarStockService
    {
        private readonly string _connectionString;

        public AgregarStockService(string dbPath)
        {
            _connectionString = $"Data Source={dbPath ?? throw new ArgumentNullException(nameof(dbPath))};Version=3;";
        }

        /// <summary>
        /// Opens a new connection per call and runs the strategy inside one transaction. It returns
        /// true after the commit, and false after rolling back and reporting any exception,
        /// including one from Commit. A null strategy, or a database that cannot be opened, throws
        /// instead.
        /// </summary>
        public bool Agregar(IAgregarStockStrategy estrategia)
        {
            estrategia = estrategia ?? throw new ArgumentNullException(nameof(estrategia));

            using var connection = new SQLiteConnection(_connectionString);
            connection.Open();

            using var transaction = connection.BeginTransaction();
            try
            {
                estrategia.Agregar(connection, transaction);
                transaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                Carteles.Excepcion("Agregar", "AgregarStockService", ex);
                return false;
            }
            finally
            {
                connection.Close();
            }
        }
    }

}
