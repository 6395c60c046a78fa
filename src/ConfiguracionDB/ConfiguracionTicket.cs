/*
 * Holds four ticket settings: three text values and one flag, all of which can still be changed
 * after construction.
 */
namespace Gestion4.ConfiguracionDB
{
    public class ConfiguracionTicket
    {
        public string Titulo { get; set; }

        public string Telefono { get; set; }

        public string Direccion { get; set; }

        public bool ImprimirNumeroTicket { get; set; }

        /// <summary>
        /// Every argument is optional, so new ConfiguracionTicket() yields empty strings and false
        /// instead of null text.
        /// </summary>
        public ConfiguracionTicket(string titulo = "", string telefono = "", string direccion = "", bool imprimirNumeroTicket = false)
        {
            this.Titulo = titulo;
            this.Telefono = telefono;
            this.Direccion = direccion;
            this.ImprimirNumeroTicket = imprimirNumeroTicket;
        }
    }
}
