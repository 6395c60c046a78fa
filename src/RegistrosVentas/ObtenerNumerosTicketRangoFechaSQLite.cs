/*
 * Reads the Id of every InformacionVentas row whose Fecha lies within an inclusive date range. It
 * runs inside a caller-owned connection and transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace Gestion4.RegistrosVentas
{
    public class ObtenerNumerosTicketRangoFechaSQLite : IObtenerNumerosTicketRangoFechaSQLite
    {
        private readonly SQLiteConnection _connection;
        private readonly SQLiteTransaction _transaction;

        public ObtenerNumerosTicketRangoFechaSQLite(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));
        }

        /// <summary>
        /// Uses the same filter as BorrarVentaRangoFechaSQLite, so calling this first in the same
        /// transaction returns the ids of the rows that the deletion removes. No match gives an
        /// empty list. Result order is not fixed because the query has no ORDER BY.
        /// </summary>
        public List<long> Obtener(DateTime fechaInicio, DateTime fechaFin)
        {
            if (_connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                var ids = new List<long>();
                using var command = _connection.CreateCommand();
                {
                    command.Transaction = _transaction;
                    command.CommandText = "SELECT * FROM InformacionVentas WHERE Fecha BETWEEN @FechaInicio AND @FechaFin";
                    command.Parameters.AddWithValue("@FechaInicio", fechaInicio);
                    command.Parameters.AddWithValue("@FechaFin", fechaFin);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // All columns are selected but only Id is kept. Convert.ToInt64
                            // converts whichever integer type the reader returns for it.
                            ids.Add(Convert.ToInt64(reader["Id"]));
                        }
                    }
                }
                return ids;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error al obtenerNumeroTicketRangoFecha ", ex);
            }
        }
    }
}
