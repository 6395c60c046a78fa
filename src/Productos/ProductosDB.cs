/*
 * Keeps a product catalog in a SQLite database. The Productos table holds the products, and the
 * Codigos table maps any scanned code to the product code it points to, including one row that
 * maps each product's own code to itself. The constructor builds the connection string once and
 * creates the tables. Every other method opens its own connection, and each writing method runs
 * inside one transaction that is rolled back and reported through Carteles on a failed check or an
 * exception, returning false. Lookups by code read Codigos first and then Productos, which is why
 * adding a product also writes its self row and deleting it removes every row pointing to it.
 */
using Gestion4.Herramientas;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;

namespace Gestion4.Productos
{
    /// <summary>
    /// Data-access class over one SQLite file. It holds no open connection between calls, so each
    /// public method stands alone and can be called in any order after construction.
    /// </summary>
    public class ProductosDB
    {
        /// <summary>
        /// Built once in the constructor from the given path. Every method opens a fresh
        /// SQLiteConnection with it and disposes that connection before returning.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Cached result of the last GetAllProductos call. It starts empty and is not updated by
        /// the add, update or delete methods, so it can be stale after any write.
        /// </summary>
        private List<Producto> listaProductos = new List<Producto>();
        /// <summary>
        /// Returns the current list object itself. GetAllProductos replaces the field with a new
        /// list instead of filling the old one, so a reference taken before a refresh keeps the
        /// older contents.
        /// </summary>
        public List<Producto> ListaProductos => listaProductos;

        public ProductosDB(string dbPath)
        {
            // Version=3 selects the SQLite 3 file format. The path goes straight into the
            // connection string, so a path containing ';' would be read as extra connection
            // keywords.
            connectionString = $"Data Source={dbPath};Version=3;";

            // The tables must exist before any other method runs its SQL. The bool result is
            // ignored here, so a failure only shows through the Carteles.Excepcion report and
            // later query errors.
            CreateTable();
        }

        /// <summary>
        /// Maps the current row of a reader positioned on a SELECT * FROM Productos row into a new
        /// Producto. Callers must have called Read() and got true first. Codigo is stored in a TEXT
        /// column but converted with Convert.ToInt64, so a code holding non-digit text makes this
        /// throw a FormatException.
        /// </summary>
        private Producto leerProducto(SQLiteDataReader reader)
        {
            return new Producto
            {
                Id = Convert.ToInt32(reader["Id"]),
                Nombre = reader["Nombre"] != null ? reader["Nombre"].ToString() : string.Empty,
                Precio = Convert.ToDouble(reader["Precio"]),
                Stock = Convert.ToDouble(reader["Stock"]),
                Codigo = Convert.ToInt64(reader["Codigo"]),
                FechaCreacion = Convert.ToDateTime(reader["FechaCreacion"]),
                FechaModificacion = Convert.ToDateTime(reader["FechaModificacion"])
            };
        }

