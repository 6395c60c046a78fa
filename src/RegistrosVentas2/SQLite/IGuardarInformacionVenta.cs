using System.Data.SQLite;

using Gestion4.RegistrosVentas;

namespace Gestion4.RegistrosVentas2.SQLite
{
    /// <summary>
    /// Guarda la información de la venta
    /// </summary>
    public interface IGuardarInformacionVenta
    {
        /// <summary>
        /// Returns a long and takes no ticket number, unlike the detail save.
        /// </summary>
        long Guardar(SQLiteConnection connection, SQLiteTransaction transaction, Carro carro);
    }
}
