/*
 * Runs a table-creation strategy and reports success as a bool.
 */
namespace Gestion4.Afip.wsfe.SQLite
{
    public interface ICrearTablaRegistroFEService
    {
        bool Crear(ICrearTablaRegistroFEStrategy estrategia);
        }
}
