// Reemplazo (stand-in) de la referencia de servicio ServiceReference2: el WSFE de AFIP (factura electronica),
// que no se puede alcanzar desde aca. Solo tiene los tipos y miembros que usa Gestion4.
// Sin token y sign rechaza (Resultado "R"); si no, devuelve la cabecera y cada detalle, aprueba ("A") y da
// un CAE de 14 digitos calculado del pedido, que vence 10 dias despues de CbteFch. No llama a AFIP.
#nullable disable
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace ServiceReference2
{
    public class FEAuthRequest
    {
        public string Token { get; set; }
        public string Sign { get; set; }
        public long Cuit { get; set; }
    }

    public class FECAECabRequest
    {
        public int CantReg { get; set; }
        public int PtoVta { get; set; }
        public int CbteTipo { get; set; }
    }

    public class FECAEDetRequest
    {
        public int Concepto { get; set; }
        public int DocTipo { get; set; }
        public long DocNro { get; set; }
        public long CbteDesde { get; set; }
        public long CbteHasta { get; set; }
        public string CbteFch { get; set; }
        public double ImpTotal { get; set; }
        public double ImpTotConc { get; set; }
        public double ImpNeto { get; set; }
        public double ImpIVA { get; set; }
        public double ImpTrib { get; set; }
        public string MonId { get; set; }
        public double MonCotiz { get; set; }
    }

    public class FECAERequest
    {
        public FECAECabRequest FeCabReq { get; set; }
        public FECAEDetRequest[] FeDetReq { get; set; }
    }

    public class FECAECabResponse
    {
        public long Cuit { get; set; }
        public int PtoVta { get; set; }
        public int CbteTipo { get; set; }
        public string FchProceso { get; set; }
        public int CantReg { get; set; }
        public string Resultado { get; set; }
        public string Reproceso { get; set; }
    }

    public class FECAEDetResponse
    {
        public int Concepto { get; set; }
        public int DocTipo { get; set; }
        public long DocNro { get; set; }
        public long CbteDesde { get; set; }
        public long CbteHasta { get; set; }
        public string CbteFch { get; set; }
        public string Resultado { get; set; }
        public string CAE { get; set; }
        public string CAEFchVto { get; set; }
    }

    public class FECAEResponse
    {
        public FECAECabResponse FeCabResp { get; set; }
        public FECAEDetResponse[] FeDetResp { get; set; }
    }

    public class ServiceSoapClient : IDisposable
    {
        public Task<FECAEResponse> FECAESolicitarAsync(FEAuthRequest Auth, FECAERequest FeCAEReq)
        {
            // Only checks that Token and Sign are non-empty, whereas the real WSFE validates them
            // as WSAA-issued credentials and rejects invalid or expired ones.
            bool autorizado = !string.IsNullOrEmpty(Auth.Token) && !string.IsNullOrEmpty(Auth.Sign);
            string resultado = autorizado ? "A" : "R";
            FECAECabRequest cabecera = FeCAEReq.FeCabReq;

            return Task.FromResult(new FECAEResponse
            {
                FeCabResp = new FECAECabResponse
                {
                    Cuit = Auth.Cuit,
                    PtoVta = cabecera.PtoVta,
                    CbteTipo = cabecera.CbteTipo,
                    CantReg = cabecera.CantReg,
                    FchProceso = DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture),
                    Resultado = resultado,
                    Reproceso = "N"
                },
                FeDetResp = FeCAEReq.FeDetReq.Select(detalle => new FECAEDetResponse
                {
                    Concepto = detalle.Concepto,
                    DocTipo = detalle.DocTipo,
                    DocNro = detalle.DocNro,
                    CbteDesde = detalle.CbteDesde,
                    CbteHasta = detalle.CbteHasta,
                    CbteFch = detalle.CbteFch,
                    Resultado = resultado,
                    CAE = autorizado ? calcularCAE(cabecera, detalle) : "",
                    CAEFchVto = autorizado
                        ? DateTime.ParseExact(detalle.CbteFch, "yyyyMMdd", CultureInfo.InvariantCulture).AddDays(10).ToString("yyyyMMdd", CultureInfo.InvariantCulture)
                        : ""
                }).ToArray()
            });
        }

        private static string calcularCAE(FECAECabRequest cabecera, FECAEDetRequest detalle)
        {
            string pedido = string.Join("|", cabecera.PtoVta, cabecera.CbteTipo, detalle.CbteDesde, detalle.DocTipo, detalle.DocNro,
                detalle.CbteFch, detalle.ImpTotal.ToString(CultureInfo.InvariantCulture));
            ulong numero = BitConverter.ToUInt64(SHA256.HashData(Encoding.UTF8.GetBytes(pedido)), 0);
            // The CAE is derived from a hash of the request fields, so identical requests always
            // get the same CAE, unlike the real service, where AFIP assigns it.
            return (numero % 100_000_000_000_000UL).ToString("D14");
        }

        /// <summary>
        /// Empty, whereas a generated WCF client's Dispose closes its channel.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
