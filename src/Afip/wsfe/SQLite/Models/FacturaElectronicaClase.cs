using ServiceReference2;

namespace Gestion4.Afip.wsfe.SQLite.Models
{
    /// <summary>
    /// Every reference member is initialised, so a fresh instance has no null properties; setters
    /// can still assign null.
    /// </summary>
    public class FacturaElectronicaClase
    {
        public int Id { get; set; }

        public long VentaRefenciaTicket { get; set; }

        /// <summary>
        /// Starts as an empty response, not null.
        /// </summary>
        public FECAEResponse RespuestaCAE { get; set; } = new FECAEResponse();

        public FECAERequest SolicitudCAE { get; set; } = new FECAERequest();

        public string ArchivoDetalleCrudo { get; set; } = string.Empty;
        public FEEmisor Emisor { get; set; } = new FEEmisor();
        public FECliente  Cliente { get; set; } = new FECliente();


    }

    /// <summary>
    /// All fields default to empty strings, never null on construction.
    /// </summary>
    public class FECliente
    {
        public string Condicion { get; set; } = string.Empty;
        public string Nombre { get; set; } = string.Empty;
        public string NumeroTelefono { get; set; } = string.Empty;
        public string Domicilio { get; set; } = string.Empty;

    }
    public class FEEmisor
    {
        public string Condicion { get; set; } = string.Empty;
        public string Nombre { get; set; } = string.Empty;

        public string Direccion { get; set; } = string.Empty;
        public string Localidad { get; set; } = string.Empty;
        public string Telefono { get; set; } = string.Empty;
        public string IIBB { get; set; } = string.Empty;
        /// <summary>
        /// Kept as a string, so no date format is enforced.
        /// </summary>
        public string FechaInicioActividades { get; set; } = string.Empty;
    }

    /// <summary>
    /// Amounts are double, so totals built from them can carry small binary rounding errors.
    /// </summary>
    public class FEImporte
    {
        /// <summary>
        /// Importe total
        /// </summary>
        public double ImpTotal { get; set; }

        /// <summary>
        /// Importe neto no gravado
        /// </summary>
        public double ImpTotConc { get; set; }

        /// <summary>
        /// Importe neto gravado
        /// </summary>
        public double ImpNeto { get; set; }

        /// <summary>
        /// Importe de tributos (IVA, IIBB)
        /// </summary>
        public double ImpTrib { get; set; }

        /// <summary>
        /// Cotización del peso argentino
        /// </summary>
        public double MonCotiz { get; set; }

        /// <summary>
        /// Id de moneda del payload de FE, ej PES para peso argentino
        /// </summary>
        public string MonId { get; set; } = string.Empty;
    }

}
