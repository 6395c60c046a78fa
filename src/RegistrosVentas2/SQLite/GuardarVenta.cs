/*
 * Saves a sale held in a Carro inside one SQLite transaction. GuardarVentaService opens a
 * connection and transaction and calls the strategy. The strategy first inserts the sale header
 * and gets back its ticket number, then inserts the detail rows with that number, all on the same
 * transaction. On success the ticket number is returned after commit. On any exception inside the
 * try, the transaction is rolled back, the error goes to Carteles.Excepcion and the result is
 * null.
 */
using Gestion4.Herramientas;
using Gestion4.RegistrosVentas;
using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Inserta Total y Fecha en InformacionVentas con <see cref="GuardarInformacionVentaSQLite"/>;
    /// el Id nuevo es el número de ticket.
    /// </summary>
    public class GuardarInformacionVenta : IGuardarInformacionVenta
    {
        public long Guardar(SQLiteConnection connection, SQLiteTransaction transaction, Carro carro)
        {
            return new GuardarInformacionVentaSQLite(connection, transaction).Guardar(carro);
        }
    }

    /// <summary>
    /// Inserta una fila de DetalleVentas por producto con <see cref="GuardarDetalleVentaSQLite"/>.
    /// </summary>
    public class GuardarDetalleVenta : IGuardarDetalleVenta
    {
        public void Guardar(SQLiteConnection connection, SQLiteTransaction transaction, Carro carro, long numeroTicket)
        {
            // The ticket number comes from GuardarInformacionVenta.Guardar and links every detail
            // row to its header row.
            new GuardarDetalleVentaSQLite(connection, transaction).Guardar(carro, (int)numeroTicket);
        }
    }

    public class GuardarVentaStrategy : IGuardarVentaStrategy
    {
        private readonly IGuardarInformacionVenta _guardarInformacionVenta;
        private readonly IGuardarDetalleVenta _guardarDetalleVenta;
        /// <summary>
        /// The cart is fixed at construction, so each strategy instance is bound to a single sale.
        /// </summary>
        private readonly Carro _carro;

        public GuardarVentaStrategy(IGuardarInformacionVenta guardarInformacionVenta, IGuardarDetalleVenta guardarDetalleVenta, Carro carro)
        {
            _guardarInformacionVenta = guardarInformacionVenta ?? throw new ArgumentNullException(nameof(guardarInformacionVenta));
            _guardarDetalleVenta = guardarDetalleVenta ?? throw new ArgumentNullException(nameof(guardarDetalleVenta));
            _carro = carro ?? throw new ArgumentNullException(nameof(carro));
        }

        public long Guardar(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));

            if (connection.State != System.Data.ConnectionState.Open)
                throw new InvalidOperationException("La conexión no está abierta.");

            // The header must be saved first, because its returned Id is the ticket number the
            // detail rows need.
            long numeroTicket = _guardarInformacionVenta.Guardar(connection, transaction, _carro);
            _guardarDetalleVenta.Guardar(connection, transaction, _carro, numeroTicket);
            return numeroTicket;
        }
    }

    public class GuardarVentaService : IGuardarVentaService
    {
        private readonly string _connectionString;

        public GuardarVentaService(string dbPath)
        {
            _connectionString = $"Data Source={dbPath ?? throw new ArgumentNullException(nameof(dbPath))};Version=3;";
        }

        /// <summary>
        /// Returns null instead of throwing when saving fails, so callers test HasValue. A null
        /// strategy still throws, and so do errors from opening the connection, since both happen
        /// before the try.
        /// </summary>
        public long? Guardar(IGuardarVentaStrategy estrategia)
        {
            estrategia = estrategia ?? throw new ArgumentNullException(nameof(estrategia));

            using var connection = new SQLiteConnection(_connectionString);
            connection.Open();

            using var transaction = connection.BeginTransaction();
            try
            {
                long numeroTicket = estrategia.Guardar(connection, transaction);
                transaction.Commit();
                return numeroTicket;
            }
            catch (Exception ex)
            {
                // Rollback removes the header row if the detail insert failed after it, so no
                // ticket is left without its details.
                transaction.Rollback();
                Carteles.Excepcion(nameof(GuardarVentaService), nameof(Guardar), ex);
                return null;
            }
        }
    }

    public class GuardarVentaFactory
    {
        public IGuardarVentaStrategy PorDefecto(Carro carro)
        {
            // Default wiring: header saver, detail saver and the cart to save.
            return new GuardarVentaStrategy(new GuardarInformacionVenta(), new GuardarDetalleVenta(), carro);
        }
    }
}
