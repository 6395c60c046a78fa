using System.Data.SQLite;

using Gestion4.RegistrosVentas;

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Contexto para acceder a la DB y guardar un registro.
    /// También maneja los parámetros de acceso.
    /// </summary>
    public interface IGuardarVentaService
    {
        /// <summary>
        /// Si la operación es exitosa, Guardar devuelve el número de ticket.
        /// En caso contrario devuelve un valor nulo.
        /// </summary>
        /// <param name="estrategia"></param>
        /// <returns></returns>
        long? Guardar(IGuardarVentaStrategy estrategia);
    }
}
