/*
 * Carries the application's version, instance identifier and creation and update times as
 * read-only values, set once through the constructor when ObtenerAppInfo reads its row.
 */
using System;

namespace Gestion4.ConfiguracionDB
{
    public class AppInfo
    {
        public string Version { get; }
        public string InstanciaId { get; }
        public DateTime FechaCreacion { get; }
        public DateTime FechaActualizacion { get; }
        
        public AppInfo(string version, string instanciaId, DateTime fechaCreacion, DateTime fechaActualizacion)
        {
            Version = version;
            InstanciaId = instanciaId;
            FechaCreacion = fechaCreacion;
            FechaActualizacion = fechaActualizacion;
        }
    }
}
