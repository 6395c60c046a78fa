using System.Data.SQLite;

namespace Gestion4.Tests
{
    /// <summary>
    /// Los tests cambian la carpeta de trabajo (el programa usa rutas relativas: BaseDatos.db, Credenciales/...),
    /// por eso corren en una sola colección, sin paralelismo.
    /// </summary>
    [CollectionDefinition("Carpeta de trabajo", DisableParallelization = true)]
    public class CarpetaDeTrabajo
    {
    }

    /// <summary>
    /// Cada test corre en una carpeta temporal nueva, que es su carpeta de trabajo.
    /// </summary>
    public abstract class CarpetaTemporal : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the previous directory is
        /// captured before it changes. Each test instance gets its own new folder.
        /// </summary>
        private readonly string carpetaAnterior = Directory.GetCurrentDirectory();
        private readonly string carpeta = Directory.CreateTempSubdirectory("gestion4-").FullName;

        protected CarpetaTemporal()
        {
            Directory.SetCurrentDirectory(carpeta);
        }

        /// <summary>
        /// Filas de una consulta SQL sobre una base de la carpeta.
        /// </summary>
        protected static List<object[]> Filas(string baseDatos, string sql)
        {
            // A relative baseDatos resolves against the current directory, which is the test
            // folder.
            using var connection = new SQLiteConnection($"Data Source={baseDatos};Version=3;");
            connection.Open();
            using var command = new SQLiteCommand(sql, connection);
            using var reader = command.ExecuteReader();
            var filas = new List<object[]>();
            while (reader.Read())
            {
                var fila = new object[reader.FieldCount];
                reader.GetValues(fila);
                filas.Add(fila);
            }
            return filas;
        }

        public void Dispose()
        {
            // The working directory is restored before deleting, because deleting the current
            // directory can fail on Windows.
            Directory.SetCurrentDirectory(carpetaAnterior);
            Directory.Delete(carpeta, true);
        }
    }
}
