/*
 * Writes a Carro's detail records under a ticket number, using the caller's SQLite connection and
 * transaction.
 */
using System.Data.SQLite;

using Gestion4.RegistrosVentas;

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Guarda la venta.
    /// </summary>
    public interface IGuardarDetalleVenta
    {
        void Guardar(SQLiteConnection connection, SQLiteTransaction transaction, Carro carro, long numeroTicket);
    }
}