        /// <summary>
        /// Creates Productos, Codigos and RegistrosDeVentas if they are missing, all in one
        /// transaction, so either all three statements succeed or none of them is kept. IF NOT
        /// EXISTS makes repeated construction against the same file harmless and leaves existing
        /// tables unchanged.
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
                        // Codigo has no UNIQUE constraint at the SQL level. Uniqueness of product
                        // codes rests only on the check that AddProducto runs before inserting.
                        // FechaCreacion and FechaModificacion defaults apply only when an insert
                        // omits them, and the inserts below always supply them.
                        using (var cmdProductos = new SQLiteCommand(
                            @"CREATE TABLE IF NOT EXISTS Productos (
                                                    Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                    Codigo TEXT NOT NULL,
                                                    Nombre TEXT NOT NULL,
                                                    Precio REAL NOT NULL,
                                                    Stock REAL NOT NULL,
                                                    FechaCreacion DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                                                    FechaModificacion DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
                                                    
                                                )", connection))
                            cmdProductos.ExecuteNonQuery();

                        // Each row says that scanning Codigo should find the product whose
                        // Productos.Codigo equals Apunta. A product's own code is stored with
                        // Codigo equal to Apunta, and extra alias codes have Codigo different from
                        // Apunta.
                        using (var cmdCodigos = new SQLiteCommand(
                            @"CREATE TABLE IF NOT EXISTS Codigos (
                                                    Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                    Codigo TEXT NOT NULL,
                                                    Apunta TEXT NOT NULL
                                                )", connection))
                            cmdCodigos.ExecuteNonQuery();

                        using (var cmdRegistro = new SQLiteCommand(
                            @"CREATE TABLE IF NOT EXISTS RegistrosDeVentas (
                                                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                            Nombre TEXT NOT NULL,
                                                            FechaInicio DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
                                                        )", connection))
                            cmdRegistro.ExecuteNonQuery();

                        // Commit is reached only if all three CREATE statements ran without
                        // throwing. Any exception jumps to the catch block, which rolls back the
                        // whole batch.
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
        /// Inserts one product and its self row in Codigos atomically. It returns false without
        /// writing anything if the code is already used as a product code, as an alias or as an
        /// alias target. For example, if code 500 already exists as an alias pointing to 100,
        /// adding a product with Codigo 500 is rejected by the second half of the UNION.
        /// </summary>
        public bool AddProducto(Producto producto)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        //              COMPROBAR ANTES SI EL CODIGO YA EXITE
                        using (var cmdCodigoRegistrado = new SQLiteCommand(
                            @"SELECT Codigo, Nombre FROM Productos WHERE Codigo = @Codigo
                        UNION
                        SELECT NULL AS Codigo, NULL AS Nombre FROM Codigos WHERE Codigo = @Codigo OR Apunta = @Codigo
                        ", connection))
                        {
                            // The same parameter feeds both halves of the UNION. Any returned row,
                            // whichever table it came from, means the code is taken, so only the
                            // presence of a row is tested, not its values.
                            cmdCodigoRegistrado.Parameters.AddWithValue("@Codigo", producto.Codigo);

                            using (var reader = cmdCodigoRegistrado.ExecuteReader())
                            {
                                if (reader.Read())
                                {
                                    // The transaction must be rolled back explicitly before the
                                    // early return. The reader is still open at this point, but
                                    // nothing has been written yet.
                                    transaction.Rollback();
                                    Carteles.Error("ERROR REGISTRANDO PRODUCTO: PRODUCTO YA REGISTRADO");

                                    return false;
                                }
                            }
                        }


                        //                  INSERCCION DE PRODUCTO
                        using (var cmdInsert = new SQLiteCommand("INSERT INTO Productos (Nombre, Precio, Stock, Codigo, FechaCreacion, FechaModificacion) VALUES (@Nombre, @Precio, @Stock, @Codigo, @FechaCreacion, @FechaModificacion)", connection))
                        {
                            cmdInsert.Parameters.AddWithValue("@Nombre", producto.Nombre);
                            cmdInsert.Parameters.AddWithValue("@Precio", producto.Precio);
                            cmdInsert.Parameters.AddWithValue("@Stock", producto.Stock);
                            cmdInsert.Parameters.AddWithValue("@Codigo", producto.Codigo);
                            cmdInsert.Parameters.AddWithValue("@FechaCreacion", producto.FechaCreacion);
                            cmdInsert.Parameters.AddWithValue("@FechaModificacion", producto.FechaModificacion);

                            // For a plain INSERT ... VALUES, ExecuteNonQuery reports the number of
                            // rows inserted. Zero is handled as a failure even though a constraint
                            // error would normally throw and land in the catch block instead.
                            if (cmdInsert.ExecuteNonQuery() == 0)
                            {
                                transaction.Rollback();
                                Carteles.Error("ERROR SQL PRODUCTODB CREAR PRODUCTO: NO SE PUDO INSERTAR PRODUCTO");
                                return false;
                            }
                        }

                        //                  INSERCION DE CODIGO
                        using (var cmdInsert = new SQLiteCommand("INSERT INTO Codigos (Codigo, Apunta) VALUES (@Codigo, @Apunta)", connection))
                        {
                            // Writes the self row (Codigo = Apunta = the product code).
                            // GetProductoByCodigo needs this row to find the product by its own
                            // code, and DeleteProducto fails if no Codigos row points to the code.
                            cmdInsert.Parameters.AddWithValue("@Codigo", producto.Codigo);
                            cmdInsert.Parameters.AddWithValue("@Apunta", producto.Codigo.ToString());
                            if (cmdInsert.ExecuteNonQuery() == 0)
                            {
                                transaction.Rollback();
                                Carteles.Error("ERROR SQL PRODUCTODB CREAR PRODUCTO: NO SE PUDO INSERTAR CODIGO");
                                return false;
                            }
                        }

                        // The product and its self row become visible together. A failure in
                        // either insert rolls both back.
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        Carteles.Excepcion("ProductoDB", "AddProducto", ex.Message);

                        return false;
                    }
                }
            }
        }


        /// <summary>
        /// Batch form of AddProducto. All products are inserted in one transaction, so a single
        /// duplicate or failed insert discards the whole list. An empty list commits nothing and
        /// returns true.
        /// </summary>
        public bool AddProducto(List<Producto> productos)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // Each check runs on the same connection and transaction as the earlier
                        // inserts, so it sees products added earlier in this loop. A code that
                        // appears twice in the list is therefore rejected on its second
                        // occurrence, and the whole batch is rolled back.
                        foreach (Producto producto in productos)
                        {
                            //              COMPROBAR ANTES SI EL CODIGO YA EXITE
                            using (var cmdCodigoRegistrado = new SQLiteCommand(
                                @"SELECT Codigo, Nombre FROM Productos WHERE Codigo = @Codigo
                        UNION
                        SELECT NULL AS Codigo, NULL AS Nombre FROM Codigos WHERE Codigo = @Codigo OR Apunta = @Codigo
                        ", connection))
                            {
                                cmdCodigoRegistrado.Parameters.AddWithValue("@Codigo", producto.Codigo);

                                using (var reader = cmdCodigoRegistrado.ExecuteReader())
                                {
                                    if (reader.Read())
                                    {
                                        Carteles.Debug($"CODIGO REPETIDO: {producto.Codigo}");
                                        transaction.Rollback();
                                        // Reads the conflicting row before the reader is disposed.
                                        // When the row comes from the Codigos half of the UNION,
                                        // both columns are NULL, and the message shows empty
                                        // values there.
                                        Carteles.Error($"ERROR REGISTRANDO PRODUCTOS: PRODUCTO YA REGISTRADO\n\nNOMBRE: {reader["Nombre"]}\nCODIGO:{reader["Codigo"]}");
                                        return false;
                                    }
                                }
                            }


                            //                  INSERCCION DE PRODUCTO
                            using (var cmdInsert = new SQLiteCommand("INSERT INTO Productos (Nombre, Precio, Stock, Codigo, FechaCreacion, FechaModificacion) VALUES (@Nombre, @Precio, @Stock, @Codigo, @FechaCreacion, @FechaModificacion)", connection))
                            {
                                cmdInsert.Parameters.AddWithValue("@Nombre", producto.Nombre);
                                cmdInsert.Parameters.AddWithValue("@Precio", producto.Precio);
                                cmdInsert.Parameters.AddWithValue("@Stock", producto.Stock);
                                cmdInsert.Parameters.AddWithValue("@Codigo", producto.Codigo);
                                cmdInsert.Parameters.AddWithValue("@FechaCreacion", producto.FechaCreacion);
                                cmdInsert.Parameters.AddWithValue("@FechaModificacion", producto.FechaModificacion);

                                if (cmdInsert.ExecuteNonQuery() == 0)
                                {
                                    transaction.Rollback();
                                    Carteles.Error("ERROR SQL PRODUCTODB CREAR PRODUCTOS: NO SE PUDO INSERTAR PRODUCTO");
                                    return false;
                                }
                            }

                            //                  INSERCION DE CODIGO
                            using (var cmdInsert = new SQLiteCommand("INSERT INTO Codigos (Codigo, Apunta) VALUES (@Codigo, @Apunta)", connection))
                            {
                                // Codigo is bound here as a string. Both columns are TEXT, so the
                                // stored row is meant to match what the single-product overload
                                // writes.
                                cmdInsert.Parameters.AddWithValue("@Codigo", producto.Codigo.ToString());
                                cmdInsert.Parameters.AddWithValue("@Apunta", producto.Codigo.ToString());
                                if (cmdInsert.ExecuteNonQuery() == 0)
                                {
                                    transaction.Rollback();
                                    Carteles.Error("ERROR SQL PRODUCTODB CREAR PRODUCTOS: NO SE PUDO INSERTAR CODIGO");
                                    return false;
                                }
                            }
                        }

                        // Reached only after every product in the list has passed its check and
                        // both of its inserts.
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        Carteles.Excepcion("ProductoDB", "AddProducto<list>", ex.Message);

                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Reloads every product into a fresh list and only then swaps it into the cached field. If
        /// a read throws, the exception propagates and the previous cache stays in place. Rows are
        /// kept in whatever order SQLite returns them.
        /// </summary>
        public void GetAllProductos()
        {
            List<Producto> lista = new List<Producto>();

            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                using (var cmdGetALL = new SQLiteCommand("SELECT * FROM Productos", connection))
                using (var reader = cmdGetALL.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        lista.Add(leerProducto(reader));
                    }
                }
            }

            this.listaProductos = lista;
        }

        /// <summary>
        /// Looks a product up by its row Id, not by its code. It returns null when no row matches,
        /// so callers must check the result. No transaction is used because this only reads.
        /// </summary>
        public Producto GetProductoById(int id)
        {
            Producto producto = null!;
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                using (var cmdGetR = new SQLiteCommand("SELECT * FROM Productos WHERE Id = @Id", connection))
                {
                    cmdGetR.Parameters.AddWithValue("@Id", id);

                    using (var reader = cmdGetR.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            producto = leerProducto(reader);
                        }
                    }
                }
            }

