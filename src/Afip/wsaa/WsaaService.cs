/*
 * Builds, signs and sends a login ticket request. CreateTRA fills the XML template and saves it as
 * Credenciales/TRA.xml. CreatePkcs12FromCertAndKey joins the certificate file with the PEM private
 * key. SignTRA wraps the XML bytes in a CMS signature and Base64-encodes it. LlamarWSEE sends that
 * text and writes the returned ticket to Credenciales/TA.xml. Each step takes the previous one's
 * result, so they must run in that order.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using System.Xml;
using System.Security.Cryptography;
using System.IO;
using ServiceReference1;
using Gestion4.Herramientas;

namespace Gestion4.Afip.wsaa
{
    public class WsaaService
    {
        /// <summary>
        /// Written into the request's service element.
        /// </summary>
        private string servicio = "wsfe";
        /// <summary>
        /// Both paths are relative to the process working directory.
        /// </summary>
        private string rutaCert = "Credenciales/Certificado.crt";
        private string rutaKey = "Credenciales/ClavePrivada.pem";
        /// <summary>
        /// CreateTRA finds these four elements by path, so renaming any of them makes it throw.
        /// </summary>
        private string presetXML = @"<?xml version=""1.0"" encoding=""UTF-8""?>
                                <loginTicketRequest version=""1.0"">
                                    <header>
                                        <uniqueId></uniqueId>
                                        <generationTime></generationTime>
                                        <expirationTime></expirationTime>
                                    </header>

                                    <service>
                                    </service>
                                </loginTicketRequest>";

        public XmlDocument CreateTRA()
        {
            XmlDocument doc = new();
            doc.LoadXml(presetXML);


            XmlNode XNode_uniqueID = doc.SelectSingleNode("/loginTicketRequest/header/uniqueId") ?? throw new Exception("Algo malo en el preset xml");
            XmlNode XNode_generatingTime = doc.SelectSingleNode("/loginTicketRequest/header/generationTime") ?? throw new Exception("Algo malo en el preset xml");
            XmlNode XNode_expirationTime = doc.SelectSingleNode("/loginTicketRequest/header/expirationTime") ?? throw new Exception("Algo malo en el preset xml");
            XmlNode? XNode_service = doc.SelectSingleNode("/loginTicketRequest/service");

            if (XNode_service == null)
            {
                throw new Exception("Algo malo en el preset xml");
            }


            // Random.Next excludes the upper bound, so the id runs from 1000000000 to 1999999999,
            // always ten digits.
            XNode_uniqueID.InnerText = new Random().Next(1000000000, 2000000000).ToString();
            // Format "s" gives yyyy-MM-ddTHH:mm:ss local time with no offset; with the next line
            // the request covers 10 minutes before to 10 minutes after now.
            XNode_generatingTime.InnerText = DateTime.Now.AddMinutes(-10).ToString("s");
            XNode_expirationTime.InnerText = DateTime.Now.AddMinutes(10).ToString("s");
            XNode_service.InnerText = servicio;

            // File.WriteAllText throws if the Credenciales folder does not exist.
            File.WriteAllText("Credenciales/TRA.xml", doc.OuterXml);
            return doc;
        }

        public X509Certificate2 CreatePkcs12FromCertAndKey()
        {
            using X509Certificate2 cert = new(rutaCert);
            string pemPrivateKey = File.ReadAllText(rutaKey);

            using RSA rsaKey = RSA.Create();
            // The PEM must hold an RSA key, and CopyWithPrivateKey throws if it does not match the
            // certificate's public key.
            rsaKey.ImportFromPem(pemPrivateKey);
            using X509Certificate2 certConClave = cert.CopyWithPrivateKey(rsaKey);

            // The result does not depend on cert, rsaKey or certConClave, which are disposed on
            // return; the caller owns it and must dispose it.
            return new X509Certificate2(certConClave.Export(X509ContentType.Pfx));//regenero el certificado para tenerlo limpio
        }

        public string SignTRA(X509Certificate2 certificadoPKCS12, XmlDocument TRA)
        {
            // The signature covers exactly the UTF-8 bytes of OuterXml.
            var messageBytes = System.Text.Encoding.UTF8.GetBytes(TRA.OuterXml);
            var signedBytes = firmaBytesMensaje(messageBytes, certificadoPKCS12);
            return Convert.ToBase64String(signedBytes);
        }

        /**
         * Crear el mensaje CMS firmado con el certificado y la clave privada obtenidos.
         */
        private byte[] firmaBytesMensaje(byte[] argBytesMsg, X509Certificate2 argCertFirmante)
        {
            ContentInfo infoContenido = new ContentInfo(argBytesMsg);
            // Without the detached flag the signed message embeds the request content itself.
            SignedCms cmsFirmado = new SignedCms(infoContenido);
            CmsSigner cmsFirmante = new CmsSigner(argCertFirmante);

            // Only the signer's own certificate is embedded, not its chain.
            cmsFirmante.IncludeOption = X509IncludeOption.EndCertOnly;


            // Needs the private key attached by CreatePkcs12FromCertAndKey.
            cmsFirmado.ComputeSignature(cmsFirmante);

            return cmsFirmado.Encode();

        }

        public void LlamarWSEE(string signedTRA)
        {
            using (LoginCMSClient servicionetframework = new())
            {
                loginCmsRequest request = new loginCmsRequest(new loginCmsRequestBody(signedTRA));

                // Result blocks until the call completes; a failed call surfaces here as an
                // AggregateException.
                var result = servicionetframework.loginCmsAsync(request).Result;
                string ta = result.Body.loginCmsReturn;

                // Creates the folder again so the write below also works when this method is
                // called on its own.
                Archivos.CrearCarpetaSiNoExiste("Credenciales");
                File.WriteAllText("Credenciales/TA.xml", ta);
            }
        }
    }
}
