/*
 * Saves a whole sale atomically. It opens its own SQLite connection from a database path and
 * writes the header through GuardarInformacionVentaSQLite and the product lines through
 * GuardarDetalleVentaSQLite in one transaction. It commits only if both writes succeed.
 */
using System;
using System.Data.SQLite;
using Gestion4.Herramientas;

namespace Gestion4.RegistrosVentas
{
    public class GuardarVentaSQLiteService : IGuardarVentaSQLite
    {
        private readonly IGuardarInformacionVentaSQLite _informacionVenta;
        private readonly IGuardarDetalleVentaSQLite _detalleVenta;
        private readonly string _connectionString;

        public GuardarVentaSQLiteService(IGuardarInformacionVentaSQLite informacionVenta, IGuardarDetalleVentaSQLite detalleVenta, string dbPath)
        {
            _informacionVenta = informacionVenta ?? throw new ArgumentNullException(nameof(informacionVenta));
            _detalleVenta = detalleVenta ?? throw new ArgumentNullException(nameof(detalleVenta));
            if (dbPath == null) throw new ArgumentNullException(nameof(dbPath));
            // dbPath is inserted into the connection string as given. For example, ventas.db
            // yields "Data Source=ventas.db;Version=3;".
            _connectionString = "Data Source=" + dbPath + ";Version=3;";
        }

        /// <summary>
        /// The header is written first because its returned id becomes the NumeroTicket of every
        /// detail row. Any exception rolls the transaction back, is shown through
        /// Carteles.Excepcion and yields false, so callers never receive the exception.
        /// </summary>
        public bool Guardar(Carro carro)
        {
            using var connection = new SQLiteConnection(_connectionString);
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        var numeroTicket = new GuardarInformacionVentaSQLite(connection, transaction).Guardar(carro);
                        new GuardarDetalleVentaSQLite(connection, transaction).Guardar(carro, numeroTicket);

                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();

                        Carteles.Excepcion("Guardar", nameof(GuardarVentaSQLiteService), ex);
                        return false;
                    }
                    finally
                    {
                        connection.Close();
                    }
                }
            }
        }
    }
}
