/*
 * Contract to delete stored sales within a date range.
 */
namespace Gestion4.RegistrosVentas
{
    public interface IBorrarVentaRangoFechaSQLite
    {
        void Borrar(DateTime fechaInicio, DateTime fechaFin);
    }
}
