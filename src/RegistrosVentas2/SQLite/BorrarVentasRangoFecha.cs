/*
 * Deletes sales records from InformacionVentas and DetalleVentas inside a transaction supplied by
 * the caller. The deleter classes check their arguments, bind each command to that transaction and
 * wrap SQL errors in ApplicationException. The strategy classes capture the parameters of one
 * deletion and forward them to an injected deleter. BorrarVentaService opens a connection, begins
 * a transaction, runs one strategy, then commits or rolls back. CrearTablaInformacionVenta creates
 * InformacionVentas the same way, on the caller's connection and transaction.
 */
using System;
using System.Data;
using System.Data.SQLite;
using Gestion4.Herramientas;

namespace Gestion4.RegistrosVentas2.SQLite
{
    public class BorrarVentaRangoFecha : IBorrarVentaRangoFecha
    {
        /// <summary>
        /// Deletes the InformacionVentas rows whose Fecha falls in the range; BETWEEN includes both
        /// ends. The argument checks run before the try and throw unwrapped, so only errors from
        /// the command become ApplicationException.
        /// </summary>
        public void Borrar(SQLiteConnection connection, SQLiteTransaction transaction,DateTime fechaInicio, DateTime fechaFin )
        {
            if (connection == null)
                throw new ArgumentNullException(nameof(connection));

            if (transaction == null)
                throw new ArgumentNullException(nameof(transaction));

            // A start after the end throws, while an equal start and end is allowed.
            fechaInicio = fechaInicio > fechaFin ? throw new ArgumentOutOfRangeException("La fecha de inicio no puede ser mayor que la fecha de fin") : fechaInicio;

            // The caller owns opening, committing and closing, and this method never opens the
            // connection itself.
            if (connection.State != ConnectionState.Open)
                throw new InvalidOperationException("La conexión no está abierta.");

            try
            {
                using (var command = connection.CreateCommand())
                {
                    // Assigning the transaction ties the delete to the caller's unit of work, so
                    // it is undone if the caller rolls back.
                    command.Transaction = transaction;
                    command.CommandText =
                        @"DELETE FROM InformacionVentas WHERE Fecha BETWEEN @FechaInicio AND @FechaFin";

                    command.Parameters.AddWithValue("@FechaInicio", fechaInicio);
                    command.Parameters.AddWithValue("@FechaFin", fechaFin);

                    // The affected row count is discarded, so a range with no sales is not an
                    // error.
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error al BorrarVentaRangoFecha ", e);
            }         
        }
    }

    public class BorrarVentaNumeroTicket : IBorrarVentaNumeroTicket
    {
        /// <summary>
        /// Deletes the InformacionVentas row whose Id equals numeroTicket, so here the ticket
        /// number is matched against that table's key. Numbers below 1 throw before any SQL runs.
        /// </summary>
        public void Borrar(SQLiteConnection connection, SQLiteTransaction transaction, long numeroTicket)
        {
            if (connection == null)
                throw new ArgumentNullException(nameof(connection));

            if (transaction == null)
                throw new ArgumentNullException(nameof(transaction));

            numeroTicket = numeroTicket < 1 ? throw new ArgumentOutOfRangeException("el numero ticket no puede ser menor que 1") : numeroTicket;
    
            if (connection.State != ConnectionState.Open)
                throw new InvalidOperationException("La conexión no está abierta.");

            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText =
                        @"DELETE FROM InformacionVentas WHERE Id = @NumeroTicket";

                    command.Parameters.AddWithValue("@NumeroTicket", numeroTicket);

                    // Deleting zero rows, as for an unknown ticket, is not reported.
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error al BorrarVentaNumeroTicket ", e);
            }
        }
    }

