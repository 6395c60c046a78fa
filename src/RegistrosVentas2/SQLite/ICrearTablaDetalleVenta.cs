using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Crea la tabla DetalleVenta
    /// </summary>
    public interface ICrearTablaDetalleVenta
    {
        /// <summary>
        /// Runs inside the caller's transaction, together with any other table creation.
        /// </summary>
        void Crear(SQLiteConnection connection, SQLiteTransaction transaction);
    }
}
