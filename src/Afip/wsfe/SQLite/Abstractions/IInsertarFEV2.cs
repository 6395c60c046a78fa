/*
 * Contract to insert a FacturaElectronicaClase inside a caller's connection and transaction.
 */
using System.Data.SQLite;
using Gestion4.Afip.wsfe.SQLite.Models;

namespace Gestion4.Afip.wsfe.SQLite
{
    public interface IInsertarFEV2
    {
        void Insertar(SQLiteConnection connection, SQLiteTransaction transaction, FacturaElectronicaClase datosFactura);
    }

}