    public class BorrarDetalleVentaNumeroTicket : IBorrarDetalleVentaNumeroTicket
    {
        /// <summary>
        /// Removes every DetalleVentas line with the given NumeroTicket, however many there are.
        /// InformacionVentas is left untouched, so removing the sale's header row as well takes
        /// BorrarVentaNumeroTicket in the same transaction.
        /// </summary>
        public void Borrar(SQLiteConnection connection, SQLiteTransaction transaction, long numeroTicket)
        {
            if (connection == null)
                throw new ArgumentNullException(nameof(connection));

            if (transaction == null)
                throw new ArgumentNullException(nameof(transaction));

            numeroTicket = numeroTicket < 1 ? throw new ArgumentOutOfRangeException("el numero ticket no puede ser menor que 1") : numeroTicket;

            if (connection.State != ConnectionState.Open)
                throw new InvalidOperationException("La conexión no está abierta.");

            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText =
                        @"DELETE FROM DetalleVentas WHERE NumeroTicket = @NumeroTicket";

                    command.Parameters.AddWithValue("@NumeroTicket", numeroTicket);

                    // Deleting zero rows is not an error here either.
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error al BorrarDetalleVentaNumeroTicket ", e);
            }
        }
    }
}
namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Captures a date range at construction and replays it through the injected deleter. A
    /// reversed range is rejected here, before any connection is opened.
    /// </summary>
    public class BorrarVentaRangoFechaStrategy : IBorrarVentaStrategy
    {
        private readonly IBorrarVentaRangoFecha _borrarVentaRangoFecha;
        private readonly DateTime _fechaInicio;
        private readonly DateTime _fechaFin;

        public BorrarVentaRangoFechaStrategy(
            IBorrarVentaRangoFecha borrarVentaRangoFecha,
            DateTime fechaInicio,
            DateTime fechaFin)
        {
            _borrarVentaRangoFecha = borrarVentaRangoFecha ?? throw new ArgumentNullException(nameof(borrarVentaRangoFecha));

            if (fechaInicio > fechaFin)
                throw new ArgumentException("La fecha de inicio no puede ser posterior a la fecha de fin.", nameof(fechaInicio));

            _fechaInicio = fechaInicio;
            _fechaFin = fechaFin;
        }

        public void Borrar(System.Data.SQLite.SQLiteConnection connection, System.Data.SQLite.SQLiteTransaction transaction)
        {
            if (connection == null)
                throw new ArgumentNullException(nameof(connection));

            if (transaction == null)
                throw new ArgumentNullException(nameof(transaction));

            if (connection.State != System.Data.ConnectionState.Open)
                throw new InvalidOperationException("La conexión no está abierta.");

            try
            {
                _borrarVentaRangoFecha.Borrar(connection, transaction, _fechaInicio, _fechaFin);
            }
            catch
            {
                // A bare throw rethrows the original exception with its stack trace, so the
                // service receives the deleter's exception unchanged.
                throw;
            }
        }
    }

    /// <summary>
    /// Holds one ticket number, at least 1 and checked at construction, and forwards it to the
    /// injected ticket deleter on the caller's connection and transaction.
    /// </summary>
    public class BorrarVentaNumeroTicketStrategy : IBorrarVentaStrategy
    {
        private readonly long _numeroTicket;

        private readonly IBorrarVentaNumeroTicket _borrarVentaNumeroTicket;


        public BorrarVentaNumeroTicketStrategy(
            IBorrarVentaNumeroTicket borrarVentaNumeroTicket,

            long numeroTicket)
        {
            _borrarVentaNumeroTicket = borrarVentaNumeroTicket ?? throw new ArgumentNullException(nameof(borrarVentaNumeroTicket));

            // Zero or negative numbers throw ArgumentOutOfRangeException naming the parameter.
            _numeroTicket = numeroTicket >= 1 ? numeroTicket : throw new ArgumentOutOfRangeException(nameof(numeroTicket));
        }

        public void Borrar(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            if (connection == null)
                throw new ArgumentNullException(nameof(connection));

            if (transaction == null)
                throw new ArgumentNullException(nameof(transaction));

            if (connection.State != System.Data.ConnectionState.Open)
                throw new InvalidOperationException("La conexión no está abierta.");

            try
            {
                _borrarVentaNumeroTicket.Borrar(connection, transaction, _numeroTicket);
            }
            catch
            {
                throw;
            }
        }
    }
}

namespace Gestion4.RegistrosVentas2.SQLite
{
   

    /// <summary>
    /// Runs one deletion strategy as a complete transaction. It returns true after commit, and
    /// false after rollback when the strategy throws. A null strategy or a failure to open the
    /// connection throws out of the method, since both happen before the try.
    /// </summary>
    public class BorrarVentaService : IBorrarVentaService
    {
        private readonly string _connectionString;

        public BorrarVentaService(string dbPath)
        {
            if (dbPath == null)
                throw new ArgumentNullException(nameof(dbPath));

            _connectionString = $"Data Source={dbPath};Version=3;";
        }

        public bool Borrar(IBorrarVentaStrategy estrategia)
        {
            if (estrategia == null)
                throw new ArgumentNullException(nameof(estrategia));

            using var connection = new SQLiteConnection(_connectionString);
            connection.Open();

            using var transaction = connection.BeginTransaction();

            try
            {
                // The commit happens only after the strategy returns, so its statements succeed or
                // are rolled back together.
                estrategia.Borrar(connection, transaction);

                transaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                // Unlike the RegistrosVentasDB calls, this passes the whole exception object to
                // Carteles.Excepcion instead of its message.
                Carteles.Excepcion("Guardar","GuardarVentaSQLiteService", ex);
                return false;
            }
            finally
            {
                // Runs on both the success and failure paths, after the return value has been
                // chosen; the using declaration then disposes the connection.
                connection.Close();
            }
        }
    }
}

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Creates InformacionVentas, with an auto-numbered Id, a Total and a Fecha that defaults to
    /// the current timestamp, on the caller's connection and transaction. IF NOT EXISTS makes
    /// repeat calls harmless. Any failure, including a NullReferenceException from a null
    /// connection, surfaces as ApplicationException.
    /// </summary>
    public class CrearTablaInformacionVenta : ICrearTablaInformacionVenta
    {
        

        public void Crear(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText =
                        @"CREATE TABLE IF NOT EXISTS InformacionVentas (
                                Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                Total REAL NOT NULL,
                                Fecha DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
                            )";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error al CrearTablaInformacionVenta", e);
            }
        }

    }
}
