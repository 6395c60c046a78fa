/*
 * Stores the ticket printing settings and the application version data in a SQLite file, each kept
 * as a single row with Id 1. The constructor builds the connection string and creates both tables
 * if they are missing. When no version row can be read, it writes version 1.0.0 with a fresh GUID.
 * Every method opens and disposes its own connection, so the methods share only the connection
 * string. The save methods decide between update and insert inside a transaction and report
 * failure as false. The read methods return null when there is no row or the read throws.
 */
using System;
using System.Data.SQLite;

namespace Gestion4.ConfiguracionDB
{
    public class ConfiguracionDBSQLite
    {
        /// <summary>
        /// Set once in the constructor; each method opens a fresh connection from it.
        /// </summary>
        private readonly string connectionString;

        public ConfiguracionDBSQLite(string dbPath)
        {
            // Version=3 selects the SQLite 3 format; opening a connection creates the file if it
            // is missing.
            connectionString = $"Data Source={dbPath};Version=3;";
            // Both tables must exist before ObtenerAppInfo runs below; otherwise that query would
            // throw, be swallowed, and return null.
            CrearTablaConfiguracion();
            CrearTablaAppInfo();

            // Asignar versión 1.0.0 si es la primera vez que se inicia
            if(ObtenerAppInfo() == null)
            {
                // Only the insert branch of GuardarVersion stores the instance id, so this GUID
                // stays for the life of the database; later calls change only Version and
                // FechaActualizacion.
                GuardarVersion("1.0.0", Guid.NewGuid().ToString());
            }
            
        }
        
        /// <summary>
        /// IF NOT EXISTS lets this run on every construction; its errors are not caught, so a bad
        /// path makes the constructor throw.
        /// </summary>
        private void CrearTablaConfiguracion()
        {
            using var conn = new SQLiteConnection(connectionString);
            conn.Open();
            
            using var cmd = new SQLiteCommand(conn);
            
            cmd.CommandText = @"
                    CREATE TABLE IF NOT EXISTS ConfiguracionTicket (
                        Id INTEGER PRIMARY KEY,
                        Titulo TEXT NOT NULL,
                        Telefono TEXT NOT NULL,
                        Direccion TEXT NOT NULL,
                        ImprimirNumeroTicket INT NOT NULL
                    )";
            cmd.ExecuteNonQuery();
        }
        
