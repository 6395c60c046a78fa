/*
 * Creates the FacturasElectronicas table in one of two layouts and runs that creation in its own
 * committed transaction. CrearTablaRegistroFE and CrearTablaRegistroFEV2 implement
 * ICrearTablaRegistroFE with different column sets. CrearTablaRegistroFEStrategy wraps either one,
 * checking the connection and transaction first. CrearTablaRegistroFEService opens a connection
 * from a file path, begins a transaction, calls the strategy, then commits, or rolls back and
 * returns false. Because of IF NOT EXISTS, whichever layout is created first stays, and the
 * matching Actualizar class must be used with it.
 */
using System;
using System.Data.SQLite;

namespace Gestion4.Afip.wsfe.SQLite
{
    /// <summary>
    /// First layout, matching the columns written by ActualizarFE. Does no argument or state checks
    /// itself and relies on the caller to pass an open connection.
    /// </summary>
    public class CrearTablaRegistroFE: ICrearTablaRegistroFE
    {
        public void Crear(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    // IF NOT EXISTS makes repeated calls harmless: an existing table, whatever its
                    // columns, is left unchanged, so this never upgrades a table to another
                    // layout. Every column but Id defaults to NULL, so a freshly inserted row
                    // holds only its key until an update fills it.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS FacturasElectronicas (
                                                Id INTEGER PRIMARY KEY AUTOINCREMENT,

                                                PuntoDeVenta INTEGER DEFAULT NULL,
                                                FechaProceso DATETIME DEFAULT NULL,
                                                ResultadoCabeza TEXT DEFAULT NULL,
                                                CantidadDeRegistros INTEGER DEFAULT NULL,
                                                TipoComprobante INTEGER DEFAULT NULL,
                                                CuitEmisor INTEGER DEFAULT NULL,
                                                Reproceso TEXT DEFAULT NULL,

                                                TipoDocumentoCliente INTEGER DEFAULT NULL,
                                                NumeroDocumentoCliente INTEGER DEFAULT NULL,
                                                ResultadoDetalle Text DEFAULT NULL,
                                                CAE Text DEFAULT NULL,
                                                FechaVencimientoCAE DATETIME DEFAULT NULL,
                                                ComprobanteDesde INTEGER DEFAULT NULL,
                                                ComprobanteHasta INTEGER DEFAULT NULL,
                                                FechaComprobante DATETIME DEFAULT NULL,

                                                ArchivoDetalleCrudo Text DEFAULT NULL
                                               
                                            )";

                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error al CrearTablaRegistroFE", ex);
            }
        }
    }

    /// <summary>
    /// Second layout, matching ActualizarFEV2. It replaces ArchivoDetalleCrudo with
    /// ArchivoDetalleCrudoCAE and adds Concepto, amounts, currency, issuer, client and ticket
    /// columns.
    /// </summary>
    public class CrearTablaRegistroFEV2: ICrearTablaRegistroFE
    {
        public void Crear(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    // Same IF NOT EXISTS rule: if a first-layout table already exists, this
                    // statement succeeds but adds none of the V2 columns.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS FacturasElectronicas (
                                                Id INTEGER PRIMARY KEY AUTOINCREMENT,

                                                PuntoDeVenta INTEGER DEFAULT NULL,
                                                FechaProceso DATETIME DEFAULT NULL,
                                                ResultadoCabeza TEXT DEFAULT NULL,
                                                CantidadDeRegistros INTEGER DEFAULT NULL,
                                                TipoComprobante INTEGER DEFAULT NULL,
                                                CuitEmisor INTEGER DEFAULT NULL,
                                                Reproceso TEXT DEFAULT NULL,

                                                TipoDocumentoCliente INTEGER DEFAULT NULL,
                                                NumeroDocumentoCliente INTEGER DEFAULT NULL,
                                                ResultadoDetalle TEXT DEFAULT NULL,
                                                CAE TEXT DEFAULT NULL,
                                                FechaVencimientoCAE DATETIME DEFAULT NULL,
                                                ComprobanteDesde INTEGER DEFAULT NULL,
                                                ComprobanteHasta INTEGER DEFAULT NULL,
                                                FechaComprobante DATETIME DEFAULT NULL,
                                                Concepto INTEGER DEFAULT NULL,

                                                ArchivoDetalleCrudoCAE Text DEFAULT NULL,

                                                ImpTotal REAL DEFAULT NULL,
                                                ImpTotConc REAL DEFAULT NULL,
                                                ImpNeto REAL DEFAULT NULL,
                                                ImpIVA REAL DEFAULT NULL,
                                                ImpTrib REAL DEFAULT NULL,
                                                MonId TEXT DEFAULT NULL,
                                                MonCotiz REAL DEFAULT NULL, 

                                                FEEmisorCondicion TEXT DEFAULT NULL,
                                                FEEmisorNombre TEXT DEFAULT NULL,
                                                FEEmisorDireccion TEXT DEFAULT NULL,
                                                FEEMisorLocalidad TEXT DEFAULT NULL,
                                                FEEMisorTelefono TEXT DEFAULT NULL,
                                                FEEmisorIIBB TEXT DEFAULT NULL,
                                                FEEmisorInicioActividades TEXT DEFAULT NULL,

                                                FEClienteCondicion TEXT DEFAULT NULL,
                                                FEClienteNombre TEXT DEFAULT NULL,
                                                FEClienteNumeroTelefono TEXT DEFAULT NULL,
                                                FEClienteDomicilio TEXT DEFAULT NULL,

                                                FEVentaReferenciaTicket INTEGER DEFAULT NULL
                                               
                                            )";

                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error al CrearTablaRegistroFE", ex);
            }
        }
    }

    /// <summary>
    /// Adds connection and transaction checks in front of whichever ICrearTablaRegistroFE it was
    /// built with, so the creator classes can stay free of guards.
    /// </summary>
    public class CrearTablaRegistroFEStrategy : ICrearTablaRegistroFEStrategy
    {
        private readonly ICrearTablaRegistroFE _crearTablaRegistroFE;

        public CrearTablaRegistroFEStrategy(ICrearTablaRegistroFE crearTablaRegistroFE)
        {
            // A null creator is refused when the object is built, so Crear never meets a null
            // delegate.
            _crearTablaRegistroFE = crearTablaRegistroFE ?? throw new ArgumentException(nameof(crearTablaRegistroFE));
        }

        /// <summary>
        /// Guards run first; the wrapped creator then runs in the caller's transaction, and any
        /// exception it throws passes through unchanged.
        /// </summary>
        public void Crear(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));

            if (connection.State != System.Data.ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                _crearTablaRegistroFE.Crear(connection, transaction);
            }
            catch
            {
                throw;
            };
        }
    }

    /// <summary>
    /// Owns the whole creation run: it builds its own connection from a database file path, so
    /// callers pass a strategy, not a connection.
    /// </summary>
    public class CrearTablaRegistroFEService : ICrearTablaRegistroFEService
    {
        private readonly string _connectionString;

        public CrearTablaRegistroFEService(string dbPath)
        {
            if (dbPath == null) throw new ArgumentNullException(nameof(dbPath));

            // Turns the path into a System.Data.SQLite connection string, for example "ventas.db"
            // becomes "Data Source=ventas.db;Version=3;". Null is refused; an empty path is not
            // checked here.
            _connectionString = $"Data Source={dbPath};Version=3;";
        }

        /// <summary>
        /// Returns true after a commit and false after a rollback. Errors in the strategy or the
        /// commit are caught and passed to Herramientas.Carteles.Excepcion, not thrown.
        /// </summary>
        public bool Crear(ICrearTablaRegistroFEStrategy estrategia)
        {
            _= estrategia ?? throw new ArgumentNullException(nameof(estrategia));

            using (var connection = new SQLiteConnection(_connectionString))
            {
                // Opening the connection and beginning the transaction sit outside the try, so
                // failures there propagate as exceptions instead of returning false.
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // The strategy checks that the connection is open and the transaction
                        // non-null, then creates the table within this transaction.
                        estrategia.Crear(connection, transaction);

                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Undoes anything the strategy ran before the failure, so a partial
                        // creation is not kept.
                        transaction.Rollback();
                        Herramientas.Carteles.Excepcion("Guardar", "GuardarVentaSQLiteService", ex);
                        return false;
                    }
                    finally
                    {
                        // Runs after the return value is chosen, either after Commit or after
                        // Rollback. The using blocks then dispose the transaction and the
                        // connection.
                        connection.Close();
                    }

                }
            }

        }
    }
}
