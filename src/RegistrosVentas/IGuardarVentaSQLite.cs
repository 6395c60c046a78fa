/*
 * Contract for persisting a Carro; Guardar reports success as a bool.
 */
namespace Gestion4.RegistrosVentas
{
    public interface IGuardarVentaSQLite
    {
        bool Guardar(Carro carro);
    }
}
