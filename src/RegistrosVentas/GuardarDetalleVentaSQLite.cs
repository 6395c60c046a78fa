/*
 * Inserts one DetalleVentas row per cart product, each tagged with a ticket number from the
 * caller. It uses a connection and transaction that the caller opened and must commit or roll
 * back.
 */
using System;
using System.Data.SQLite;

namespace Gestion4.RegistrosVentas
{
    public class GuardarDetalleVentaSQLite : IGuardarDetalleVentaSQLite
    {
        private readonly SQLiteConnection _connection;
        private readonly SQLiteTransaction _transaction;

        public GuardarDetalleVentaSQLite(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));
        }

        /// <summary>
        /// The open-connection check is outside the try, so it surfaces as
        /// InvalidOperationException rather than ApplicationException. An empty cart inserts
        /// nothing. If the third product fails, the first two inserts stay pending in the
        /// transaction until the caller commits or rolls back. Each product gets a new command so
        /// its parameters never mix with the previous row's.
        /// </summary>
        public void Guardar(Carro carro, int numeroTicket)
        {
            if (_connection.State != System.Data.ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                foreach (var producto in carro.Productos)
                {
                    using (var command = _connection.CreateCommand())
                    {
                        command.Transaction = _transaction;
                        command.CommandText = "INSERT INTO DetalleVentas (NumeroTicket, CodigoProducto, Nombre, Precio, Cantidad, Total) VALUES (@NumeroTicket, @CodigoProducto, @Nombre, @Precio, @Cantidad, @Total)";
                        command.Parameters.AddWithValue("@NumeroTicket", numeroTicket);
                        command.Parameters.AddWithValue("@CodigoProducto", producto.Codigo);
                        command.Parameters.AddWithValue("@Nombre", producto.Nombre);
                        command.Parameters.AddWithValue("@Precio", producto.Precio);
                        command.Parameters.AddWithValue("@Cantidad", producto.Cantidad);
                        command.Parameters.AddWithValue("@Total", producto.Total);

                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error al guardarDetalleVenta ", ex);
            }
        }
    }
}
