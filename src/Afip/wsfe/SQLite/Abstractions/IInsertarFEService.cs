/*
 * Runs an insert strategy and reports success as a bool.
 */
namespace Gestion4.Afip.wsfe.SQLite
{
    public interface IInsertarFEService
    {
        bool Insertar(IInsertarFEStrategy estrategia);
    }
}
