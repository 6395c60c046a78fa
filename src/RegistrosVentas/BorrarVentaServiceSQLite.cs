/*
 * Stores a null-checked SQLite connection and transaction and implements
 * IBorrarVentaServiceSQLite, which declares no members.
 */
using System;
using System.Data.SQLite;

namespace Gestion4.RegistrosVentas
{
    public class BorrarVentaServiceSQLite : IBorrarVentaServiceSQLite
    {
        private readonly SQLiteConnection _connection;
        private readonly SQLiteTransaction _transaction;

        /// <summary>
        /// A null argument throws ArgumentNullException, so no instance exists without both values.
        /// </summary>
        public BorrarVentaServiceSQLite(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));
        }
    }
}
