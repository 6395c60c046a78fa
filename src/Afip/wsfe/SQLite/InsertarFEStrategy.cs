/*
 * Writes an electronic invoice row through a SQLite connection and transaction that the caller
 * supplies already open, using one of two strategies behind a shared interface. The first strategy
 * passes a stored response and file name straight to an inserter. The second reads the last stored
 * invoice and numbers the new one after it. It then inserts a provisional row, gets current
 * credentials from Credenciales/TA.xml, asks the wsfe service for a CAE, saves the approved
 * response to a file and completes the provisional row. Every step shares the caller's
 * transaction, so committing or rolling back is left to the caller.
 */
using System;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using ServiceReference2;
using Gestion4.Afip.wsaa;


namespace Gestion4.Afip.wsfe.SQLite
{
    /// <summary>
    /// Binds the response and file name at construction, so Insertar needs only the connection and
    /// transaction.
    /// </summary>
    public class InsertarFEStrategy : IInsertarFEStrategy
    {
        private readonly IInsertarFE _insertarFE;
        private readonly FECAEResponse _fECAEResponse;
        private readonly string _nombreArchivo;

        public InsertarFEStrategy(IInsertarFE insertarFE, FECAEResponse fECAEResponse, string nombreArchivo)
        {
            _insertarFE = insertarFE ?? throw new ArgumentNullException(nameof(insertarFE));
            _fECAEResponse = fECAEResponse ?? throw new ArgumentNullException(nameof(fECAEResponse));
            // An empty file name passes this check; only null is rejected.
            _nombreArchivo = nombreArchivo ?? throw new ArgumentNullException(nameof(nombreArchivo));
        }

        /// <summary>
        /// Checks only that the connection is open; the transaction is not checked against the
        /// connection. Exceptions from the inserter reach the caller unchanged.
        /// </summary>
        public void Insertar(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));

