namespace Gestion4.StockProductos.SQLite
{
    /// <summary>
    /// Contexto para acceder a la DB y descontar stock
    /// También maneja los parámetros de acceso.
    /// </summary>
    public interface IDescontarStockService
    {
        /// <summary>
        /// Descuenta stock
        /// </summary>
        /// <param name="estrategia"></param>
        /// <returns></returns>
        bool Descontar(IDescontarStockStrategy estrategia);
    }
}
