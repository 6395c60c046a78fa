using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Estrategia de lectura para distintos parámetros de búsqueda.
    /// </summary>
    public interface ILeerVentaStrategy
    {
        /// <summary>
        /// Receives the service's connection and transaction, so the read joins that transaction.
        /// </summary>
        List<Venta> Leer(SQLiteConnection connection, SQLiteTransaction transaction);
    }
}
