/*
 * Lowers product stock from the contents of a Carro, and can also raise it, inside a single SQLite
 * transaction. DescontarStockService opens the connection, starts the transaction and hands both
 * to an IDescontarStockStrategy. The strategies delegate to IDescontarStockUsandoCarro or
 * IAgregarStockUsandoCarro, which run UPDATE statements on that same transaction. The service
 * commits only if the whole strategy finishes and otherwise rolls back, so a cart is applied
 * entirely or not at all.
 */
using Gestion4.Caja;
using Gestion4.Herramientas;
using Gestion4.RegistrosVentas;
using System.Data.SQLite;

namespace Gestion4.StockProductos.SQLite

{
    /// <summary>
    /// Runs one UPDATE per cart line against Productos on the caller's transaction; it never opens,
    /// commits or closes anything itself.
    /// </summary>
    public class DescontarStockUsandoCarro : IDescontarStockUsandoCarro
    {
        public void Descontar(SQLiteConnection connection, SQLiteTransaction transaction, Carro carro)
        {
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));
            carro = carro ?? throw new ArgumentNullException(nameof(carro));

            if (connection.State != System.Data.ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                using var command = connection.CreateCommand();
                command.Transaction = transaction;

                // Lines with Codigo 0 are skipped. A code absent from Productos updates zero rows
                // without error, and a code repeated across lines is subtracted once per line.
                // Nothing stops Stock from going below zero: stock 3 with Cantidad 5 leaves -2.
                foreach (var producto in carro.Productos)
                {
                    if (producto.Codigo != 0)
                    {
                        command.CommandText = @"UPDATE Productos 
                                            SET Stock = Stock - @Cantidad WHERE Codigo = @CodigoProducto";
                        // The command is reused across iterations, so the previous line's
                        // parameters are cleared before the next ones are bound.
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@Cantidad", producto.Cantidad);
                        command.Parameters.AddWithValue("@CodigoProducto", producto.Codigo);
                        
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // The wrapped exception keeps the failing cause as its inner exception; rollback
                // is left to the service that owns the transaction.
                throw new ApplicationException($"Error al DescontarStock ", ex);
            }
        }
    }

    /// <summary>
    /// Captures the cart at construction so the service can call Descontar with only the connection
    /// and transaction.
    /// </summary>
    public class DescontarStockUsandoCarroStrategy : IDescontarStockStrategy
    {
        private readonly IDescontarStockUsandoCarro _descontarStockUsandoCarro;
        private readonly Carro _carro;

        public DescontarStockUsandoCarroStrategy(IDescontarStockUsandoCarro descontarStockUsandoCarro, Carro carro)
        {
            _descontarStockUsandoCarro = descontarStockUsandoCarro ?? throw new ArgumentNullException(nameof(descontarStockUsandoCarro));
            _carro = carro ?? throw new ArgumentNullException(nameof(carro));
        }

        public void Descontar(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));

            if (connection.State != System.Data.ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                _descontarStockUsandoCarro.Descontar(connection, transaction, _carro);
            }
            catch
            {
                // A bare throw keeps the original stack trace for the service's rollback handler.
                throw;
            }
        }
    }

    /// <summary>
    /// Applies two carts in one transaction: stock is first added back for _carroAgregar, then
    /// taken away for _carroDescontar.
    /// </summary>
    public class DescontarYAgregarStockUsandoCarroStrategy : IDescontarStockStrategy
    {
        private readonly IDescontarStockUsandoCarro _descontarStockUsandoCarro;
        private readonly IAgregarStockUsandoCarro _agregarStockUsandoCarro;
        private readonly Carro _carroAgregar;
        private readonly Carro _carroDescontar;

        public DescontarYAgregarStockUsandoCarroStrategy(
            IDescontarStockUsandoCarro descontarStockUsandoCarro,
            IAgregarStockUsandoCarro agregarStockUsandoCarro,
            Carro carroAgregar,
            Carro carroDescontar)
        {
            _descontarStockUsandoCarro = descontarStockUsandoCarro ?? throw new ArgumentNullException(nameof(descontarStockUsandoCarro));
            _agregarStockUsandoCarro = agregarStockUsandoCarro ?? throw new ArgumentNullException(nameof(agregarStockUsandoCarro));
            _carroAgregar = carroAgregar ?? throw new ArgumentNullException(nameof(carroAgregar));
            _carroDescontar = carroDescontar ?? throw new ArgumentNullException(nameof(carroDescontar));
        }

        public void Descontar(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));

            if (connection.State != System.Data.ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                _agregarStockUsandoCarro.Agregar(connection, transaction, _carroAgregar);
                // If this subtraction fails after the addition succeeded, the exception still
                // reaches the service, whose rollback also undoes the addition.
                _descontarStockUsandoCarro.Descontar(connection, transaction, _carroDescontar);
            }
            catch
            {
                throw;
            }
        }
    }

    public class DescontarStockService : IDescontarStockService
    {
        private readonly string _connectionString;

        public DescontarStockService(string dbPath)
        {
            _connectionString = $"Data Source={dbPath ?? throw new ArgumentNullException(nameof(dbPath))};Version=3;";
        }

        /// <summary>
        /// Returns true after a successful commit and false after any failure inside the try,
        /// including one thrown by Commit itself; that exception goes to Carteles.Excepcion and is
        /// not rethrown. A null strategy, or a database that cannot be opened, throws instead of
        /// returning false.
        /// </summary>
        public bool Descontar(IDescontarStockStrategy estrategia)
        {
            estrategia = estrategia ?? throw new ArgumentNullException(nameof(estrategia));

            using var connection = new SQLiteConnection(_connectionString);
            connection.Open();

            using var transaction = connection.BeginTransaction();
            try
            {
                estrategia.Descontar(connection, transaction);
                transaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                Carteles.Excepcion("Guardar", "GuardarVentaSQLiteService", ex);
                return false;
            }
            finally
            {
                // Close runs on both outcomes, before the using declarations dispose the
                // transaction and connection.
                connection.Close();
            }
        }
    }
}