            if (connection.State != System.Data.ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                _insertarFE.Insertar(connection, transaction, _fECAEResponse, _nombreArchivo);
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Builds a new invoice in a fixed order: read the last number, insert a provisional row,
    /// request the CAE, write the raw file, then update the same row.
    /// </summary>
    public class CrearFEStrategy : IInsertarFEStrategy
    {
        private readonly ILeerUltimaFE _leerUltimaFE;
        private readonly IInsertarFE _insertarFEProvisorio;
        private readonly IActualizarFE _completarDatosFE;

        private readonly FECAEResponse _datosFactura;
        /// <summary>
        /// Sent as both ImpTotal and ImpNeto in the CAE request.
        /// </summary>
        private readonly double _totalFactura;

        public CrearFEStrategy(
            ILeerUltimaFE leerUltimaFE,
            IInsertarFE insertarFEProvisorio,
            IActualizarFE completarDatosFE,
            FECAEResponse datosFactura,
            double totalFactura)
        {
            _leerUltimaFE = leerUltimaFE ?? throw new ArgumentNullException(nameof(leerUltimaFE));
            _insertarFEProvisorio = insertarFEProvisorio ?? throw new ArgumentNullException(nameof(insertarFEProvisorio));
            _completarDatosFE = completarDatosFE ?? throw new ArgumentNullException(nameof(completarDatosFE));

            _datosFactura = datosFactura ?? throw new ArgumentNullException(nameof(datosFactura));
            // Zero or a negative total is rejected before any database or service work.
            _totalFactura = totalFactura <= 0 ? throw new ArgumentOutOfRangeException(nameof(totalFactura)) : totalFactura;
        }

        /// <summary>
        /// Calling this twice on one instance reuses and overwrites the same _datosFactura object.
        /// </summary>
        public void Insertar(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));

            if (connection.State != System.Data.ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                long ultimoDato = 0;

                #region leo ultima factura
                try
                {
                    List<FECAEResponse> lista = _leerUltimaFE.Leer(connection, transaction);
                    // With no stored invoices, numbering starts at 1.
                    if (lista.Count == 0)
                    {
                        ultimoDato = 0;
                    }
                    else
                    {
                        // An entry with an empty FeDetResp throws here, and the catch below wraps
                        // the error.
                        ultimoDato = lista[0].FeDetResp[0].CbteHasta; // leo el ultimo procesado, no en orden, no en orden de factura
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Excepcion al leer ultima factura", ex);
                }
                #endregion

                #region Asignacion de comprobante

                // For example, if the last stored CbteHasta is 41, the new invoice is 42 and the
                // file is named fe_cruda_n42_ followed by the 17-digit yyyyMMddHHmmssfff
                // timestamp.
                long ultimoFacturado = ultimoDato + 1;
                DateTime fechaHoraProceso = DateTime.Now;
                string nombre = $"fe_cruda_n{ultimoFacturado}_{fechaHoraProceso.ToString("yyyyMMddHHmmssfff")}";
                int idFilaProvisoria = 0;
                #endregion

                #region fila provisoria
                try
                {
                    // The same timestamp feeds FchProceso, the file name and CbteFch, so all three
                    // agree.
                    _datosFactura.FeCabResp.FchProceso = fechaHoraProceso.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                    _datosFactura.FeDetResp[0].CbteDesde = ultimoFacturado;
                    _datosFactura.FeDetResp[0].CbteHasta = ultimoFacturado;
                    _insertarFEProvisorio.Insertar(connection, transaction, _datosFactura, nombre);
                    // Read straight after the insert on this connection, so it holds the
                    // provisional row's id that Actualizar later uses to find the row.
                    idFilaProvisoria = (int)connection.LastInsertRowId;
                }
                catch (Exception ex)
                {
                    throw new Exception("Excepcion al crear fila provisoria factura electronica", ex);
                }

                #endregion

                try
                {
                    SolicitarTAService solicitarTAService = new SolicitarTAService();
                    Credenciales credenciales = solicitarTAService.ObtenerCredencialesArchivo("Credenciales/TA.xml");
                    // Expired or invalid credentials trigger one new request and a reread of the
                    // same file; if they are still not current, the second check throws.
                    if (!credenciales.EstaVigente)
                    {
                        solicitarTAService.SolicitaTA();
                        credenciales = solicitarTAService.ObtenerCredencialesArchivo("Credenciales/TA.xml");
                    }
                    if (!credenciales.EstaVigente)
                    {
                        throw new Exception("no se pudo solicitar otro ta o no se pudo leer ta de Credenciales/TA.xml");
                    }

                    FECAECabRequest fECAECabRequest = new FECAECabRequest();
                    fECAECabRequest.PtoVta = 666;
                    fECAECabRequest.CantReg = 1;
                    fECAECabRequest.CbteTipo = 1;

                    FECAEDetRequest fECAEDetRequest = new FECAEDetRequest();
                    fECAEDetRequest.Concepto = 1;
                    // The document type and number come from the provisional data and are not
                    // revalidated.
                    fECAEDetRequest.DocTipo = _datosFactura.FeDetResp[0].DocTipo;
                    fECAEDetRequest.DocNro = _datosFactura.FeDetResp[0].DocNro;
                    fECAEDetRequest.CbteDesde = ultimoFacturado;
                    fECAEDetRequest.CbteHasta = ultimoFacturado;
                    fECAEDetRequest.CbteFch = fechaHoraProceso.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                    fECAEDetRequest.ImpTotal = _totalFactura;
                    fECAEDetRequest.ImpNeto = _totalFactura;
                    fECAEDetRequest.MonId = "PES";
                    fECAEDetRequest.MonCotiz = 1;

                    FECAERequest fECAERequest = new FECAERequest();
                    fECAERequest.FeCabReq = fECAECabRequest;
                    fECAERequest.FeDetReq = new FECAEDetRequest[] { fECAEDetRequest };

                    WsfeService wsfeService = new WsfeService();
                    FECAEResponse respuesta = wsfeService.SolicitarCAE(credenciales.FEAuth, fECAERequest);
                    // Any result other than "A" throws after the provisional row is already
                    // inserted in the caller's transaction.
                    if (respuesta.FeCabResp.Resultado != "A")
                    {
                        throw new Exception($"AFIP no aprobo la factura electronica: resultado {respuesta.FeCabResp.Resultado}");
                    }

                    // la respuesta aprobada queda en el archivo crudo aunque no se pueda completar la fila
                    using (StreamWriter archivoCrudo = new StreamWriter(nombre))
                    {
                        // The path is relative to the working directory, and an existing file with
                        // the same name is overwritten.
                        new XmlSerializer(typeof(FECAEResponse)).Serialize(archivoCrudo, respuesta);
                    }

                    // Completes the provisional row found by idFilaProvisoria with the approved
                    // response and the raw file name.
                    _completarDatosFE.Actualizar(connection, transaction, respuesta, nombre, idFilaProvisoria);
                }
                catch (Exception ex)
                {
                    // Failures from the credentials, CAE request, file or update steps are
                    // wrapped, with the original kept as InnerException.
                    throw new Exception("Excepcion al crear fila provisoria factura electronica", ex);
                }
            }
            catch
            {
                // A bare rethrow keeps the original stack trace of the wrapped exceptions above.
                throw;
            }
        }
    }
}
