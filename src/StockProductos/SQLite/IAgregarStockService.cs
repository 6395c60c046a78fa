namespace Gestion4.StockProductos.SQLite
{
    /// <summary>
    /// Contexto para acceder a la DB y agregar stock
    /// También maneja los parámetros de acceso.
    /// </summary>
    public interface IAgregarStockService
    {
        /// <summary>
        /// Agrega stock
        /// </summary>
        /// <param name="estrategia"></param>
        /// <returns></returns>
        bool Agregar(IAgregarStockStrategy estrategia);
    }
}
