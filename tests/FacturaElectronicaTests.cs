/*
 * Runs electronic invoicing end to end in the temporary folder. The constructor writes a fresh
 * self-signed certificate and key under Credenciales. pedirTicketDeAcceso runs the WsaaService
 * steps that leave a current TA.xml, and crearFactura builds the CrearFEStrategy that numbers,
 * requests and stores one invoice. The tests cover access ticket validity, consecutive numbering
 * with a stored CAE, rollback and the raw file on failure, and the V2 table columns.
 */
using Gestion4.Afip.wsaa;
using Gestion4.Afip.wsfe;
using Gestion4.Afip.wsfe.SQLite;
using Gestion4.Afip.wsfe.SQLite.Models;
using ServiceReference2;
using System.Data.SQLite;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Gestion4.Tests
{
    /// <summary>
    /// WSAA (ticket de acceso) y WSFE (CAE) contra los reemplazos de stubs/, con un certificado propio del test.
    /// </summary>
    [Collection("Carpeta de trabajo")]
    public class FacturaElectronicaTests : CarpetaTemporal
    {
        private const long cuitCliente = 20123456789;
        /// <summary>
        /// Written into the certificate subject as SERIALNUMBER=CUIT. Stored invoices are later
        /// expected to carry this value in Cuit.
        /// </summary>
        private const long cuitEmisor = 30712345671;

        public FacturaElectronicaTests()
        {
            // These paths are relative to the temporary working folder that CarpetaTemporal sets
            // before this constructor body runs.
            Directory.CreateDirectory("Credenciales");
            using RSA clave = RSA.Create(2048);
            var pedido = new CertificateRequest($"CN=Gestion4 Test, SERIALNUMBER=CUIT {cuitEmisor}", clave, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using X509Certificate2 certificado = pedido.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            File.WriteAllText("Credenciales/Certificado.crt", certificado.ExportCertificatePem());
            File.WriteAllText("Credenciales/ClavePrivada.pem", clave.ExportPkcs8PrivateKeyPem());
        }

        // Los pasos de SolicitarTAService.SolicitaTA, sin su cartel final.
        private static void pedirTicketDeAcceso()
        {
            var wsaa = new WsaaService();
            // The order matters: the PKCS#12 built from certificate and key signs the TRA, and
            // only the signed TRA is sent by LlamarWSEE.
            wsaa.LlamarWSEE(wsaa.SignTRA(wsaa.CreatePkcs12FromCertAndKey(), wsaa.CreateTRA()));
        }

        // Lo que arma VentanaFacturaElectronica al emitir.
        private static CrearFEStrategy crearFactura(double total)
        {
            // Only header fields and the customer document are set here. The total travels as a
            // separate constructor argument.
            var datosFactura = new FECAEResponse
            {
                FeCabResp = new FECAECabResponse { PtoVta = 666, CantReg = 1, CbteTipo = 1 },
                FeDetResp = new[] { new FECAEDetResponse { DocTipo = 80, DocNro = cuitCliente } }
            };
            // Each call gets a new reader, provisional inserter and updater, so the only state
            // shared between invoices is what sits in the database.
            return new CrearFEStrategy(new LeerUltimaFE(), new InsertarFEProvisorio(), new ActualizarFE(), datosFactura, total);
        }

        [Fact]
        public void ElTicketDeAccesoSeGuardaEnTAxmlYSeLeeVigente()
        {
            var solicitarTA = new SolicitarTAService();
            // Before any request there is no TA.xml, so the credentials read as not current. The
            // later true must therefore come from the file the request wrote.
            Assert.False(solicitarTA.ObtenerCredencialesArchivo("Credenciales/TA.xml").EstaVigente);

            pedirTicketDeAcceso();

            Credenciales credenciales = solicitarTA.ObtenerCredencialesArchivo("Credenciales/TA.xml");
            Assert.True(credenciales.EstaVigente);
            Assert.NotEmpty(credenciales.token);
            Assert.NotEmpty(credenciales.sign);
        }

        [Fact]
        public void CadaFacturaRecibeElNumeroSiguienteYSeGuardaConSuCAE()
        {
            pedirTicketDeAcceso();
            // The invoice table must exist before the first insert.
            Assert.True(new CrearTablaRegistroFEService("RegistroDeVentas.db").Crear(new CrearTablaRegistroFEStrategy(new CrearTablaRegistroFE())));

            var insertar = new InsertarFEService("RegistroDeVentas.db");
            // Two inserts through the same service must receive numbers 1 and 2. The ticket range
            // 1 to 2 reads them back below.
            Assert.True(insertar.Insertar(crearFactura(1500)));
            Assert.True(insertar.Insertar(crearFactura(320.5)));

            var leer = new LeerFEService("RegistroDeVentas.db");
            List<FECAEResponse> facturas = leer.Leer(new LeerFERangoNumeroTicketStrategy(new LeerFERangoNumeroTicket(), 1, 2));
            Assert.Equal(new long[] { 1, 2 }, facturas.Select(factura => factura.FeDetResp[0].CbteDesde));
            Assert.All(facturas, factura =>
            {
                Assert.Equal(("A", "A", cuitEmisor, 80, cuitCliente), (factura.FeCabResp.Resultado, factura.FeDetResp[0].Resultado, factura.FeCabResp.Cuit, factura.FeDetResp[0].DocTipo, factura.FeDetResp[0].DocNro));
                // The CAE is checked only for shape: exactly 14 digits.
                Assert.Matches("^[0-9]{14}$", factura.FeDetResp[0].CAE);
            });
            // A window of one hour either side of now must find both invoices written moments ago.
            Assert.Equal(2, leer.Leer(new LeerFERangoFechaStrategy(new LeerFERangoFecha(), DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1))).Count);
        }

        [Fact]
        public void UnaFacturaRechazadaNoQuedaGuardadaYUnaAprobadaQueNoSePuedeGuardarQuedaEnSuArchivoCrudo()
        {
            // Writes a TA.xml that stays current for an hour but has an empty token and sign. The
            // insert below is expected to throw with it.
            File.WriteAllText("Credenciales/TA.xml",
                $"<loginTicketResponse><header><expirationTime>{DateTime.Now.AddHours(1):s}</expirationTime></header><credentials><token></token><sign></sign></credentials></loginTicketResponse>");

            Assert.True(new CrearTablaRegistroFEService("RegistroDeVentas.db").Crear(new CrearTablaRegistroFEStrategy(new CrearTablaRegistroFE())));

            using var connection = new SQLiteConnection("Data Source=RegistroDeVentas.db;Version=3;");
            connection.Open();
            using (var transaction = connection.BeginTransaction())
            {
                Assert.ThrowsAny<Exception>(() => crearFactura(100).Insertar(connection, transaction));
                // The rollback drops anything written in the transaction. The asserts that follow
                // require no stored row and no fe_cruda_ file.
                transaction.Rollback();
            }

            Assert.Empty(Filas("RegistroDeVentas.db", "SELECT Id FROM FacturasElectronicas"));
            Assert.Empty(Directory.GetFiles(".", "fe_cruda_*"));

            // AFIP la aprueba pero la fila no se puede completar: el CAE queda en el archivo crudo.
            pedirTicketDeAcceso();
            // The trigger aborts every UPDATE on FacturasElectronicas. As a result, completing the
            // provisional row fails after the CAE request has already succeeded.
            using (var command = new SQLiteCommand("CREATE TRIGGER sinCompletar BEFORE UPDATE ON FacturasElectronicas BEGIN SELECT RAISE(ABORT, 'disco lleno'); END", connection))
            {
                command.ExecuteNonQuery();
            }
            using (var transaction = connection.BeginTransaction())
            {
                Assert.ThrowsAny<Exception>(() => crearFactura(100).Insertar(connection, transaction));
                transaction.Rollback();
            }

            // Exactly one file starting with fe_cruda_n1_ must exist, and it must hold a 14-digit
            // CAE, so the CAE outlives the rollback.
            Assert.Matches("<CAE>[0-9]{14}</CAE>", File.ReadAllText(Directory.GetFiles(".", "fe_cruda_n1_*").Single()));
        }

        [Fact]
        public void LaFacturaV2ConservaImportesEmisorYClienteYSumaElCAE()
        {
            var factura = new FacturaElectronicaClase
            {
                VentaRefenciaTicket = 12,
                ArchivoDetalleCrudo = "fe_cruda_n1",
                Emisor = new FEEmisor { Nombre = "Almacen Don Pepe", Condicion = "Monotributo" },
                Cliente = new FECliente { Nombre = "Juan Perez", Domicilio = "Calle 1" },
                SolicitudCAE = new FECAERequest
                {
                    FeCabReq = new FECAECabRequest { PtoVta = 666, CantReg = 1, CbteTipo = 1 },
                    FeDetReq = new[] { new FECAEDetRequest { Concepto = 1, DocTipo = 80, DocNro = cuitCliente, CbteDesde = 1, CbteHasta = 1, CbteFch = DateTime.Today.ToString("yyyyMMdd"), ImpTotal = 1210, ImpNeto = 1000, ImpIVA = 210, MonId = "PES", MonCotiz = 1 } }
                }
            };
            // Creates the V2 table layout, which the V2 inserter and updater below write to.
            Assert.True(new CrearTablaRegistroFEService("RegistroDeVentas.db").Crear(new CrearTablaRegistroFEStrategy(new CrearTablaRegistroFEV2())));

            using (var connection = new SQLiteConnection("Data Source=RegistroDeVentas.db;Version=3;"))
            {
                connection.Open();
                using var transaction = connection.BeginTransaction();
                // The provisional row goes in before the CAE request, and its rowid is copied into
                // factura.Id before the update runs.
                new InsertarFEProvisorioV2().Insertar(connection, transaction, factura);
                factura.Id = (int)connection.LastInsertRowId;
                factura.RespuestaCAE = new WsfeService().SolicitarCAE(new FEAuthRequest { Token = "t", Sign = "s", Cuit = 20000000001 }, factura.SolicitudCAE);
                new ActualizarFEV2().Actualizar(connection, transaction, factura);
                // Unlike the earlier tests, this one commits, because Filas reads through a
                // separate connection and would not see uncommitted rows.
                transaction.Commit();
            }

            object[] fila = Filas("RegistroDeVentas.db",
                "SELECT ImpTotal, ImpNeto, ImpIVA, MonId, FEEmisorNombre, FEClienteNombre, FEVentaReferenciaTicket, ArchivoDetalleCrudoCAE, NumeroDocumentoCliente, ResultadoDetalle, CAE FROM FacturasElectronicas").Single();
            // The first ten columns are compared as one array. The CAE is compared with the
            // response instead, because its value is not fixed.
            Assert.Equal(new object[] { 1210.0, 1000.0, 210.0, "PES", "Almacen Don Pepe", "Juan Perez", 12L, "fe_cruda_n1", cuitCliente, "A" }, fila.Take(10));
            Assert.Equal(factura.RespuestaCAE.FeDetResp[0].CAE, fila[10]);
        }
    }
}
