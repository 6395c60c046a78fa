/*
 * Sets up a SQLite sales ledger and writes sales to it: a master table that lists the per-period
 * table names, a single-row counter of the last ticket, and, per cart, one table of tickets and
 * one of sold product lines. The nested helpers each build the same connection string from the
 * database path and open a new connection per call. Each write runs inside its own transaction,
 * and every failure is reported through Carteles and returned as false, null or -1 rather than
 * thrown. The master tables must exist before any helper reads or writes them, and a cart's own
 * tables before its rows are inserted. Cart checks compare the cart's ticket number and date
 * against the stored last ticket before anything is written.
 */
using Gestion4.Herramientas;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace Gestion4.RegistrosVentas
{
    /// <summary>
    /// Entry point that holds the database path in connection-string form and delegates table
    /// creation to CreadorTablas.
    /// </summary>
    public class RegistroDeVentas3
    {
        private string connectionString;
        /// <summary>
        /// Built from the same dbPath as the outer connection string, so both point at the same
        /// database file.
        /// </summary>
        private CreadorTablas creadorTablas;

        /// <summary>
        /// dbPath is concatenated into the connection string as given, with no quoting, so a path
        /// containing a semicolon would split into extra connection-string keywords.
        /// </summary>
        public RegistroDeVentas3(string dbPath)
        {
            connectionString = "Data Source=" + dbPath + ";Version=3;";
            creadorTablas = new CreadorTablas(dbPath);
        }

        /// <summary>
        /// Creates only the two master tables; a cart's own tables are created separately by
        /// CrearTablasRegistro. Returns false exactly when that creation failed and was already
        /// reported.
        /// </summary>
        public bool Iniciar()
        {
            if (!creadorTablas.CrearTablasPrincipales())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        ///     CrearTablas crea las tablas principales "RegistroDeVentas" y "UltimoTicket",
        ///     luego asegura que tengan la estructura final crando las tablas que llevan registro
        ///     de los tickets y las ventas en forma de columnas.
        /// </summary>
        private class CreadorTablas
        {
            private string connectionString;

            public CreadorTablas(string dbPath)
            {
                connectionString = "Data Source=" + dbPath + ";Version=3;";
            }

            /// <summary>
            /// Because both statements use CREATE TABLE IF NOT EXISTS, calling this on every start
            /// is harmless: existing tables and their rows are left as they are.
            /// </summary>
            public bool CrearTablasPrincipales()
            {
                using var connection = new SQLiteConnection(connectionString);
                connection.Open();

                // Both tables are created in one transaction, so a failure on the second leaves
                // neither committed.
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        //Crea la tabla registros de ventas
                        using var createTablasRegistroVenta = new SQLiteCommand(
                        @"CREATE TABLE IF NOT EXISTS RegistrosDeVentas (
                                                                Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                                NombreTablaRegistros TEXT NOT NULL,
                                                                NombreTablaTickets TEXT NOT NULL,
                                                                FechaInicio DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
                                                            )", connection);
                        createTablasRegistroVenta.ExecuteNonQuery();

                        //Crea la tabla que lleva registro del ultimo ticket
                        using var createTablaUltimoTicket = new SQLiteCommand(
                            @"CREATE TABLE IF NOT EXISTS UltimoTicket (
                                                                    Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                                    NumeroTicket INTEGER NOT NULL DEFAULT 1,
                                                                    Fecha DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
                                                                )", connection);
                        createTablaUltimoTicket.ExecuteNonQuery();

                        // Reached only when both statements ran without throwing; the method
                        // reports success only after the commit.
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Rolls back whatever the first statement did before reporting, so a
                        // partial schema is not left behind.
                        transaction.Rollback();
                        Carteles.Excepcion("RegistroDeVentas3", "CrearTablasPrincipales", ex.Message);
                        return false;
                    }
                }
            }

            /// <summary>
            /// Table names cannot be passed as SQL parameters, so they are concatenated into the
            /// statements; this check limits them to ASCII letters, digits and underscores. For
            /// example "Ventas_05" passes, while "Ventas 05" (space) or "Ventas-05" (hyphen) fail,
            /// as do null, empty and whitespace-only names.
            /// </summary>
            private bool isValidTableName(string tableName)
            {
                return !string.IsNullOrWhiteSpace(tableName) &&
                       Regex.IsMatch(tableName, @"^[a-zA-Z0-9_]+$");
            }

            /// <summary>
            /// Creates the sales-line table and the ticket table named by the cart; both names are
            /// checked first, and nothing is opened if either one fails.
            /// </summary>
            public bool CrearTablasRegistro(Carro carro)
            {
                // Validation must precede the string concatenation below, since the names end up
                // verbatim in the CREATE statements.
                if (!isValidTableName(carro.TablaRegistrosTickets) || !isValidTableName(carro.TablaRegistrosVentas))
                {
                    Carteles.Error("Nombre de la/s tabla/s inválido/s.");
                    return false;
                }

                using var connection = new SQLiteConnection(connectionString);
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        //Crea los registros de venta en la tabla
                        using (var createCommand = new SQLiteCommand(
                            "CREATE TABLE IF NOT EXISTS " + carro.TablaRegistrosVentas + $@" (
                                                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                            NumeroTicket INTEGER NOT NULL DEFAULT 1,
                                                            CodigoProducto TEXT NOT NULL,
                                                            Nombre TEXT NOT NULL,
                                                            Precio REAL NOT NULL,
                                                            Cantidad REAL NOT NULL,
                                                            Total REAL NOT NULL
                                                        )", connection))
                        {
                            // The sales-line table keeps NumeroTicket on every row, which is what
                            // ties each product line to its row in the ticket table.
                            createCommand.ExecuteNonQuery();
                        }

                        //Crea los tickets en la tabla
                        using (var createCommand = new SQLiteCommand(
                            "CREATE TABLE IF NOT EXISTS " + carro.TablaRegistrosTickets + $@" (
                                                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                            NumeroTicket INTEGER NOT NULL DEFAULT 1,
                                                            Fecha DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                                                            Total REAL NOT NULL
                                                        )", connection))
                        {
                            createCommand.ExecuteNonQuery();
                        }
                        // Both tables are committed together; if the second CREATE throws, the
                        // first is rolled back as well.
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        Carteles.Excepcion("RegistroDeVentas3", "CrearTablasRegistro", ex.Message);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        ///     RegistradorDeFilasSQL se encarga de registrar las filas de los TICKETS Y PRODUCTOS 
        ///     En las tablas especificadas y ACTUALIZAR las filas de la tabla principal "RegistroDeVentas"
        /// </summary>
        private class RegistradorDeFilas
        {
            private string connectionString;

            private bool isValidTableName(string tableName)
            {
                return !string.IsNullOrWhiteSpace(tableName) &&
                       Regex.IsMatch(tableName, @"^[a-zA-Z0-9_]+$");
            }

            /// <summary>
            /// Shared guard for both insert methods; it reports the error itself, so callers only
            /// need to return false.
            /// </summary>
            private bool nombresValidosTablas(Carro carro)
            {
                if (!isValidTableName(carro.TablaRegistrosVentas) || !isValidTableName(carro.TablaRegistrosTickets))
                {
                    Carteles.Error("Nombre de la/s tabla/s inválido/s.");
                    return false;
                }

                return true;
            }
            /// <summary>
            /// Stores only the connection string; each insert method opens and disposes its own
            /// connection.
            /// </summary>
            public RegistradorDeFilas(string dbPath)
            {
                connectionString = "Data Source=" + dbPath + ";Version=3;";
            }

            /// <summary>
            /// Registra un carro en las tablas principales
            /// </summary>
            /// <param name="carro"></param>
            public bool RegistrarEnTablasPrincipales(Carro carro)
            {
                // Returns before any connection is opened when a name is invalid, so no empty
                // transaction is started.
                if (!nombresValidosTablas(carro))
                {
                    return false;
                }

                // No duplicate check is made: each call inserts a new row, so registering the same
                // cart twice yields two rows in RegistrosDeVentas.
                using var connection = new SQLiteConnection(connectionString);
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        //Registra la tabla al registro de ventas
                        using (var command = new SQLiteCommand(
                            $"INSERT INTO RegistrosDeVentas (NombreTablaRegistros, NombreTablaTickets, FechaInicio) VALUES (@NombreTablaRegistros, @NombreTablaTickets, @FechaInicio)", connection))
                        {
                            command.Parameters.AddWithValue("@NombreTablaRegistros", carro.TablaRegistrosVentas);
                            command.Parameters.AddWithValue("@NombreTablaTickets", carro.TablaRegistrosTickets);
                            // FechaInicio is truncated to the first day of the cart's month at
                            // midnight; a cart dated the 17th at 15:40 stores the 1st of that
                            // month at 00:00.
                            command.Parameters.AddWithValue("@FechaInicio", new DateTime(carro.Fecha.Year, carro.Fecha.Month, 1));

                            // An insert that reports zero affected rows is treated like an
                            // exception: rolled back, reported and returned as false.
                            if (command.ExecuteNonQuery() == 0)
                            {
                                transaction.Rollback();
                                Carteles.Error("ERROR SQL REGISTROSDB REGISTRAR: NO SE PUDO INSERTAR REGISTRO");
                                return false;
                            }
                        }
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        Carteles.Excepcion("RegistroDeVentas3", "RegistrarEnTablasPrincipales", ex.Message);
                        return false;
                    }
                }
            }

            /// <summary>
            /// Registra los productos en el carro en la tabla de registro
            /// </summary>
            /// <param name="carro"></param>
            /// <returns></returns>
            public bool RegistrarElementosCarro(Carro carro)
            {
                // The table names are interpolated into the INSERT statements below, so this check
                // must run first.
                if (!nombresValidosTablas(carro))
                {
                    return false;
                }

                using var connection = new SQLiteConnection(connectionString);
                connection.Open();
                // One transaction covers the ticket row and all its product rows, so a failure on
                // any line undoes the whole ticket and no half-written ticket remains.
                using var transaction = connection.BeginTransaction();

                try
                {
                    // Registrar ticket en la tabla de tickets del carro
                    using (var command = new SQLiteCommand(
                        $"INSERT INTO {carro.TablaRegistrosTickets} (NumeroTicket, Fecha, Total) VALUES (@NumeroTicket, @Fecha, @Total)", connection))
                    {
                        // The ticket number, total and date are taken from the cart as given;
                        // nothing here checks them against UltimoTicket or increments that
                        // counter.
                        command.Parameters.AddWithValue("@NumeroTicket", carro.NumeroTicket);
                        command.Parameters.AddWithValue("@Total", carro.Total);
                        command.Parameters.AddWithValue("@Fecha", carro.Fecha);

                        if (command.ExecuteNonQuery() == 0)
                        {
                            transaction.Rollback();
                            Carteles.Error("ERROR SQL REGISTROSDB REGISTRAR: NO SE PUDO INSERTAR REGISTRO");
                            return false;
                        }
                    }

                    // Registrar productos en detalle de ventas en carro
                    foreach (var producto in carro.Productos)
                    {
                        // A new command is built for each product; every line is inserted with the
                        // cart's ticket number so it can be matched to the ticket row above. With
                        // an empty product list only the ticket row is written.
                        using (var command = new SQLiteCommand(
                            $"INSERT INTO {carro.TablaRegistrosVentas} (NumeroTicket, CodigoProducto, Nombre, Precio, Cantidad, Total) VALUES (@NumeroTicket, @CodigoProducto, @Nombre, @Precio, @Cantidad, @Total)", connection))
                        {
                            command.Parameters.AddWithValue("@NumeroTicket", carro.NumeroTicket);
                            command.Parameters.AddWithValue("@CodigoProducto", producto.Codigo);
                            command.Parameters.AddWithValue("@Nombre", producto.Nombre);
                            command.Parameters.AddWithValue("@Precio", producto.Precio);
                            command.Parameters.AddWithValue("@Cantidad", producto.Cantidad);
                            // The line total is stored as the product supplies it and is not
                            // recomputed from price and quantity.
                            command.Parameters.AddWithValue("@Total", producto.Total);
                            if (command.ExecuteNonQuery() == 0)
                            {
                                transaction.Rollback();
                                Carteles.Error("ERROR SQL REGISTROSDB REGISTRAR: NO SE PUDO INSERTAR REGISTRO");
                                return false;
                            }
                        }
                    }
                    // Committed only after every product line succeeded; the using declarations
                    // then dispose the transaction and connection.
                    transaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    // Any exception, including one thrown midway through the product loop, rolls
                    // back the ticket row too.
                    transaction.Rollback();
                    Carteles.Excepcion("RegistroDeVentas3", "RegistrarElementosCarro", ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Snapshot of the UltimoTicket row; Fecha defaults to the moment the object is built
        /// unless it is set from the database.
        /// </summary>
        private class Ticket
        {
            public int Numero { get; set; }
            public DateTime Fecha { get; set; } = DateTime.Now;
        }

        /// <summary>
        /// Reads the last-ticket counter and, when the table is empty, seeds it with ticket 1 and
        /// the current time.
        /// </summary>
        private class TicketManager
        {
            private string connectionString;
            public TicketManager(string dbPath)
            {
                connectionString = "Data Source=" + dbPath + ";Version=3;";
            }

            /// <summary>
            /// Returns the first row of UltimoTicket; when the table is empty it inserts ticket 1
            /// dated now and returns that. Returns null only after the seed insert failed and both
            /// Carteles.Error or Carteles.Excepcion and Carteles.PararTodo were called.
            /// </summary>
            public Ticket? GetUltimoTicket()
            {
                using var connection = new SQLiteConnection(connectionString);
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    // SELECT * has no ORDER BY, so with several rows the one read is whichever
                    // SQLite returns first; only that row is used.
                    using (var command = new SQLiteCommand("SELECT * FROM UltimoTicket", connection, transaction))
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            // Returning here leaves the using blocks, which dispose the
                            // transaction without a commit; nothing has been written at this
                            // point.
                            if (reader.Read())
                            {
                                return new Ticket
                                {
                                    Numero = Convert.ToInt32(reader["NumeroTicket"]),
                                    Fecha = Convert.ToDateTime(reader["Fecha"])
                                };
                            }
                        }
                    }

                    try
                    {
                        using (var insertCommand = new SQLiteCommand("INSERT INTO UltimoTicket (NumeroTicket, Fecha) VALUES (@NumeroTicket, @Fecha)", connection))
                        {
                            // The same timestamp is written to the row and placed in the returned
                            // Ticket, so caller and database agree on the seed date.
                            var date = DateTime.Now;
                            insertCommand.Parameters.AddWithValue("@NumeroTicket", 1);
                            insertCommand.Parameters.AddWithValue("@Fecha", date);

                            if (insertCommand.ExecuteNonQuery() == 0)
                            {
                                transaction.Rollback();
                                Carteles.Error("ERROR SQL REGISTORVENTASDB: NO SE PUDO CREAR PRIMER TICKET");
                                Carteles.PararTodo("SE FUE TODO A LA MIERDA");
                                return null;
                            }

                            // The seed row is committed before the Ticket is returned, so later
                            // calls find it and take the read path above.
                            transaction.Commit();
                            return new Ticket
                            {
                                Numero = 1,
                                Fecha = date
                            };
                        }
                    }
                    catch (Exception ex)
                    {
                        // On failure the seed row is rolled back, the table stays empty, and the
                        // next call will try to seed again.
                        transaction.Rollback();
                        Carteles.Excepcion("RegistrosVentasDB", "ObtenerNumeroTicket", ex.Message);
                        Carteles.PararTodo("SE FUE TODO A LA MIERDA");
                        return null;
                    }
                }
            }

            /// <summary>
            /// Returns the number after the stored one, e.g. 41 stored gives 42; this read path
            /// writes nothing, so the counter does not advance. Returns -1 when the seed insert
            /// fails.
            /// </summary>
            public int GetSiguienteNumeroTicket()
            {
                using var connection = new SQLiteConnection(connectionString);
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    // The read shares the transaction opened above, so it runs on the same
                    // connection as the possible insert below.
                    int number = obtenerUltimoNumeroTicket(connection, transaction);
                    // A stored value of zero or below is treated like an empty table, so a row
                    // holding 1 is inserted and 2 is returned.
                    if (number > 0)
                    {
                        return number + 1;
                    }

                    try
                    {
                        using (var insertCommand = new SQLiteCommand("INSERT INTO UltimoTicket (NumeroTicket, Fecha) VALUES (@NumeroTicket, @Fecha)", connection))
                        {
                            insertCommand.Parameters.AddWithValue("@NumeroTicket", 1);
                            insertCommand.Parameters.AddWithValue("@Fecha", DateTime.Now);

                            if (insertCommand.ExecuteNonQuery() == 0)
                            {
                                transaction.Rollback();
                                Carteles.Error("ERROR SQL REGISTORVENTASDB: NO SE PUDO CREAR PRIMER TICKET");
                                Carteles.PararTodo("SE FUE TODO A LA MIERDA");
                                return -1;
                            }
                            transaction.Commit();
                            // The counter now holds 1, so the next number to use is 2.
                            return 2;   // el ultimo ticket guardado es 1
                        }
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
            /// Helper that returns -1 both for an empty table and as the fallback; callers treat
            /// any value not above zero as no ticket stored.
            /// </summary>
            private int obtenerUltimoNumeroTicket(SQLiteConnection connection, SQLiteTransaction transaction)
            {
                // Reads the first row only, the same way GetUltimoTicket does.
                using var command = new SQLiteCommand("SELECT * FROM UltimoTicket", connection, transaction);
                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return Convert.ToInt32(reader["NumeroTicket"]);
                    }
                }
                return -1;
            }
        }

        /// <summary>
        ///     Comprobador compara el carro que se quiere registrar con el carro que hay en BD
        ///     para asegurarse que el ticket y la fecha son mayores al la BD
        /// </summary>
        private class Comprobador
        {
            private string connectionString;
            private TicketManager ticketManager;
            /// <summary>
            /// Shares the database path with its TicketManager, so the comparison reads the same
            /// UltimoTicket table.
            /// </summary>
            public Comprobador(string dbPath)
            {
                connectionString = "Data Source=" + dbPath + ";Version=3;";
                ticketManager = new TicketManager(dbPath);
            }

            /// <summary>
            /// Accepts a cart only if its date is not earlier than the stored ticket's date and its
            /// ticket number is strictly greater. With 41 stored, a cart numbered 41 is rejected
            /// and 42 is accepted.
            /// </summary>
            public bool EsCarroValido(Carro carro)
            {
                // Reading the last ticket can write: on an empty table this seeds ticket 1 dated
                // now, so the first cart must carry number 2 or higher and a date no earlier than
                // that moment.
                Ticket? ticket = ticketManager.GetUltimoTicket();
                if (ticket == null)
                {
                    return false;
                }

                // An equal date passes; only a strictly earlier cart date is refused.
                if (carro.Fecha < ticket.Fecha)
                {
                    Carteles.Error("ERROR REGISTRANDO CARRO: NO SE PUEDDE REGISTRAR PORQUE TIENE FECHA ANTIGUA, COMPROBAR FECHA COMPUTADORA");
                    return false;
                }

                // Equal numbers are refused, so two carts cannot both be accepted against the same
                // stored ticket number.
                if (carro.NumeroTicket <= ticket.Numero)
                {
                    Carteles.Error("ERROR REGISTRANDO CARRO: NO SE PUEDE REGISTAR PORQUE NUMERO TICKET MENOR IGUAL A ULTIMO NUMERO TICKET");
                    return false;
                }
                return true;

            }
        }
    }
}
