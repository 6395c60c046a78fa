using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{    
    /// <summary>
    /// Estrategia de borrado para distintos parámetros de búsqueda.
    /// </summary>
    public interface IBorrarVentaStrategy
    {
        /// <summary>
        /// Receives the connection and transaction from the service, so it never opens its own.
        /// </summary>
        void Borrar(SQLiteConnection connection, SQLiteTransaction transaction);
    }
}
