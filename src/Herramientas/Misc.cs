/*
 * Small list, text and month helpers that share no state except a read-only table of month names.
 */
namespace Gestion4.Herramientas
{
    public static class Misc
    {
        /// <summary>
        /// Lowercase month names at indices 0 to 11. MesEnTexto maps month 1 to index 0.
        /// </summary>
        private static readonly string[] meses =
        {
            "enero", "febrero", "marzo", "abril", "mayo", "junio",
            "julio", "agosto", "septiembre", "octubre", "noviembre", "diciembre"
        };

        public static bool ListIntContieneIndiceFueraRango<T>(List<int> indices, List<T> lista)
        {
            // Returns true as soon as one index is negative or not less than lista.Count. An empty
            // indices list gives false.
            return indices.Any(indice => indice < 0 || indice >= lista.Count);
        }

        public static bool ListIntContieneRepetidos(List<int> indices)
        {
            // Compares the count of distinct values with the full count. For example, [3, 1, 3]
            // gives 2 against 3, so the result is true.
            return indices.Distinct().Count() != indices.Count;
        }

        /// <summary>
        /// Divide la lista en paginas de porPagina elementos, en orden.
        /// </summary>
        public static List<List<T>> subdividirLista<T>(List<T> lista, int porPagina)
        {
            // Chunk leaves the last page shorter: 7 items with porPagina 3 give pages of 3, 3 and
            // 1. A porPagina below 1 throws.
            return lista.Chunk(porPagina).Select(pagina => pagina.ToList()).ToList();
        }

        public static string RandomString(int largo)
        {
            const string caracteres = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Range(0, largo).Select(_ => caracteres[Random.Shared.Next(caracteres.Length)]).ToArray());
        }

        /// <summary>
        /// Nombre del mes en letras solamente (se usa en nombres de tablas SQL).
        /// </summary>
        public static string MesEnTexto(int mes, bool mayuscula)
        {
            // mes must be 1 to 12; any other value throws IndexOutOfRangeException.
            string nombre = meses[mes - 1];
            // With mayuscula true, only the first letter is raised, so 3 gives Marzo.
            return mayuscula ? char.ToUpper(nombre[0]) + nombre.Substring(1) : nombre;
        }
    }
}