        /// <summary>
        /// Writes the single settings row at Id 1 and returns true once committed; any failure is
        /// rolled back and becomes false instead of an exception.
        /// </summary>
        public bool GuardarConfiguracion(ConfiguracionTicket config)
        {
            try
            {
                using var conn = new SQLiteConnection(connectionString);
                conn.Open();
                
                using var transaction = conn.BeginTransaction();
                try
                {
                    using var cmd = new SQLiteCommand(conn);
                    
                    // Primero intentamos actualizar
                    cmd.CommandText = "SELECT COUNT(*) FROM ConfiguracionTicket";
                    // Counts every row in the table, so any existing row selects the UPDATE, which
                    // targets Id 1 only.
                    if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                    {
                        cmd.CommandText = @"
                                    UPDATE ConfiguracionTicket
                                    SET Titulo = @titulo, Telefono = @telefono, Direccion = @direccion, ImprimirNumeroTicket = @ImprimirNumeroTicket
                                    WHERE Id = 1";
                    }
                    else
                    {
                        cmd.CommandText = @"
                                    INSERT INTO ConfiguracionTicket (Id, Titulo, Telefono, Direccion, ImprimirNumeroTicket)
                                    VALUES (1, @titulo, @telefono, @direccion, @ImprimirNumeroTicket)";
                    }
                    
                    // Both statements use the same four parameter names, so one set of parameters
                    // serves either branch.
                    cmd.Parameters.AddWithValue("@titulo", config.Titulo);
                    cmd.Parameters.AddWithValue("@telefono", config.Telefono);
                    cmd.Parameters.AddWithValue("@direccion", config.Direccion);

                    // la DB no tiene bool, hay que convertirlo a 1 o 0
                    cmd.Parameters.AddWithValue("@ImprimirNumeroTicket", config.ImprimirNumeroTicket ? 1 : 0);
                    
                    cmd.ExecuteNonQuery();
                    
                    transaction.Commit();
                    return true;
                }
                catch
                {
                    // The rollback undoes any partial write, and the rethrow lets the outer catch
                    // return false.
                    transaction.Rollback();
                    throw;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Returns the Id 1 row, or null when there is none; on an error it passes a message to
        /// Herramientas.Carteles.Error and also returns null.
        /// </summary>
        public ConfiguracionTicket? ObtenerConfiguracion()
        {
            try
            {
                using var conn = new SQLiteConnection(connectionString);
                conn.Open();
                
                using var cmd = new SQLiteCommand(conn);
                cmd.CommandText = @"
                        SELECT Titulo, Telefono, Direccion, ImprimirNumeroTicket
                        FROM ConfiguracionTicket 
                        WHERE Id = 1";
                
                using var reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    return new ConfiguracionTicket(
                        reader.GetString(0), // Titulo
                        reader.GetString(1), // Telefono
                        reader.GetString(2),  // Direccion,
                        reader.GetInt32(3) == 1 ? true : false // ImprimirNumeroTicket
                    );
                }
                
            }
            catch (Exception)
            {
                Herramientas.Carteles.Error("NO SE PUDO OBTENER CONFIGURACION");
            }
            return null;
        }
        
        private void CrearTablaAppInfo()
        {
            using var conn = new SQLiteConnection(connectionString);
            conn.Open();
            
            using var cmd = new SQLiteCommand(conn);
            cmd.CommandText = @"
                CREATE TABLE IF NOT EXISTS AppInfo (
                    Id INTEGER PRIMARY KEY,
                    Version TEXT NOT NULL,
                    InstanciaId TEXT NOT NULL UNIQUE,
                    FechaCreacion DATETIME NOT NULL,
                    FechaActualizacion DATETIME NOT NULL
                )";
            cmd.ExecuteNonQuery();
        }
        
        /// <summary>
        /// On the first write it stores instanciaId and the creation time; after that it updates
        /// only Version and FechaActualizacion and ignores instanciaId.
        /// </summary>
        public bool GuardarVersion(string version, string instanciaId)
        {
            try
            {
                using var conn = new SQLiteConnection(connectionString);
                conn.Open();
                
                using var transaction = conn.BeginTransaction();
                try
                {
                    using var cmd = new SQLiteCommand(conn);
                    
                    // Verificar si ya existe un registro
                    cmd.CommandText = "SELECT COUNT(*) FROM AppInfo WHERE Id = 1";
                    // Unlike the settings count, this one is limited to the Id 1 row.
                    if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                    {
                        cmd.CommandText = @"
                                UPDATE AppInfo 
                                SET Version = @version, 
                                    FechaActualizacion = @fechaActualizacion
                                WHERE Id = 1";
                    }
                    else
                    {
                        cmd.CommandText = @"
                                INSERT INTO AppInfo (Id, Version, InstanciaId, FechaCreacion, FechaActualizacion)
                                VALUES (1, @version, @instanciaId, @fechaCreacion, @fechaActualizacion)";
                        
                        // These two are added only for the insert, because the update text has
                        // neither placeholder.
                        cmd.Parameters.AddWithValue("@instanciaId", instanciaId);
                        cmd.Parameters.AddWithValue("@fechaCreacion", DateTime.Now);
                    }
                    
                    cmd.Parameters.AddWithValue("@version", version);
                    // Each call to DateTime.Now takes local time on its own, so on insert the two
                    // timestamps can differ slightly.
                    cmd.Parameters.AddWithValue("@fechaActualizacion", DateTime.Now);
                    
                    cmd.ExecuteNonQuery();
                    
                    transaction.Commit();
                    return true;
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }
            catch(Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Any exception, including a missing table or an unreadable date, is swallowed silently
        /// and yields null, which the constructor treats as a first start.
        /// </summary>
        public AppInfo? ObtenerAppInfo()
        {
            try
            {
                using var conn = new SQLiteConnection(connectionString);
                conn.Open();
                
                using var cmd = new SQLiteCommand(conn);
                cmd.CommandText = @"
                    SELECT Version, InstanciaId, FechaCreacion, FechaActualizacion
                    FROM AppInfo 
                    WHERE Id = 1";
                
                using var reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    return new AppInfo
                    (
                        reader.GetString(0),  // Version
                        reader.GetString(1),  // InstanciaId
                        reader.GetDateTime(2), // FechaCreacion
                        reader.GetDateTime(3)  // FechaActualizacion
                    );
                }
            }
            catch(Exception)
            {
            }
            // Reached both when no row exists and when the read failed; callers cannot tell these
            // apart.
            return null;
        }
    }
}
