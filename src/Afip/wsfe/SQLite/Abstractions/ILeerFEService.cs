/*
 * Runs a read strategy and returns the FECAEResponse list it yields.
 */
using ServiceReference2;

namespace Gestion4.Afip.wsfe.SQLite
{
    public interface ILeerFEService
    {
        List<FECAEResponse> Leer(ILeerFEStrategy estrategia);
    }

}
