/*
 * Contract to save a cart's detail under a given ticket number.
 */
namespace Gestion4.RegistrosVentas
{
    public interface IGuardarDetalleVentaSQLite
    {
        void Guardar(Carro carro, int numeroTicket);
    }
}
