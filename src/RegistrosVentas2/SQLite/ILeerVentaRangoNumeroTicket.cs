using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Lee los registros a partir de un rango de número de ticket
    /// </summary>
    public interface ILeerVentaRangoNumeroTicket
    {
        /// <summary>
        /// The range is given by two ticket numbers rather than by dates.
        /// </summary>
        List<Venta> Leer(SQLiteConnection connection, SQLiteTransaction transaction, long numeroTicketInicio, long numeroTicketFin);
    }
}
