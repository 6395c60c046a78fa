/*
 * Stores sales tickets in SQLite using a fixed RegistrosDeVentas table, a one-row UltimoTicket
 * counter, and per-cart ticket and product tables whose names come from the Carro. GuardarVenta
 * drives the flow: it creates the cart's tables, inserts the ticket and its products unless a
 * ticket with that number already exists, then raises the counter. updateVenta instead deletes and
 * rewrites the ticket's rows. Each helper opens its own connection and transaction and commits on
 * its own. Table names are spliced into SQL text, so they are checked with char.IsLetterOrDigit
 * first.
 */
using Gestion4.Caja;
using Gestion4.Herramientas;
using System;
using System.Data.SQLite;
using System.Linq;

namespace Gestion4.RegistrosVentas
{
    public class RegistrosVentasDB
    {
        /// <summary>
        /// Built once in the constructor and used to open a fresh connection in every method, so no
        /// connection is kept between calls.
        /// </summary>
        private readonly string connectionString;

        public RegistrosVentasDB(string dbPath)
        {
            connectionString = $"Data Source={dbPath};Version=3;";
            // Runs the schema setup at construction and ignores its boolean result, so a failure
            // shows only through the Carteles report.
            CreateTable();
        }

        /// <summary>
        /// Creates the same two tables as CreadorTablas, but here RegistrosDeVentas has
        /// NombreRegistro/NombreTicket columns. Because of IF NOT EXISTS, whichever class touches a
        /// database first fixes those columns. Both statements share one transaction, which is
        /// rolled back as a whole on any exception.
        /// </summary>
        private bool CreateTable()
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // Ventas Tickets Tabla

