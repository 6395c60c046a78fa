/*
 * Requests a new access ticket and reads a saved one back into a Credenciales. SolicitaTA runs the
 * WsaaService steps in the order they depend on: build the request XML, join certificate and key,
 * sign, then send, which stores the reply as Credenciales/TA.xml. ObtenerCredencialesArchivo
 * parses such a file for sign, token, the CUIT in the destination text and the expiration time,
 * and sets EstaVigente from that time.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using System.Windows;


using System.Text.RegularExpressions;
using System.Xml;
using Gestion4.Herramientas;
using Newtonsoft.Json;

namespace Gestion4.Afip.wsaa
{
    public class SolicitarTAService
    {
        public void SolicitaTA()
        {
            // A false result stops the request before CreateTRA tries to write TRA.xml into the
            // folder.
            if(!Archivos.CrearCarpetaSiNoExiste("Credenciales"))
            {
                throw new Exception("NO SE PUDO CREAR CARPETAS");
            }
            WsaaService wsaa = new();
            XmlDocument TRA = wsaa.CreateTRA();
            using X509Certificate2 pfx = wsaa.CreatePkcs12FromCertAndKey();
            // pfx stays alive until the method returns, so it is still valid while the signature
            // is computed.
            string trasigned = wsaa.SignTRA(pfx, TRA);
            wsaa.LlamarWSEE(trasigned);
            MessageBox.Show("Acceso pedido y guardado en Credenciales/TA.xml");
        }
        public Credenciales ObtenerCredencialesArchivo(string filename)
        {
            Credenciales credenciales = new();

            XmlDocument doc = new();
            // A missing file is not an error: the result keeps empty token and sign, cuit 0 and
            // EstaVigente false.
            if (!Archivos.ExisteArchivo(filename))
            {
                credenciales.EstaVigente = false;
                return credenciales;
            }
           

            doc.Load(filename);
            XmlNode FEAuthRequestsign = doc.SelectSingleNode("/loginTicketResponse/credentials/sign") ?? throw new ArgumentNullException();
            XmlNode FEAuthRequestToken = doc.SelectSingleNode("/loginTicketResponse/credentials/token") ?? throw new ArgumentNullException();
            XmlNode? expirationTimeNode = doc.SelectSingleNode("/loginTicketResponse/header/expirationTime");

            if (expirationTimeNode == null)
            {
                throw new ArgumentNullException();
            }

            credenciales.sign = FEAuthRequestsign.InnerText ?? throw new ArgumentNullException();
            credenciales.token = FEAuthRequestToken.InnerText ?? throw new ArgumentNullException();
            // The CUIT is taken from "CUIT <digits>" in the destination text, e.g. "CUIT 123"
            // gives 123; with no node or no match TryParse fails and cuit becomes 0.
            long.TryParse(Regex.Match(doc.SelectSingleNode("/loginTicketResponse/header/destination")?.InnerText ?? "", @"CUIT (\d+)").Groups[1].Value, out credenciales.cuit);


            DateTime expirationTime = DateTime.Parse(expirationTimeNode.InnerText);
            DateTime horaActual = DateTime.Now;
            TimeSpan tiempoRestante = expirationTime - horaActual;

            // At or past expiry the ticket is marked not current; with under 5 minutes left it
            // stays current but a warning is shown. E.g. 3 minutes left: 180 seconds > 0 and 3 <
            // 5, so only the warning.
            if (tiempoRestante.TotalSeconds <= 0)
            {
                credenciales.EstaVigente = false;
            }
            else if (tiempoRestante.TotalMinutes < 5)
            {
                Carteles.Advertencia("El ticket de acceso afip esta por expirar. No se preocupe, el programa generara otro cuando sea necesario");
            }

            return credenciales;
        }
    }
}
