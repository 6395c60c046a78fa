namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Contexto para acceder a la DB y modificar un registro.
    /// También maneja los parámetros de acceso.
    /// </summary>
    public interface IModificarVentaService
    {
        /// <summary>
        /// Returns a bool for success; the strategy carries what is to be modified.
        /// </summary>
        bool Modificar(IModificarVentaStrategy estrategia);
    }
}
