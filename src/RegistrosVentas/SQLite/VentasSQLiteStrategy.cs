/*
 * Creates the sales header table and the per-item detail table on a connection and transaction
 * supplied by the caller. Both statements run through one command bound to that transaction, so
 * the tables persist only if the caller commits. IF NOT EXISTS lets CrearTablas run again on an
 * existing database without touching its rows.
 */
using System.Data.SQLite;

namespace Gestion4.RegistrosVentas
{

    public class CrearTablasSQLite : ICrearTablasVentasSQLite
    {
        private readonly SQLiteConnection _connection;
        private readonly SQLiteTransaction _transaction;

        public CrearTablasSQLite(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));

        }

        public void CrearTablas()
        {
            // The open-state check sits outside the try, so a closed connection surfaces as
            // InvalidOperationException rather than being wrapped.
            if (_connection.State != System.Data.ConnectionState.Open)
                throw new InvalidOperationException("La conexión no está abierta");

            try
            {
                using var command = _connection.CreateCommand();
                command.Transaction = _transaction;

                command.CommandText = @"CREATE TABLE IF NOT EXISTS InformacionVentas (
                                                    Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                    Total REAL NOT NULL,
                                                    Fecha DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
                                                )";
                command.ExecuteNonQuery();

                // NumeroTicket links each line to an InformacionVentas Id and defaults to 1 when
                // omitted; the cascade delete takes effect only on connections where SQLite
                // foreign key enforcement is switched on.
                command.CommandText = @"CREATE TABLE IF NOT EXISTS DetalleVentas (
                                                    Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                    NumeroTicket INTEGER NOT NULL DEFAULT 1,
                                                    CodigoProducto TEXT NOT NULL,
                                                    Nombre TEXT NOT NULL,
                                                    Precio REAL NOT NULL,
                                                    Cantidad REAL NOT NULL,
                                                    Total REAL NOT NULL,
                                                    FOREIGN KEY(NumeroTicket) REFERENCES InformacionVentas(Id) ON DELETE CASCADE
                                                )";
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Any SQL failure is rethrown as ApplicationException with the original as inner
                // exception, and the owner of the transaction decides whether to roll back.
                throw new ApplicationException("Error al crear las tablas.", ex);
            }
        }
    }
}
