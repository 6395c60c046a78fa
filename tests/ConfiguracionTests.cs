/*
 * Runs ConfiguracionDBSQLite on a fresh Configuracion.db in the temporary folder. First use stores
 * a version and an instance id; a saved ticket configuration is read back, then overwritten by a
 * second save.
 */
using Gestion4.ConfiguracionDB;

namespace Gestion4.Tests
{
    [Collection("Carpeta de trabajo")]
    public class ConfiguracionTests : CarpetaTemporal
    {
        [Fact]
        public void PrimerInicioGuardaVersionEInstanciaYLaConfiguracionDelTicketSeReemplaza()
        {
            var configuracion = new ConfiguracionDBSQLite("Configuracion.db");
            AppInfo primerInicio = configuracion.ObtenerAppInfo()!;
            Assert.Equal("1.0.0", primerInicio.Version);
            Assert.NotEmpty(primerInicio.InstanciaId);
            // A second instance on the same file must read the same InstanciaId, so the id is
            // created once per file, not once per instance.
            Assert.Equal(primerInicio.InstanciaId, new ConfiguracionDBSQLite("Configuracion.db").ObtenerAppInfo()!.InstanciaId);

            Assert.True(configuracion.GuardarConfiguracion(new ConfiguracionTicket("Almacen Don Pepe", "4444-5555", "Calle 1 123", true)));
            ConfiguracionTicket guardada = configuracion.ObtenerConfiguracion()!;
            Assert.Equal(("Almacen Don Pepe", "4444-5555", "Calle 1 123", true), (guardada.Titulo, guardada.Telefono, guardada.Direccion, guardada.ImprimirNumeroTicket));

            Assert.True(configuracion.GuardarConfiguracion(new ConfiguracionTicket("Kiosco", "", "Calle 2", false)));
            // Reading through a new instance shows that the replacement reached the file, not just
            // the first object.
            ConfiguracionTicket reemplazada = new ConfiguracionDBSQLite("Configuracion.db").ObtenerConfiguracion()!;
            Assert.Equal(("Kiosco", "", "Calle 2", false), (reemplazada.Titulo, reemplazada.Telefono, reemplazada.Direccion, reemplazada.ImprimirNumeroTicket));
        }
    }
}
