/*
 * Contract to update a stored FacturaElectronicaClase inside a caller's connection and
 * transaction.
 */
using System.Data.SQLite;
using Gestion4.Afip.wsfe.SQLite.Models;

namespace Gestion4.Afip.wsfe.SQLite
{
    public interface IActualizarFEV2
    {
        void Actualizar(SQLiteConnection connection, SQLiteTransaction transaction, FacturaElectronicaClase factura);
    }

}