            return producto;
        }

        /// <summary>
        /// Runs one query per id over a single connection and collects the hits in input order. Ids
        /// with no row are skipped silently, so the result can be shorter than the input. Repeated
        /// ids produce repeated entries, and an empty input gives an empty list.
        /// </summary>
        public List<Producto> GetProductoById(List<int> ids)
        {
            List<Producto> productos = new List<Producto>();

            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                foreach (int id in ids)
                {

                    using (var cmdGetR = new SQLiteCommand("SELECT * FROM Productos WHERE Id = @Id", connection))
                    {
                        cmdGetR.Parameters.AddWithValue("@Id", id);

                        using (var reader = cmdGetR.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                productos.Add(leerProducto(reader));
                            }
                        }
                    }
                }
            }

            return productos;
        }

        /// <summary>
        /// Two-step lookup that resolves both a product's own code and any alias. For example,
        /// scanning 123 finds the Codigos row (123 → 100), and the method then returns the product
        /// whose Codigo is 100. Scanning 100 finds the self row (100 → 100). It returns null if the
        /// code is not in Codigos, or if the target product row no longer exists.
        /// </summary>
        public Producto GetProductoByCodigo(long codigo)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                //BUSCAR EN CODIGOS
                long codigoApuntado;

                using (var cmdGetR = new SQLiteCommand("SELECT * FROM Codigos WHERE Codigo = @Codigo", connection))
                {
                    cmdGetR.Parameters.AddWithValue("@Codigo", codigo);

                    using (var reader = cmdGetR.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // Apunta is a TEXT column, and Convert.ToInt64 parses it. If several
                            // Codigos rows share this Codigo, only the first one returned is used.
                            codigoApuntado = Convert.ToInt64(reader["Apunta"]);
                        }
                        else
                        {
                            // A code that exists only in Productos, with no Codigos row, is not
                            // found here. This is why every insert path also writes the self row.
                            return null!;
                        }
                    }
                }



                // The second query reuses the name cmdGetR in a new using scope. The first command
                // and its reader are already disposed when it runs.
                using (var cmdGetR = new SQLiteCommand("SELECT * FROM Productos WHERE Codigo = @Codigo", connection))
                {
                    cmdGetR.Parameters.AddWithValue("@Codigo", codigoApuntado);

                    using (var reader = cmdGetR.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return leerProducto(reader);
                        }
                    }
                }
            }

            return null!;
        }

        /// <summary>
        /// List form of GetProductoByCodigo, using one connection for all codes. Unknown codes and
        /// codes whose target product is missing are skipped rather than returned as null. Results
        /// follow input order, and two aliases of the same product each add their own copy of it.
        /// </summary>
        public List<Producto> GetProductoByCodigo(List<long> codigos)
        {
            List<Producto> productos = new List<Producto>();

            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                foreach (long codigo in codigos)
                {
                    long codigoApuntado;

                    using (var cmdGetR = new SQLiteCommand("SELECT * FROM Codigos WHERE Codigo = @Codigo", connection))
                    {
                        cmdGetR.Parameters.AddWithValue("@Codigo", codigo);

                        using (var reader = cmdGetR.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                codigoApuntado = Convert.ToInt64(reader["Apunta"]);
                            }
                            else
                            {
                                // Skips to the next input code. codigoApuntado is left unassigned
                                // on this path, which the compiler accepts because the code that
                                // uses it is never reached.
                                continue;
                            }
                        }
                    }


                    using (var cmdGetR = new SQLiteCommand("SELECT * FROM Productos WHERE Codigo = @Codigo", connection))
                    {
                        cmdGetR.Parameters.AddWithValue("@Codigo", codigoApuntado);

                        using (var reader = cmdGetR.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                productos.Add(leerProducto(reader));
                            }
                        }
                    }
                }
            }

            return productos;
        }


        /// <summary>
        /// Adds an alias so that scanning codigo finds producto. It is rejected if codigo already
        /// appears as the Codigo of any Codigos row. That includes a code that is some product's
        /// own code, since AddProducto gives every product a self row. It does not check that
        /// producto exists in Productos.
        /// </summary>
        public bool ApuntarCodigoProducto(long codigo, Producto producto)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {

                        // The query also returns every row that points to producto. The loop only
                        // rejects on a Codigo equal to the new code, so those extra rows are read
                        // and ignored. Each Codigo is parsed with Convert.ToInt64, so a
                        // non-numeric stored code makes this throw and land in the catch block.
                        using (var cmdCheck = new SQLiteCommand("SELECT * FROM Codigos WHERE Apunta = @Apunta OR Codigo = @Codigo", connection))
                        {
                            cmdCheck.Parameters.AddWithValue("@Apunta", producto.Codigo);
                            cmdCheck.Parameters.AddWithValue("@Codigo", codigo);

                            using (var reader = cmdCheck.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    if (Convert.ToInt64(reader["Codigo"]) == codigo)
                                    {
                                        transaction.Rollback();
                                        Carteles.Error("ERROR APUNTANDO PRODUCTO SQL: CODIGO YA ESTA APUNTANDO");
                                        return false;
                                    }
                                }
                            }
                        }

                        //                  INSERCION DE CODIGO
                        using (var cmdInsert = new SQLiteCommand("INSERT INTO Codigos (Codigo, Apunta) VALUES (@Codigo, @Apunta)", connection))
                        {
                            cmdInsert.Parameters.AddWithValue("@Codigo", codigo);
                            // Apunta stores the product's own code, so the alias keeps working
                            // only while that product keeps the same Codigo.
                            cmdInsert.Parameters.AddWithValue("@Apunta", producto.Codigo);

                            if (cmdInsert.ExecuteNonQuery() == 0)
                            {
                                transaction.Rollback();
                                Carteles.Error("ERROR APUNTANDO PRODUCTODB: NO SE PUDO APUNTAR CODIGO");
                                return false;
                            }
                        }

                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        Carteles.Excepcion("ProductoDB", "ApuntarCodigo", ex.Message);

                        return false;
                    }
                }
            }
        }


        /// <summary>
        /// Removes one alias of producto. It first confirms that codigo is currently an alias of
        /// this product, meaning a row with Apunta equal to the product code and Codigo different
        /// from it. The product's self row can therefore never be removed this way. For example,
        /// with rows (100→100) and (123→100), passing 123 deletes the (123→100) row, while passing
        /// 100 fails with CODIGO NO ENCONTRADO.
        /// </summary>
        public bool DesapuntarCodigoProducto(long codigo, Producto producto)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        bool check = false;

                        // The same parameter is compared twice. It selects rows pointing to the
                        // product while excluding the self row.
                        using (var cmdCheck = new SQLiteCommand("SELECT * FROM Codigos WHERE Apunta = @Apunta AND Codigo <> @Apunta", connection))
                        {
                            cmdCheck.Parameters.AddWithValue("@Apunta", producto.Codigo);

                            using (var reader = cmdCheck.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    if (Convert.ToInt64(reader["Codigo"]) == codigo)
                                    {
                                        check = true; break;
                                    }
                                }
                            }
                        }

                        if (!check)
                        {
                            transaction.Rollback();
                            Carteles.Error("ERROR DESAPUNTANDO CODIGO: CODIGO NO ENCONTRADO");
                            return false;
                        }

                        //                  ELIMINACION DE CODIGO
                        using (var cmdInsert = new SQLiteCommand("DELETE FROM Codigos WHERE Codigo = @Codigo", connection))
                        {
                            cmdInsert.Parameters.AddWithValue("@Codigo", codigo);

                            if (cmdInsert.ExecuteNonQuery() == 0)
                            {
                                transaction.Rollback();
                                Carteles.Error("ERROR DESPUNTANDO PRODUCTO SQL: NO SE PUDO ELIMINAR EN DB");
                                return false;
                            }
                        }

                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        Carteles.Excepcion("ProductoDB", "DesapuntarCodigo", ex.Message);

                        return false;
                    }
                }
            }
        }


        /// <summary>
        /// Deletes every alias of producto in one statement while keeping its self row, so the
        /// product stays findable by its own code. It returns true even when the product had no
        /// aliases, because the affected-row count is not checked.
        /// </summary>
        public bool DesapuntarTodosCodigoProducto(Producto producto)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {

                        using (var cmdInsert = new SQLiteCommand("DELETE FROM Codigos WHERE Apunta = @Codigo AND Codigo <> @Codigo", connection))
                        {
                            cmdInsert.Parameters.AddWithValue("@Codigo", producto.Codigo);

                            cmdInsert.ExecuteNonQuery();
                        }

                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        Carteles.Excepcion("ProductoDB", "DesapuntarTOdosCodigoProducto", ex.Message);

                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the alias codes pointing to producto, excluding its own code. If the query or a
        /// Convert.ToInt64 parse fails, it reports the exception and returns an empty list, so an
        /// empty result does not by itself mean the product has no aliases.
        /// </summary>
        public List<long> ListarCodigosApuntanProducto(Producto producto)
        {
            List<long> list = new List<long>();

            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {

                        using (var cmdCheck = new SQLiteCommand("SELECT * FROM Codigos WHERE Apunta = @Apunta AND Codigo <> @Apunta", connection))
                        {
                            cmdCheck.Parameters.AddWithValue("@Apunta", producto.Codigo);

                            using (var reader = cmdCheck.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    list.Add(Convert.ToInt64(reader["Codigo"]));
                                }
                            }
                        }

                        // Nothing was written, so the commit only closes the read-only
                        // transaction.
                        transaction.Commit();

                        return list;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        Carteles.Excepcion("ProductoDB", "ListarTodosApuntaProducto", ex.Message);

                        return new List<long>();
                    }
                }
            }
        }

        /// <summary>
        /// Updates Nombre, Precio, Stock and FechaModificacion of the product found by
        /// producto.Codigo. Codigo is the lookup key, so it cannot be changed here, and
        /// FechaCreacion is never touched. It fails if no product has that code. An intermediate
        /// write and the final write run in one transaction, so either the new values are committed
        /// or the row stays as it was.
        /// </summary>
        public bool UpdateProducto(Producto producto)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {

                        // COMPROBACION DE EXISTENCIA
                        Producto productoInit;

                        using (var cmdExist = new SQLiteCommand("SELECT * FROM Productos WHERE Codigo = @Codigo", connection))
                        {
                            cmdExist.Parameters.AddWithValue("@Codigo", producto.Codigo);

                            using (var reader = cmdExist.ExecuteReader())
                            {
                                if (reader.Read())
                                {
                                    productoInit = leerProducto(reader);
                                }
                                else
                                {
                                    transaction.Rollback();
                                    Carteles.Error("ERROR MODIFICANDO PRODUCTO SQL: NO EXISTE PRODUCTO");
                                    return false;
                                }
                            }
                        }

                        // Changes only the local copy just read. The marked name is written by the
                        // next UPDATE, together with the stored Precio and Stock and the caller's
                        // FechaModificacion.
                        productoInit.Nombre += " MOD:" + Misc.RandomString(10);

                        // This first UPDATE writes the marked name into the row. Its row count is
                        // checked and reported with its own message before the real values are
                        // written.
                        using (var cmdUpdateComprobacion = new SQLiteCommand("UPDATE Productos SET Nombre = @Nombre, Precio = @Precio, Stock = @Stock, FechaModificacion = @FechaModificacion WHERE Codigo = @Codigo", connection))
                        {
                            cmdUpdateComprobacion.Parameters.AddWithValue("@Nombre", productoInit.Nombre);
                            cmdUpdateComprobacion.Parameters.AddWithValue("@Precio", productoInit.Precio);
                            cmdUpdateComprobacion.Parameters.AddWithValue("@Stock", productoInit.Stock);
                            cmdUpdateComprobacion.Parameters.AddWithValue("@Codigo", producto.Codigo);
                            cmdUpdateComprobacion.Parameters.AddWithValue("@FechaModificacion", producto.FechaModificacion);

                            if (cmdUpdateComprobacion.ExecuteNonQuery() == 0)
                            {
                                transaction.Rollback();
                                Carteles.Error("ERROR MODIFICANDO PRODUCTO SQL: NO SE PUDO UPDATE COMPROBACIONAL EN DB");
                                return false;
                            }
                        }



                        // Overwrites the marked name from the previous step with the caller's
                        // values inside the same transaction, so the " MOD:" name is never
                        // committed on success. If this step fails, the rollback also undoes the
                        // first UPDATE.
                        using (var cmdUpdate = new SQLiteCommand("UPDATE Productos SET Nombre = @Nombre, Precio = @Precio, Stock = @Stock, FechaModificacion = @FechaModificacion WHERE Codigo = @Codigo", connection))
                        {
                            cmdUpdate.Parameters.AddWithValue("@Nombre", producto.Nombre);
                            cmdUpdate.Parameters.AddWithValue("@Precio", producto.Precio);
                            cmdUpdate.Parameters.AddWithValue("@Stock", producto.Stock);
                            cmdUpdate.Parameters.AddWithValue("@Codigo", producto.Codigo);
                            cmdUpdate.Parameters.AddWithValue("@FechaModificacion", producto.FechaModificacion);

                            if (cmdUpdate.ExecuteNonQuery() == 0)
                            {
                                transaction.Rollback();
                                Carteles.Error("ERROR MODIFICANDO PRODUCTO SQL: NO SE PUDO UPDATE EN DB");
                                return false;
                            }
                        }

                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        Carteles.Excepcion("ProductoDB", "UptadteProduct", ex.Message);

                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Batch form of UpdateProducto, all or nothing over one transaction. A product code
        /// missing from the table rolls back every earlier update in the list. If the same code
        /// appears twice, the later entry's values are the ones committed. An empty list commits
        /// and returns true.
        /// </summary>
        public bool UpdateProducto(List<Producto> productos)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        foreach (Producto producto in productos)
                        {
                            // COMPROBACION DE EXISTENCIA
                            Producto productoInit;

                            using (var cmdExist = new SQLiteCommand("SELECT * FROM Productos WHERE Codigo = @Codigo", connection))
                            {
                                cmdExist.Parameters.AddWithValue("@Codigo", producto.Codigo);

                                using (var reader = cmdExist.ExecuteReader())
                                {
                                    if (reader.Read())
                                    {
                                        productoInit = leerProducto(reader);
                                    }
                                    else
                                    {
                                        transaction.Rollback();
                                        Carteles.Error("ERROR MODIFICANDO PRODUCTOS SQL: NO EXISTE PRODUCTO");
                                        return false;
                                    }
                                }
                            }

                            // Same two-step write as the single-product overload. Each product's
                            // marked name is overwritten by its own second UPDATE before the loop
                            // moves on.
                            productoInit.Nombre += " MOD:" + Misc.RandomString(10);

                            using (var cmdUpdateComprobacion = new SQLiteCommand("UPDATE Productos SET Nombre = @Nombre, Precio = @Precio, Stock = @Stock, FechaModificacion = @FechaModificacion WHERE Codigo = @Codigo", connection))
                            {
                                cmdUpdateComprobacion.Parameters.AddWithValue("@Nombre", productoInit.Nombre);
                                cmdUpdateComprobacion.Parameters.AddWithValue("@Precio", productoInit.Precio);
                                cmdUpdateComprobacion.Parameters.AddWithValue("@Stock", productoInit.Stock);
                                cmdUpdateComprobacion.Parameters.AddWithValue("@Codigo", producto.Codigo);
                                cmdUpdateComprobacion.Parameters.AddWithValue("@FechaModificacion", producto.FechaModificacion);

                                if (cmdUpdateComprobacion.ExecuteNonQuery() == 0)
                                {
                                    transaction.Rollback();
                                    Carteles.Error("ERROR MODIFICANDO PRODUCTOS SQL: NO SE PUDO UPDATE COMPROBACIONAL EN DB");
                                    return false;
                                }
                            }



                            using (var cmdUpdate = new SQLiteCommand("UPDATE Productos SET Nombre = @Nombre, Precio = @Precio, Stock = @Stock, FechaModificacion = @FechaModificacion WHERE Codigo = @Codigo", connection))
                            {
                                cmdUpdate.Parameters.AddWithValue("@Nombre", producto.Nombre);
                                cmdUpdate.Parameters.AddWithValue("@Precio", producto.Precio);
                                cmdUpdate.Parameters.AddWithValue("@Stock", producto.Stock);
                                cmdUpdate.Parameters.AddWithValue("@Codigo", producto.Codigo);
                                cmdUpdate.Parameters.AddWithValue("@FechaModificacion", producto.FechaModificacion);

                                if (cmdUpdate.ExecuteNonQuery() == 0)
                                {
                                    transaction.Rollback();
                                    Carteles.Error("ERROR MODIFICANDO PRODUCTOS SQL: NO SE PUDO UPDATE EN DB");
                                    return false;
                                }
                            }

                        }
                        // Reached only after every product passed its existence check and both
                        // updates.
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        Carteles.Excepcion("ProductoDB", "UptadteProducto<list>", ex.Message);

                        return false;
                    }
                }
            }
        }


        /// <summary>
        /// Deletes the product with this code and every Codigos row pointing to it (its self row
        /// and all aliases), as one transaction. It fails if the product is absent. It also fails
        /// if no Codigos row points to the code, in which case the product row deletion is rolled
        /// back as well.
        /// </summary>
        public bool DeleteProducto(long codigo)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {

                        // COMPROBACION DE EXISTENCIA
                        using (var cmdExist = new SQLiteCommand("SELECT * FROM Productos WHERE Codigo = @Codigo", connection))
                        {
                            cmdExist.Parameters.AddWithValue("@Codigo", codigo);

                            using (var reader = cmdExist.ExecuteReader())
                            {
                                // Only the existence of a row is tested. The reader is disposed
                                // before the DELETE runs on the same connection.
                                if (!reader.Read())
                                {
                                    transaction.Rollback();
                                    Carteles.Error("ERROR ELIMINANDO PRODUCTO SQL: NO SE PUDO ENCONTRAR EN DB");
                                    return false;
                                }
                            }
                        }



                        // DELETE DEL PRODUCTO
                        using (var cmdUpdate = new SQLiteCommand("DELETE FROM Productos WHERE Codigo = @Codigo", connection))
                        {
                            cmdUpdate.Parameters.AddWithValue("@Codigo", codigo);

                            if (cmdUpdate.ExecuteNonQuery() == 0)
                            {
                                transaction.Rollback();
                                Carteles.Error("ERROR ELIMINANDO PRODUCTO SQL: NO SE PUDO ELIMINAR EN DB");
                                return false;
                            }
                        }

                        // DESAPUNTADO DE LOS CODIGOS
                        using (var cmdUpdate = new SQLiteCommand("DELETE FROM Codigos WHERE Apunta = @Apunta", connection))
                        {
                            cmdUpdate.Parameters.AddWithValue("@Apunta", codigo);

                            if (cmdUpdate.ExecuteNonQuery() == 0)
                            {
                                transaction.Rollback();
                                Carteles.Error("ERROR ELIMINANDO PRODUCTO SQL: NO SE PUDO ELIMINAR EN DB");
                                return false;
                            }
                        }

                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        Carteles.Excepcion("ProductoDB", "DeleteProducto", ex.Message);

                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Batch delete, all or nothing. Each code must exist when its turn comes, so a code listed
        /// twice finds no product on its second pass, and the whole batch is rolled back. The same
        /// happens for any code without a Codigos row. An empty list commits and returns true.
        /// </summary>
        public bool DeleteProducto(List<long> codigos)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // Each iteration runs the same three steps as the single-code overload:
                        // existence check, product delete, then deletion of every Codigos row
                        // pointing to the code. All of it happens inside the shared transaction.
                        foreach (long codigo in codigos)
                        {
                            // COMPROBACION DE EXISTENCIA
                            using (var cmdExist = new SQLiteCommand("SELECT * FROM Productos WHERE Codigo = @Codigo", connection))
                            {
                                cmdExist.Parameters.AddWithValue("@Codigo", codigo);

                                using (var reader = cmdExist.ExecuteReader())
                                {
                                    if (!reader.Read())
                                    {
                                        transaction.Rollback();
                                        Carteles.Error("ERROR ELIMINANDO PRODUCTOS SQL: NO SE PUDO ENCONTRAR EN DB");
                                        return false;
                                    }
                                }
                            }



                            // DELETE DEL PRODUCTO
                            using (var cmdUpdate = new SQLiteCommand("DELETE FROM Productos WHERE Codigo = @Codigo", connection))
                            {
                                cmdUpdate.Parameters.AddWithValue("@Codigo", codigo);

                                if (cmdUpdate.ExecuteNonQuery() == 0)
                                {
                                    transaction.Rollback();
                                    Carteles.Error("ERROR ELIMINANDO PRODUCTOS SQL: NO SE PUDO ELIMINAR EN DB");
                                    return false;
                                }
                            }

                            // DESAPUNTADO DE LOS CODIGOS
                            using (var cmdUpdate = new SQLiteCommand("DELETE FROM Codigos WHERE Apunta = @Apunta", connection))
                            {
                                cmdUpdate.Parameters.AddWithValue("@Apunta", codigo);

                                if (cmdUpdate.ExecuteNonQuery() == 0)
                                {
                                    transaction.Rollback();
                                    Carteles.Error("ERROR ELIMINANDO PRODUCTO SQL: NO SE PUDO ELIMINAR EN DB");
                                    return false;
                                }
                            }
                        }
                        // Commits only after every code in the list was found and removed along
                        // with its Codigos rows.
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        Carteles.Excepcion("ProductoDB", "DeleteProducto<list>", ex.Message);

                        return false;
                    }
                }
            }
        }
    }
}
