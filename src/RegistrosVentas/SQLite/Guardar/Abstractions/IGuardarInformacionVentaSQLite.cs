/*
 * Contract to save a cart's sale information, returning an int.
 */
namespace Gestion4.RegistrosVentas
{
    public interface IGuardarInformacionVentaSQLite
    {
        int Guardar(Carro carro);
    }


}
