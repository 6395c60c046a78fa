using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Contexto para acceder a la DB y borrar un registro.
    /// También maneja los parámetros de acceso.
    /// </summary>
    public interface IBorrarVentaService
    {
        /// <summary>
        /// The strategy holds the search parameters; this service supplies the connection and
        /// transaction.
        /// </summary>
        bool Borrar(IBorrarVentaStrategy estrategia);
    }
}
