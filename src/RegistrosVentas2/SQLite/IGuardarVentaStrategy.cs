using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Estrategia de guardado para distintos parámetros de búsqueda.
    /// </summary>
    public interface IGuardarVentaStrategy
    {
        /// <summary>
        /// The service hands this long back as the ticket number when the save succeeds.
        /// </summary>
        long Guardar(SQLiteConnection connection, SQLiteTransaction transaction);
    }
}
