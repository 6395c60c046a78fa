/*
 * Creates the sales tables inside one SQLite transaction. CrearTablasVentaService opens a
 * connection from the database path, starts a transaction and hands both to a strategy. The
 * strategy runs its information-table creator and then its detail-table creator on that same
 * connection and transaction. CrearTablasVentaFactory wires the default pair. Any exception rolls
 * the transaction back, goes to Carteles.Excepcion and becomes false.
 */
using Gestion4.Herramientas;
using Gestion4.RegistrosVentas;
using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    public class CrearTablaDetalleVenta : ICrearTablaDetalleVenta
    {
        /// <summary>
        /// Usa el esquema de DetalleVentas de <see cref="CrearTablasSQLite"/>.
        /// </summary>
        public void Crear(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            // The connection and transaction passed in by the strategy go straight to
            // CrearTablasSQLite rather than a new connection being opened here.
            new CrearTablasSQLite(connection, transaction).CrearTablas();
        }
    }

    public class CrearTablasVentaStrategy : ICrearTablasVentaStrategy
    {
        private readonly ICrearTablaInformacionVenta _crearTablaInformacionVenta;
        private readonly ICrearTablaDetalleVenta _crearTablaDetalleVenta;

        public CrearTablasVentaStrategy(ICrearTablaInformacionVenta crearTablaInformacionVenta, ICrearTablaDetalleVenta crearTablaDetalleVenta)
        {
            _crearTablaInformacionVenta = crearTablaInformacionVenta ?? throw new ArgumentNullException(nameof(crearTablaInformacionVenta));
            _crearTablaDetalleVenta = crearTablaDetalleVenta ?? throw new ArgumentNullException(nameof(crearTablaDetalleVenta));
        }

        public void Crear(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));

            // Through CrearTablasVentaService the connection is already open, so this check only
            // matters for direct callers; it runs before either creator touches the database.
            if (connection.State != System.Data.ConnectionState.Open)
                throw new InvalidOperationException("La conexión no está abierta.");

            // The information table comes first, then the detail table. Both share the
            // transaction, so a failure in the second also undoes the first once the caller rolls
            // back.
            _crearTablaInformacionVenta.Crear(connection, transaction);
            _crearTablaDetalleVenta.Crear(connection, transaction);
        }
    }

    public class CrearTablasVentaService : ICrearTablasVentaService
    {
        private readonly string _connectionString;

        public CrearTablasVentaService(string dbPath)
        {
            // The path "ventas.db" gives "Data Source=ventas.db;Version=3;". A null path throws
            // here, at construction, not later in Crear.
            _connectionString = $"Data Source={dbPath ?? throw new ArgumentNullException(nameof(dbPath))};Version=3;";
        }

        public bool Crear(ICrearTablasVentaStrategy estrategia)
        {
            estrategia = estrategia ?? throw new ArgumentNullException(nameof(estrategia));

            using var connection = new SQLiteConnection(_connectionString);
            // A failure to open the connection or begin the transaction happens outside the try,
            // so it propagates instead of returning false.
            connection.Open();

            using var transaction = connection.BeginTransaction();
            try
            {
                estrategia.Crear(connection, transaction);
                transaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // Rollback discards anything the strategy created before the failure. The
                // exception is reported through Carteles rather than rethrown, so callers only see
                // false.
                transaction.Rollback();
                Carteles.Excepcion(nameof(CrearTablasVentaService), nameof(Crear), ex);
                return false;
            }
        }
    }

    public class CrearTablasVentaFactory
    {
        public ICrearTablasVentaStrategy PorDefecto()
        {
            return new CrearTablasVentaStrategy(new CrearTablaInformacionVenta(), new CrearTablaDetalleVenta());
        }
    }
}
