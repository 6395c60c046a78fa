using Gestion4.Herramientas;
using System;
using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    public class ModificarVentaService : IModificarVentaService
    {  
        private readonly string _connectionString;
        public ModificarVentaService( string dbPath )
        {
            _connectionString = $"Data Source={dbPath ?? throw new ArgumentNullException( nameof( dbPath ) )};Version=3;";
        }

        public bool Modificar( IModificarVentaStrategy estrategia)
        {
            estrategia= estrategia??throw new ArgumentNullException(nameof(estrategia) );
            using ( var connection = new SQLiteConnection( _connectionString ) )
            {
                connection.Open();
                using ( var transaction = connection.BeginTransaction() )
                {
                    try
                    {
                        estrategia.Modificar(connection, transaction);
                        transaction.Commit(); // Confirma la transacción si toda la modificación es exitosa
                        return true; // Retorna true si se completó la modificación con éxito y se guardaron los datos en la base de datos
                    }
                    catch ( Exception ex )
                    {
                        transaction.Rollback(); // Deshace cualquier cambio en caso de error
                        Carteles.Excepcion(nameof(ModificarVentaService),nameof(Modificar), ex);
                        return false; // Retorna false si ocurre un error durante la modificación
                    }
                    finally
                    {
                        if ( connection.State != System.Data.ConnectionState.Closed )
                        {
                            connection.Close(); // Asegura que la conexión se cierre incluso si ocurre un error
                        }
                    }
                }
            }
        }
    }
}
