namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Contexto para acceder a la DB y leer un registro.
    /// También maneja los parámetros de acceso.
    /// </summary>
    public interface ILeerVentaService
    {
        /// <summary>
        /// The strategy decides the search parameters; this service supplies database access.
        /// </summary>
        List<Venta> Leer(ILeerVentaStrategy estrategia);
    }
}
