namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Contexto para acceder a la DB y crear las tablas.
    /// También maneja los parámetros de acceso.
    /// </summary>
    public interface ICrearTablasVentaService
    {
        /// <summary>
        /// Returns a bool for success; the strategy decides which tables get created.
        /// </summary>
        bool Crear(ICrearTablasVentaStrategy estrategia);
    }
}
