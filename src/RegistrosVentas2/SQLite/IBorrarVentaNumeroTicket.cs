using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Borra en la tabla de InformacionVenta los registros a partir de un numero de ticket
    /// </summary>
    public interface IBorrarVentaNumeroTicket
    {
        /// <summary>
        /// Runs inside the caller's transaction, so it can be grouped with the detail deletion.
        /// </summary>
        void Borrar(SQLiteConnection connection, SQLiteTransaction transaction, long numeroTicket);
    }
}
