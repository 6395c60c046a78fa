using ServiceReference2;

namespace Gestion4.Afip.wsfe
{
    public class WsfeService
    {
        /// <summary>
        /// Pide el CAE de las facturas de la solicitud al WSFE.
        /// </summary>
        public FECAEResponse SolicitarCAE(FEAuthRequest autorizacion, FECAERequest solicitud)
        {
            using (ServiceSoapClient servicio = new())
            {
                // Blocks the calling thread until the reply arrives; service faults surface
                // wrapped in AggregateException.
                return servicio.FECAESolicitarAsync(autorizacion, solicitud).Result;
            }
        }
    }
}
