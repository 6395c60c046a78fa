/*
 * Raises the stock of each cart product in the Productos table by that line's quantity. It runs
 * inside the caller's open connection and transaction. One command is reused with fresh parameters
 * for each line. Commit and rollback are left to the caller, since this method never calls either.
 */
using System.Data;
using System.Data.SQLite;
using Gestion4.RegistrosVentas;

namespace Gestion4.StockProductos.SQLite
{
    public class AgregarStockUsandoCarro : IAgregarStockUsandoCarro
    {
        public void Agregar(SQLiteConnection connection, SQLiteTransaction transaction, Carro carro)
        {
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));
            carro = carro ?? throw new ArgumentNullException(nameof(carro));

            // The method never opens the connection itself, so the caller must open it before
            // calling.
            if (connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                using (var command = connection.CreateCommand())
                {
                    // Enlisting the command in the caller's transaction makes every UPDATE commit
                    // or roll back together with the caller's other work.
                    command.Transaction = transaction;

                    foreach (var producto in carro.Productos)
                    {
                        // Cart lines with Codigo 0 are skipped and cause no UPDATE.
                        if (producto.Codigo != 0)
                        {
                            command.CommandText = @"UPDATE Productos 
                                            SET Stock = Stock + @Cantidad WHERE Codigo = @CodigoProducto";
                            // Clearing first is required because the same command is reused, and
                            // otherwise the parameters from the previous line would accumulate.
                            command.Parameters.Clear();
                            command.Parameters.AddWithValue("@Cantidad", producto.Cantidad);
                            command.Parameters.AddWithValue("@CodigoProducto", producto.Codigo);
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the loop is wrapped with the original as inner exception, and
                // updates already run stay pending in the transaction for the caller to roll back.
                // The argument and state checks above sit outside the try and throw unwrapped.
                throw new ApplicationException("Error al AgregarStock ", ex);
            }
        }

    }
}
