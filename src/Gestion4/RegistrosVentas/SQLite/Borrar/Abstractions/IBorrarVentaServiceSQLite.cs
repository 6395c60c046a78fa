namespace Gestion4.RegistrosVentas
{
    public interface IBorrarVentaServiceSQLite
    {
        bool Borrar();
    }
}
