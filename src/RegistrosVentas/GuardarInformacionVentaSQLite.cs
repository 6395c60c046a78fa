/*
 * Inserts a sale's header row into InformacionVentas, inside a caller-owned transaction, and
 * returns the id SQLite assigned.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace Gestion4.RegistrosVentas
{
    public class GuardarInformacionVentaSQLite : IGuardarInformacionVentaSQLite
    {
        private readonly SQLiteConnection _connection;
        private readonly SQLiteTransaction _transaction;

        public GuardarInformacionVentaSQLite(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));
        }

        public int Guardar(Carro carro)
        {
            if (_connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                using (var command = _connection.CreateCommand())
                {
                    command.Transaction = _transaction;
                    // last_insert_rowid() runs in the same command on the same connection, so it
                    // returns this insert's rowid. The caller uses that rowid as the ticket
                    // number.
                    command.CommandText = @"INSERT INTO InformacionVentas (Total, Fecha) 
                                             VALUES (@Total, @Fecha);
                                             SELECT last_insert_rowid();";
                    command.Parameters.AddWithValue("@Total", carro.Total);
                    command.Parameters.AddWithValue("@Fecha", carro.Fecha);

                    // ExecuteScalar gives a boxed long, so it must be unboxed as long before
                    // narrowing. A rowid above int.MaxValue would be truncated in the default
                    // unchecked context.
                    return (int)(long)command.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error al guardarVenta ", ex);
            }
        }
    }
}
