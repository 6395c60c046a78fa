using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Lee un registro a partir de un período de tiempo
    /// </summary>
    public interface ILeerVentaRangoFecha
    {
        /// <summary>
        /// Both dates come from the caller; the connection and transaction come from the service.
        /// </summary>
        List<Venta> Leer(SQLiteConnection connection, SQLiteTransaction transaction, DateTime fechaInicio, DateTime fechaFin);
    }
}
