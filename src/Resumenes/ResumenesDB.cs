/*
 * Reads per-day sales summaries from InformacionVentas for a date range. ResumenRepository builds
 * its connection string once from the database path. ObtenerResumenes opens a fresh connection per
 * call, groups sales by calendar day and maps each group into a ResumenModel. Failures never
 * propagate; they are reported and turned into an empty list.
 */
using Gestion4.Herramientas;
using System;
using System.Collections.Generic;

namespace Gestion4.Resumenes
{
    /// <summary>
    /// One row of the daily summary: the day, the number of sales, the smallest, largest and
    /// average ticket, and the day's total.
    /// </summary>
    public class ResumenModel
    {
        public DateTime Fecha { get; set; } = DateTime.Now;
        public int Cantiad { get; set; }
        public double Menor { get; set; }
        public double Mayor { get; set; }
        public double Promedio { get; set; }
        public double Total { get; set; }
    }

    public class ResumenRepository
    {
        private readonly string connectionString;

        public ResumenRepository(string dbPath)
        {
            connectionString = "Data Source=" + dbPath + ";Version=3;";
        }

        public List<ResumenModel> ObtenerResumenes(DateTime fechaInicio, DateTime fechaFin)
        {
            try
            {
                var lista = new List<ResumenModel>();

                using (var connection = new System.Data.SQLite.SQLiteConnection(connectionString))
                {
                    connection.Open();

                    using (var command = new System.Data.SQLite.SQLiteCommand(connection))
                    {
                        // BETWEEN includes both bounds and compares against the stored Fecha
                        // including its time part, so a fechaFin at midnight leaves out later
                        // sales on that same day. Each group holds at least one sale, so the
                        // aggregates are never null, and an empty range yields no rows.
                        command.CommandText = @"SELECT 
                                                    strftime('%Y-%m-%d', Fecha) AS Periodo,
                                                    COUNT(*) AS NumeroVentas,
                                                    SUM(Total) AS TotalVentas,
                                                    MIN(Total) AS MinimaVenta,
                                                    MAX(Total) AS MaximaVenta,
                                                    ROUND(AVG(Total), 2) AS PromedioVentas
                                                FROM InformacionVentas
                                                WHERE Fecha BETWEEN @FechaInicio AND @FechaFin
                                                GROUP BY strftime('%Y-%m-%d', Fecha)
                                                ORDER BY Periodo;";

                        command.Parameters.AddWithValue("@FechaInicio", fechaInicio);
                        command.Parameters.AddWithValue("@FechaFin", fechaFin);

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Periodo arrives as 'YYYY-MM-DD' text and is parsed with the
                                // current culture; the average was already rounded to two decimals
                                // in SQL.
                                lista.Add(new ResumenModel
                                {
                                    Fecha = DateTime.Parse(reader["Periodo"].ToString() ?? DateTime.Today.ToString()),
                                    Cantiad = Convert.ToInt32(reader["NumeroVentas"]),
                                    Total = Convert.ToDouble(reader["TotalVentas"]),
                                    Menor = Convert.ToDouble(reader["MinimaVenta"]),
                                    Mayor = Convert.ToDouble(reader["MaximaVenta"]),
                                    Promedio = Convert.ToDouble(reader["PromedioVentas"])
                                });
                            }
                        }

                        return lista;
                    }
                }
            }
            catch (Exception)
            {
                // Any error, from opening the file to converting a row, ends here, so callers
                // cannot tell a failure from a range with no sales.
                Carteles.Error("NO SE PUDO LEER RESUMENES");
                return new List<ResumenModel>();
            }
        }
    }
}