                        using (var command = new SQLiteCommand(@"CREATE TABLE IF NOT EXISTS RegistrosDeVentas (
                                                    Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                    NombreRegistro TEXT NOT NULL,
                                                    NombreTicket TEXT NOT NULL,
                                                    FechaInicio DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
                                                )", connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        // Ultimo Ticket Tabla

                        using (var command = new SQLiteCommand(@"CREATE TABLE IF NOT EXISTS UltimoTicket (
                                                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                            NumeroTicket INTEGER NOT NULL DEFAULT 1
                                                        )", connection))
                        {
                            command.ExecuteNonQuery();
                        }


                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        Carteles.Excepcion("ProductoDB", "CreateTable", ex.Message);
                        return false;
                    }
                }
            }
        }


        /// <summary>
        /// Reads the current ticket number and seeds the counter when the table is empty. With no
        /// rows it inserts NumeroTicket = 1 and returns 1; with a row holding 7 it returns 7 and
        /// changes nothing. It returns -1 when the seed insert fails or throws.
        /// </summary>
        public int ObtenerNumeroTicket()
        {
            using var connection = new SQLiteConnection(connectionString);
            connection.Open();

            // SELECT * without ORDER BY reads whichever row comes first, so the code expects
            // UltimoTicket to hold a single row. The reader is disposed before the transaction
            // below opens on the same connection.
            using (var command = new SQLiteCommand("SELECT * FROM UltimoTicket", connection))
            using (var reader = command.ExecuteReader())
                if (reader.Read())
                    return Convert.ToInt32(reader["NumeroTicket"]);


            // Reached only when the table has no rows.
            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    using var command = new SQLiteCommand(@"INSERT INTO UltimoTicket (NumeroTicket) VALUES (@NumeroTicket)", connection);

                    command.Parameters.AddWithValue("@NumeroTicket", 1);
                    // A zero row count counts as failure: the insert is rolled back, reported
                    // through Carteles.Error and Carteles.PararTodo, and signalled with -1.
                    if (command.ExecuteNonQuery() == 0)
                    {
                        transaction.Rollback();
                        Carteles.Error("ERROR SQL REGISTORVENTASDB: NO SE PUDO CREAR PRIMER TICKET");
                        Carteles.PararTodo("SE FUE TODO A LA MIERDA");
                        return -1;
                    }
                    transaction.Commit();
                    return 1;


                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    Carteles.Excepcion("RegistrosVentasDB", "ObtenerNumeroTicket", ex.Message);
                    Carteles.PararTodo("SE FUE TODO A LA MIERDA");
                    return -1;
                }
            }
        }

        /// <summary>
        /// Saves a cart as a sale and returns false at the first step that fails. The local
        /// transaction runs no commands itself, because crearTablasVentasTickets, insertarVenta and
        /// incrementarNumeroTicket each commit on their own connections. So if the counter update
        /// fails, the ticket rows already written stay.
        /// </summary>
        private bool GuardarVenta(Carro carro)
        {
            using var connection = new SQLiteConnection(connectionString);
            connection.Open();

            using var transaction = connection.BeginTransaction();
            try
            {
                if (!crearTablasVentasTickets(carro))
                    return false;
                // Short-circuit: when a ticket with this number already exists, insertarVenta is
                // skipped and the method goes on to the counter. Only a missing ticket whose
                // insert fails stops here.
                if (!existeRegistro(carro) && !insertarVenta(carro))
                    return false;

                // The counter moves only after the ticket is present; for example, saving ticket 7
                // leaves UltimoTicket at 8.
                if (!incrementarNumeroTicket())
                    return false;
                return true;


            }
            catch (Exception ex)
            {
                // Only exceptions roll back explicitly; the return false paths above leave the
                // uncommitted transaction to its using declaration.
                transaction.Rollback();
                Carteles.Excepcion("RegistrosVentasDB", "guardarVenta", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Replaces a stored ticket. It deletes every ticket row and product row carrying
        /// carro.NumeroTicket from the cart's two tables, then reinserts the ticket and one row per
        /// product, committing once at the end. An insert that affects zero rows rolls back and
        /// returns false.
        /// </summary>
        private bool updateVenta(Carro carro)
        {
            using var connection = new SQLiteConnection(connectionString);
            connection.Open();

            using var transaction = connection.BeginTransaction();
            try
            {
                // Every character must be a letter or digit. char.IsLetterOrDigit accepts Unicode
                // letters such as 'ñ' but rejects '_' and spaces. An empty name passes because All
                // is true on an empty sequence, and a null name throws here and ends in the catch
                // below.
                if (!carro.TablaRegistrosTickets.All(c => char.IsLetterOrDigit(c)) ||
                    !carro.TablaRegistrosVentas.All(c => char.IsLetterOrDigit(c)))
                {
                    Carteles.PararTodo("ERROR INSERTANDO VENTA: POSIBLE INJECCION SQL");
                    return false;
                }

                // Creates both tables before the DELETE statements, which would otherwise fail for
                // a cart whose tables don't exist yet.
                if (!crearTablasVentasTickets(carro))
                    return false;

                // Eliminando fila de venta
                using (var command = new SQLiteCommand(
                    $"DELETE FROM {carro.TablaRegistrosTickets} WHERE NumeroTicket = @NumeroTicket",
                    connection))
                {
                    command.Parameters.AddWithValue("@NumeroTicket", carro.NumeroTicket);
                    // Deleting zero rows is not an error, so a ticket that was never saved is
                    // simply inserted fresh.
                    command.ExecuteNonQuery();
                }

                using (var command = new SQLiteCommand(
                    $"DELETE FROM {carro.TablaRegistrosVentas} WHERE NumeroTicket = @NumeroTicket",
                    connection))
                {
                    command.Parameters.AddWithValue("@NumeroTicket", carro.NumeroTicket);
                    // The product rows are removed as well, so items taken out of the cart don't
                    // remain after the rewrite.
                    command.ExecuteNonQuery();
                }

                // Insertar el Ticket
                using (var command = new SQLiteCommand(
                    $"INSERT INTO {carro.TablaRegistrosTickets} (NumeroTicket, Fecha, Total) VALUES (@NumeroTicket, @Fecha, @Total)",
                    connection))
                {
                    command.Parameters.AddWithValue("@NumeroTicket", carro.NumeroTicket);
                    command.Parameters.AddWithValue("@Total", carro.Total);
                    // Parameters are bound by name, so their order here need not match the column
                    // list.
                    command.Parameters.AddWithValue("@Fecha", carro.Fecha);

                    if (command.ExecuteNonQuery() == 0)
                    {
                        transaction.Rollback();
                        Carteles.Error("ERROR SQL REGISTROSDB REGISTRAR: NO SE PUDO INSERTAR REGISTRO");
                        return false;
                    }
                }

                // Guardar venta
                foreach (var producto in carro.Productos)
                {
                    using (var command = new SQLiteCommand(
                        $"INSERT INTO {carro.TablaRegistrosVentas} (NumeroTicket, CodigoProducto, Nombre, Precio, Cantidad, Total) VALUES (@NumeroTicket, @CodigoProducto, @Nombre, @Precio, @Cantidad, @Total)",
                        connection))
                    {
                        command.Parameters.AddWithValue("@NumeroTicket", carro.NumeroTicket);
                        command.Parameters.AddWithValue("@CodigoProducto", producto.Codigo);
                        command.Parameters.AddWithValue("@Nombre", producto.Nombre);
                        command.Parameters.AddWithValue("@Precio", producto.Precio);
                        command.Parameters.AddWithValue("@Cantidad", producto.Cantidad);
                        command.Parameters.AddWithValue("@Total", producto.Total);

                        if (command.ExecuteNonQuery() == 0)
                        {
                            transaction.Rollback();
                            Carteles.Error("ERROR SQL REGISTROSDB REGISTRAR: NO SE PUDO INSERTAR REGISTRO");
                            return false;
                        }
                    }
                }

                transaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                Carteles.Excepcion("RegistrosVentasDB", "insertarVenta", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes a new sale: one ticket row with the cart's number, date and total, then one
        /// product row per item, all in one transaction committed at the end. It does not look for
        /// an existing ticket with the same number; within GuardarVenta, existeRegistro does that
        /// before this is called.
        /// </summary>
        private bool insertarVenta(Carro carro)
        {
            using var connection = new SQLiteConnection(connectionString);
            connection.Open();


            // This check runs before the transaction begins and outside the try. A rejected name
            // returns false, while a null name throws out of this method.
            if (!carro.TablaRegistrosTickets.All(c => char.IsLetterOrDigit(c)) ||
                !carro.TablaRegistrosVentas.All(c => char.IsLetterOrDigit(c)))
            {
                Carteles.PararTodo("ERROR INSERTANDO VENTA: POSIBLE INJECCION SQL");
                return false;
            }

            using var transaction = connection.BeginTransaction();
            try
            { 
                // crearTablasVentasTickets commits on its own connection, so the tables it creates
                // stay even if this transaction later rolls back.
                if (!crearTablasVentasTickets(carro))
                    return false;

                // Insertar el Ticket
                using (var command = new SQLiteCommand(
                    $"INSERT INTO {carro.TablaRegistrosTickets} (NumeroTicket, Fecha, Total) VALUES (@NumeroTicket, @Fecha, @Total)",
                    connection))
                {
                    command.Parameters.AddWithValue("@NumeroTicket", carro.NumeroTicket);
                    command.Parameters.AddWithValue("@Total", carro.Total);
                    command.Parameters.AddWithValue("@Fecha", carro.Fecha);

                    // Affecting zero rows rolls back and returns false before any product is
                    // inserted.
                    if (command.ExecuteNonQuery() == 0)
                    {
                        transaction.Rollback();
                        Carteles.Error("ERROR SQL REGISTROSDB REGISTRAR: NO SE PUDO INSERTAR REGISTRO");
                        return false;
                    }
                }

                // Guardar venta
                foreach (var producto in carro.Productos)
                {
                    using (var command = new SQLiteCommand(
                        $"INSERT INTO {carro.TablaRegistrosVentas} (NumeroTicket, CodigoProducto, Nombre, Precio, Cantidad, Total) VALUES (@NumeroTicket, @CodigoProducto, @Nombre, @Precio, @Cantidad, @Total)",
                        connection))
                    {
                        command.Parameters.AddWithValue("@NumeroTicket", carro.NumeroTicket);
                        command.Parameters.AddWithValue("@CodigoProducto", producto.Codigo);
                        command.Parameters.AddWithValue("@Nombre", producto.Nombre);
                        command.Parameters.AddWithValue("@Precio", producto.Precio);
                        command.Parameters.AddWithValue("@Cantidad", producto.Cantidad);
                        command.Parameters.AddWithValue("@Total", producto.Total);

                        // One failed product insert rolls back the ticket row and every product
                        // already inserted in this call.
                        if (command.ExecuteNonQuery() == 0)
                        {
                            transaction.Rollback();
                            Carteles.Error("ERROR SQL REGISTROSDB REGISTRAR: NO SE PUDO INSERTAR REGISTRO");
                            return false;
                        }
                    }
                }


                transaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                Carteles.Excepcion("RegistrosVentasDB", "insertarVenta", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the cart's ticket table exists and already holds a row with
        /// carro.NumeroTicket. A missing table returns false instead of an error, so the first sale
        /// into a new table counts as not existing.
        /// </summary>
        private bool existeRegistro(Carro carro)
        {
            using var connection = new SQLiteConnection(connectionString);
            connection.Open();

            if (!carro.TablaRegistrosTickets.All(c => char.IsLetterOrDigit(c)))
            {
                Carteles.PararTodo("ERROR FATAL: POSIBLE INJECCION SQL EN NOMBRE TABLA TICKETS DE CARRO");
                return false;
            }

            // Checked first because a SELECT on a table that doesn't exist would throw.
            if(!existeTabla(carro.TablaRegistrosTickets))
                return false;
         
            using (var command = new SQLiteCommand(
                       $"SELECT * FROM {carro.TablaRegistrosTickets} WHERE NumeroTicket = @NumeroTicket",
                       connection))
            {
                command.Parameters.AddWithValue("@NumeroTicket", carro.NumeroTicket);
                using (var reader = command.ExecuteReader())
                    if (reader.Read())
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Looks the exact name up in sqlite_master. The type='table' filter leaves out indexes and
        /// views that might share the name.
        /// </summary>
        private bool existeTabla(string nombreTabla)
        {
            using var connection = new SQLiteConnection(connectionString);
            connection.Open();

            using (var command = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type='table' AND name=@nombreTabla", connection))
            {
                command.Parameters.AddWithValue("@nombreTabla", nombreTabla);
                using (var reader = command.ExecuteReader())
                    if (reader.HasRows)
                        return true;  
            }
            return false;
        }


        /// <summary>
        /// Adds one to the counter. It reads the current value through ObtenerNumeroTicket, which
        /// seeds 1 if the table is empty, and writes value + 1 to the row with Id = 1. With 7
        /// stored it writes 8; if no row has Id 1, the update affects zero rows and the method
        /// returns false.
        /// </summary>
        private bool incrementarNumeroTicket()
        {
            using var connection = new SQLiteConnection(connectionString);
            connection.Open();

            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    // ObtenerNumeroTicket runs on its own connection, separate from the
                    // transaction opened above. A -1 from it would be written here as 0.
                    int ultimoTicket = ObtenerNumeroTicket();
                    
                    using var command = new SQLiteCommand(@"UPDATE UltimoTicket SET NumeroTicket = @NumeroTicket WHERE Id = 1", connection);

                    command.Parameters.AddWithValue("@NumeroTicket", ultimoTicket + 1);
                    if (command.ExecuteNonQuery() == 0)
                    {
                        transaction.Rollback();
                        Carteles.Error("ERROR SQL INCREMENTANDO NUMERO TICKET: NO SE PUDO CREAR PRIMER TICKET");
                        return false;
                    }

                    transaction.Commit();

                    return true;


                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    Carteles.Excepcion("RegistrosVentasDB", "IncrementarNumeroTicket", ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Creates the cart's product table and ticket table if they are absent, in one transaction
        /// on its own connection. IF NOT EXISTS makes repeat calls for the same cart harmless. It
        /// returns false on an invalid name, or on any exception after rolling back.
        /// </summary>
        private bool crearTablasVentasTickets(Carro carro)
        {
            using var connection = new SQLiteConnection(connectionString);
            connection.Open();


            // Applies the same name check as the callers, because this method builds its own SQL
            // from the names.
            if (!carro.TablaRegistrosTickets.All(c => char.IsLetterOrDigit(c)) ||
                !carro.TablaRegistrosVentas.All(c => char.IsLetterOrDigit(c)) )
            {
                Carteles.PararTodo("ERROR FATAL: POSIBLE INJECCION SQL EN CREAR TABLAS VENTAS TICKETS");
                return false;
            }

            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    // CREAR TABLA ventas specifica
                    using (var command = new SQLiteCommand(@$"CREATE TABLE IF NOT EXISTS {carro.TablaRegistrosVentas} (
                                                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                            NumeroTicket INTEGER NOT NULL DEFAULT 1,
                                                            CodigoProducto TEXT NOT NULL,
                                                            Nombre TEXT NOT NULL,
                                                            Precio REAL NOT NULL,
                                                            Cantidad REAL NOT NULL,
                                                            Total REAL NOT NULL
                                                        )", connection))
                    {
                        // Product rows link to their ticket through NumeroTicket; Id is only the
                        // row key.
                        command.ExecuteNonQuery();
                    }

                    // CREAR TABLA tickets specifica
                    using (var command = new SQLiteCommand(@$"CREATE TABLE IF NOT EXISTS {carro.TablaRegistrosTickets} (
                                                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                            NumeroTicket INTEGER NOT NULL DEFAULT 1,
                                                            Fecha DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                                                            Total REAL NOT NULL
                                                        )", connection))
                    {
                        // NumeroTicket has no UNIQUE constraint, so rows with the same number can
                        // coexist. In GuardarVenta, existeRegistro is the check made before
                        // inserting.
                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    Carteles.Excepcion("RegistrosVentasDB", "crearTablasVentasTickets", ex.Message);
                    return false;
                }

            }
        }
    }
}
