using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Borra en la tabla InformacionVenta los registros a partir de un rango de fechas
    /// </summary>
    public interface IBorrarVentaRangoFecha
    {
        /// <summary>
        /// Selects the rows by dates instead of by ticket, using the caller's connection and
        /// transaction.
        /// </summary>
        void Borrar(SQLiteConnection connection, SQLiteTransaction transaction, DateTime fechaInicio, DateTime fechaFin);
    }
}
