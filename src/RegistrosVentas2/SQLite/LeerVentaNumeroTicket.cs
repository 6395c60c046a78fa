/*
 * Loads one sale by ticket number inside a transaction the caller owns and must commit or roll
 * back. A header query on InformacionVentas supplies the date, then a second query on
 * DetalleVentas adds each stored line as a ProductoCarro. The result holds zero or one sale, so
 * callers treat a missing ticket as an empty list, not an error.
 */
using Gestion4.Caja;
using System.Data;
using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    public class LeerVentaNumeroTicket : ILeerVentaNumeroTicket
    {
        /// <summary>
        /// Lee la venta de InformacionVentas con Id = numeroTicket y sus productos de DetalleVentas.
        /// Devuelve una lista vacía si no existe el ticket.
        /// </summary>
        public List<Venta> Leer(SQLiteConnection connection, SQLiteTransaction transaction, long numeroTicket)
        {
            // The null checks run before the try block, so the caller gets ArgumentNullException
            // unwrapped.
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));

            // A closed connection is also rejected outside the try block, so this exception is not
            // wrapped either.
            if (connection.State != ConnectionState.Open)
                throw new InvalidOperationException("La conexión no está abierta.");

            try
            {
                Venta venta;
                using (var command = connection.CreateCommand())
                {
                    // Enlisting the command in the caller's transaction keeps this read inside the
                    // same unit of work as the caller's other statements.
                    command.Transaction = transaction;
                    command.CommandText = @"SELECT Fecha FROM InformacionVentas WHERE Id = @NumeroTicket";
                    command.Parameters.AddWithValue("@NumeroTicket", numeroTicket);

                    using var reader = command.ExecuteReader();
                    // No header row means no sale, and the detail query never runs.
                    if (!reader.Read())
                        return new List<Venta>();

                    // The first reader and command are disposed when this block ends, before the
                    // second command is created on the same connection.
                    venta = new Venta { NumeroTicket = numeroTicket, Fecha = Convert.ToDateTime(reader["Fecha"]) };
                }

                using (var command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText = @"SELECT * FROM DetalleVentas WHERE NumeroTicket = @NumeroTicket";
                    command.Parameters.AddWithValue("@NumeroTicket", numeroTicket);

                    using var reader = command.ExecuteReader();
                    // A ticket with a header but no detail rows still returns one sale, with no
                    // lines added.
                    while (reader.Read())
                    {
                        venta.Productos.Add(new ProductoCarro
                        {
                            Codigo = Convert.ToInt64(reader["CodigoProducto"]),
                            Nombre = Convert.ToString(reader["Nombre"]) ?? "",
                            Precio = Convert.ToDouble(reader["Precio"]),
                            Cantidad = Convert.ToDouble(reader["Cantidad"])
                        });
                    }
                }

                return new List<Venta> { venta };
            }
            catch (Exception e)
            {
                // Any failure in either query, including a Fecha or numeric value that fails to
                // convert, surfaces as ApplicationException with the original exception as
                // InnerException.
                throw new ApplicationException("Error al LeerVentaNumeroTicket ", e);
            }
        }
    }
}
