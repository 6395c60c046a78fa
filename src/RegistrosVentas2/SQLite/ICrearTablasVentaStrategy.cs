using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Estrategia para crear tablas.
    /// </summary>
    public interface ICrearTablasVentaStrategy
    {
        /// <summary>
        /// The service supplies the connection and transaction; the strategy supplies only the
        /// creation steps.
        /// </summary>
        void Crear(SQLiteConnection connection, SQLiteTransaction transaction);
    }
}
