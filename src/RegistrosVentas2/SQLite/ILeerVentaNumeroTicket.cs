using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Lee un registro a partir de un número de ticket.
    /// </summary>
    public interface ILeerVentaNumeroTicket
    {
        /// <summary>
        /// The implementation shown returns an empty list when no ticket has that number, and never
        /// returns null.
        /// </summary>
        List<Venta> Leer(SQLiteConnection connection, SQLiteTransaction transaction, long numeroTicket);
    }
}
