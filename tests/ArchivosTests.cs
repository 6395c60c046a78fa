/*
 * Checks that Archivos.ModificarLineaArchivo writes each text at its zero-based line index, even
 * when the indices are unsorted, and leaves every other line as it was.
 */
using Gestion4.Herramientas;

namespace Gestion4.Tests
{
    [Collection("Carpeta de trabajo")]
    public class ArchivosTests : CarpetaTemporal
    {
        [Fact]
        public void ModificarVariasLineasPoneCadaTextoEnSuLinea()
        {
            File.WriteAllLines("lineas.txt", new[] { "0", "1", "2", "3", "4", "5" });

            Assert.True(Archivos.ModificarLineaArchivo("lineas.txt", new List<int> { 5, 1 }, new List<string> { "cinco", "uno" }));

            Assert.Equal(new[] { "0", "uno", "2", "3", "4", "cinco" }, File.ReadAllLines("lineas.txt"));
        }
    }
}
