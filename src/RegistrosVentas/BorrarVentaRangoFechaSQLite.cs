/*
 * Deletes every InformacionVentas row whose Fecha falls within an inclusive date range. It runs
 * inside a connection and transaction that the caller supplies and must commit or roll back.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace Gestion4.RegistrosVentas
{
    public class BorrarVentaRangoFechaSQLite
    {
        private readonly SQLiteConnection _connection;
        private readonly SQLiteTransaction _transaction;

        public BorrarVentaRangoFechaSQLite(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));
        }

        /// <summary>
        /// The open-connection check sits before the try, so it throws InvalidOperationException
        /// unwrapped. DetalleVentas rows are not touched, and the deleted-row count from
        /// ExecuteNonQuery is discarded. A start later than the end matches nothing.
        /// </summary>
        public void Borrar(DateTime fechaInicio, DateTime fechaFin)
        {
            if (_connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                using var command = _connection.CreateCommand();
                {
                    command.Transaction = _transaction;
                    command.CommandText = "DELETE FROM InformacionVentas WHERE Fecha BETWEEN @FechaInicio AND @FechaFin";
                    command.Parameters.AddWithValue("@FechaInicio", fechaInicio);
                    command.Parameters.AddWithValue("@FechaFin", fechaFin);

                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error al borrarVentaRangoFechaSQLite ", ex);
            }
        }
    }
}
