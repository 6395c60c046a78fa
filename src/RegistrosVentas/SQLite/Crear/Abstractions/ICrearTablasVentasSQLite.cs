/*
 * Contract to create the sales tables.
 */
namespace Gestion4.RegistrosVentas
{
    public interface ICrearTablasVentasSQLite
    {
        void CrearTablas();
    }
}
