using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Borra en la tabla de DetalleVenta los pedidos a partir de un numero de ticket
    /// </summary>
    public interface IBorrarDetalleVentaNumeroTicket
    {
        /// <summary>
        /// Uses the connection and transaction the caller passes in, rather than opening its own.
        /// </summary>
        void Borrar(SQLiteConnection connection, SQLiteTransaction transaction, long numeroTicket);
    }
}
