/*
 * Contract for a parameterless export of sales.
 */
namespace Gestion4.RegistrosVentas
{
    public interface IExportarVenta
    {
        void Exportar();
    }
}
