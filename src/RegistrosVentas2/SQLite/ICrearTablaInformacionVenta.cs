using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Crea la tabla InformacionVenta
    /// </summary>
    public interface ICrearTablaInformacionVenta
    {
        /// <summary>
        /// Shares the caller's connection and transaction with the other table creation steps.
        /// </summary>
        void Crear(SQLiteConnection connection, SQLiteTransaction transaction);
    }
}
