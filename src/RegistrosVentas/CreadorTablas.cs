/*
 * Makes sure an SQLite database file holds the RegistrosDeVentas and UltimoTicket tables. The
 * constructor builds the connection string and immediately runs the table creation, so the schema
 * exists once an instance is made. The boolean result of that step is discarded, and failures are
 * only reported through Carteles.Excepcion. Both CREATE statements share one transaction, so
 * either both apply or the rollback leaves the file unchanged.
 */
using System;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace Gestion4.RegistrosVentas
{
    public class CreadorTablas
    {
        private readonly string connectionString;
    

        public CreadorTablas(string dbPath)
        {
            // dbPath is inserted into the connection string as it is, and Version=3 selects the
            // SQLite 3 file format.
            connectionString = $"Data Source={dbPath};Version=3;";
            CreateTable();
        }
              
        /// <summary>
        /// IF NOT EXISTS makes repeat calls change nothing. An existing RegistrosDeVentas keeps its
        /// own columns even if they differ from the ones below, such as the
        /// NombreRegistro/NombreTicket version that RegistrosVentasDB creates under the same name.
        /// </summary>
        private bool CreateTable()
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // Ventas Tickets Tabla

                        using (var command = new SQLiteCommand(@"CREATE TABLE IF NOT EXISTS RegistrosDeVentas (
                                                    Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                    NombreTablaRegistro TEXT NOT NULL,
                                                    NombreTablaTicket TEXT NOT NULL,
                                                    FechaInicio DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
                                                )", connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        // Ultimo Ticket Tabla

                        using (var command = new SQLiteCommand(@"CREATE TABLE IF NOT EXISTS UltimoTicket (
                                                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                            NumeroTicket INTEGER NOT NULL DEFAULT 1
                                                        )", connection))
                        {
                            command.ExecuteNonQuery();
                        }


                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        Herramientas.Carteles.Excepcion("ProductoDB", "CreateTable", ex.Message);
                        return false;
                    }
                }
            }
        }
        private bool IsValidTableName(string tableName)
        {
            // Accepts only non-blank names made of ASCII letters, digits and underscores, so
            // "Ventas_01" passes while "Ventas-01" and "Ventas 01" fail.
            return !string.IsNullOrWhiteSpace(tableName) && Regex.IsMatch(tableName, @"^[a-zA-Z0-9_]+$");
        }
    }
}
