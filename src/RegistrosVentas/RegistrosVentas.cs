/*
 * Declares RegistrosDeVentas as an empty class with no members.
 */
namespace Gestion4.RegistrosVentas
{
    public class RegistrosDeVentas
    {
    }
}
