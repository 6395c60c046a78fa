// Reemplazo (stand-in) de la referencia de servicio ServiceReference1: el WSAA de AFIP (login con CMS),
// que no se puede alcanzar desde aca. Solo tiene los miembros que llama Gestion4 (WsaaService.LlamarWSEE).
// Verifica la firma CMS del TRA firmado y responde un ticket de acceso (loginTicketResponse) hecho para
// ese pedido, con destino el sujeto del certificado firmante (SERIALNUMBER=CUIT ...). No llama a ninguna direccion de AFIP.
#nullable disable
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ServiceReference1
{
    public class loginCmsRequestBody
    {
        public string in0;

        public loginCmsRequestBody(string in0)
        {
            this.in0 = in0;
        }
    }

    public class loginCmsRequest
    {
        public loginCmsRequestBody Body;

        public loginCmsRequest(loginCmsRequestBody Body)
        {
            this.Body = Body;
        }
    }

    public class loginCmsResponseBody
    {
        public string loginCmsReturn;
    }

    public class loginCmsResponse
    {
        public loginCmsResponseBody Body;
    }

    public class LoginCMSClient : IDisposable
    {
        public Task<loginCmsResponse> loginCmsAsync(loginCmsRequest request)
        {
            SignedCms cms = new SignedCms();
            cms.Decode(Convert.FromBase64String(request.Body.in0));
            cms.CheckSignature(true); // una firma invalida lanza CryptographicException

            XmlDocument tra = new XmlDocument();
            tra.LoadXml(Encoding.UTF8.GetString(cms.ContentInfo.Content));
            string uniqueId = tra.SelectSingleNode("/loginTicketRequest/header/uniqueId")?.InnerText
                ?? throw new CryptographicException("TRA sin uniqueId");

            DateTime ahora = DateTime.Now;
            // The token and sign here are SHA-256 hashes of the request content and signature, not
            // credentials issued by the AFIP WSAA.
            XElement ticket = new XElement("loginTicketResponse", new XAttribute("version", "1.0"),
                new XElement("header",
                    new XElement("destination", cms.SignerInfos[0].Certificate.Subject),
                    new XElement("uniqueId", uniqueId),
                    new XElement("generationTime", ahora.ToString("s")),
                    new XElement("expirationTime", ahora.AddHours(12).ToString("s"))),
                new XElement("credentials",
                    new XElement("token", Convert.ToBase64String(SHA256.HashData(cms.ContentInfo.Content))),
                    new XElement("sign", Convert.ToBase64String(SHA256.HashData(cms.SignerInfos[0].GetSignature())))));

            return Task.FromResult(new loginCmsResponse { Body = new loginCmsResponseBody { loginCmsReturn = ticket.ToString() } });
        }

        public void Dispose()
        {
        }
    }
}
