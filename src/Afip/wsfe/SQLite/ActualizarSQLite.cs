/*
 * Writes the answer to an electronic invoice request into an existing FacturasElectronicas row,
 * picked by Id, with one parameterized UPDATE inside a transaction the caller owns. ActualizarFE
 * fills the layout made by CrearTablaRegistroFE from the response header, its first detail record
 * and a file name. ActualizarFEV2 fills the wider CrearTablaRegistroFEV2 layout from a
 * FacturaElectronicaClase holding response, request, issuer and client data. Both check arguments
 * and the open connection before the try, so those errors reach the caller unwrapped. Any later
 * failure comes back as an ApplicationException. Neither commits nor closes: the caller opens the
 * connection, begins the transaction and commits.
 */
using Gestion4.Afip.wsfe.SQLite.Models;
using ServiceReference2;
using System;
using System.Data.SQLite;
using System.Globalization;

namespace Gestion4.Afip.wsfe.SQLite
{
    /// <summary>
    /// Updater for the first table layout. The SQL names the column ArchivoDetalleCrudo, which only
    /// the CrearTablaRegistroFE layout has, so run it only against a table created by that class.
    /// </summary>
    public class ActualizarFE: IActualizarFE
    {
        /// <summary>
        /// Copies header fields and the first detail record of fECAEResponse, plus nombreArchivo,
        /// into the row whose Id equals id. The caller keeps ownership of the connection and
        /// transaction; nothing is committed here.
        /// </summary>
        public void Actualizar(SQLiteConnection connection, SQLiteTransaction transaction, FECAEResponse fECAEResponse, string nombreArchivo, int id)
        {
            // Each null guard throws before any SQL is built, so a bad call leaves the transaction
            // untouched.
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));
            fECAEResponse = fECAEResponse ?? throw new ArgumentNullException(nameof(fECAEResponse));
            // Only the empty string is rejected here; any other value, including whitespace, is
            // stored as given.
            nombreArchivo = nombreArchivo != "" ? nombreArchivo : throw new ArgumentException(nameof(nombreArchivo));
            // Ids start at 1 in an AUTOINCREMENT column, so zero and negative values cannot match
            // a row and are refused up front.
            if (id <= 0) throw new ArgumentException();

            // This check sits outside the try, so the InvalidOperationException reaches the caller
            // as is rather than wrapped.
            if (connection.State != System.Data.ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                using (var command = connection.CreateCommand())
                {
                    // Binding the caller's transaction means this update commits or rolls back
                    // together with the caller's other work.
                    command.Transaction = transaction;
                    // The WHERE clause limits the update to one row. Every SET column gets a new
                    // value, so fields missing from the response are overwritten with whatever the
                    // response holds.
                    command.CommandText = @"UPDATE FacturasElectronicas SET 
                                PuntoDeVenta = @PuntoDeVenta, 
                                FechaProceso = @FechaProceso, 
                                ResultadoCabeza = @ResultadoCabeza, 
                                CantidadDeRegistros = @CantidadDeRegistros, 
                                TipoComprobante = @TipoComprobante,
                                CuitEmisor = @CuitEmisor, 
                                Reproceso = @Reproceso, 
                                TipoDocumentoCliente = @TipoDocumentoCliente, 
                                NumeroDocumentoCliente = @NumeroDocumentoCliente, 
                                ResultadoDetalle = @ResultadoDetalle, 
                                CAE = @CAE, 
                                FechaVencimientoCAE = @FechaVencimientoCAE, 
                                ComprobanteDesde = @ComprobanteDesde, 
                                ComprobanteHasta = @ComprobanteHasta, 
                                FechaComprobante = @FechaComprobante, 
                                ArchivoDetalleCrudo = @ArchivoDetalleCrudo
                            WHERE Id = @Id";

                    // Each parameter is declared with a DbType first and given its value later by
                    // name. The names must match the @ placeholders in CommandText exactly, or the
                    // statement cannot bind.
                    command.Parameters.Add(new SQLiteParameter("@PuntoDeVenta", System.Data.DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@FechaProceso", System.Data.DbType.DateTime));
                    command.Parameters.Add(new SQLiteParameter("@ResultadoCabeza", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@CantidadDeRegistros", System.Data.DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@TipoComprobante", System.Data.DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@CuitEmisor", System.Data.DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@Reproceso", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@TipoDocumentoCliente", System.Data.DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@NumeroDocumentoCliente", System.Data.DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@ResultadoDetalle", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@CAE", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FechaVencimientoCAE", System.Data.DbType.DateTime));
                    command.Parameters.Add(new SQLiteParameter("@ComprobanteDesde", System.Data.DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@ComprobanteHasta", System.Data.DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@FechaComprobante", System.Data.DbType.DateTime));
                    command.Parameters.Add(new SQLiteParameter("@ArchivoDetalleCrudo", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@Id", System.Data.DbType.Int32));

                    // Header values come from FeCabResp. CUIT and client document numbers are sent
                    // as Int64 because they can exceed the Int32 range.
                    command.Parameters["@PuntoDeVenta"].Value = fECAEResponse.FeCabResp.PtoVta;
                    // FchProceso must be exactly 14 digits in year-month-day-hour-minute-second
                    // order. Any other length or a non-digit makes ParseExact throw a
                    // FormatException, which the catch below wraps.
                    command.Parameters["@FechaProceso"].Value = DateTime.ParseExact(fECAEResponse.FeCabResp.FchProceso, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                    command.Parameters["@ResultadoCabeza"].Value = fECAEResponse.FeCabResp.Resultado;
                    command.Parameters["@CantidadDeRegistros"].Value = fECAEResponse.FeCabResp.CantReg;
                    command.Parameters["@TipoComprobante"].Value = fECAEResponse.FeCabResp.CbteTipo;
                    command.Parameters["@CuitEmisor"].Value = fECAEResponse.FeCabResp.Cuit;
                    command.Parameters["@Reproceso"].Value = fECAEResponse.FeCabResp.Reproceso;
                    // Only the first detail record is read, even when CantReg reports more. If
                    // FeDetResp is empty, this index throws and the row is not updated.
                    command.Parameters["@TipoDocumentoCliente"].Value = fECAEResponse.FeDetResp[0].DocTipo;
                    command.Parameters["@NumeroDocumentoCliente"].Value = fECAEResponse.FeDetResp[0].DocNro;
                    command.Parameters["@ResultadoDetalle"].Value = fECAEResponse.FeDetResp[0].Resultado;
                    command.Parameters["@CAE"].Value = fECAEResponse.FeDetResp[0].CAE;
                    // CAEFchVto and, below, CbteFch hold an 8-digit year-month-day value with no
                    // time. Once parsed, each stored DateTime has midnight as its time.
                    command.Parameters["@FechaVencimientoCAE"].Value = DateTime.ParseExact(fECAEResponse.FeDetResp[0].CAEFchVto, "yyyyMMdd", CultureInfo.InvariantCulture);
                    command.Parameters["@ComprobanteDesde"].Value = fECAEResponse.FeDetResp[0].CbteDesde;
                    command.Parameters["@ComprobanteHasta"].Value = fECAEResponse.FeDetResp[0].CbteHasta;
                    command.Parameters["@FechaComprobante"].Value = DateTime.ParseExact(fECAEResponse.FeDetResp[0].CbteFch, "yyyyMMdd", CultureInfo.InvariantCulture);
                    command.Parameters["@ArchivoDetalleCrudo"].Value = nombreArchivo;
                    // The row key is set last. Its name matches the WHERE clause placeholder.
                    command.Parameters["@Id"].Value = id;
                    
                    // The affected row count is ignored. If no row has this Id, the call finishes
                    // without error and nothing changes.
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Parse errors, index errors and SQLite errors all come back as one
                // ApplicationException with the cause kept as the inner exception. The caller must
                // roll back the transaction.
                throw new ApplicationException($"Error al InsertarFE ", ex);
            }
        }
    }

    /// <summary>
    /// Updater for the CrearTablaRegistroFEV2 layout. It writes Concepto, the amounts, issuer and
    /// client columns and ArchivoDetalleCrudoCAE, which the first layout lacks.
    /// </summary>
    public class ActualizarFEV2: IActualizarFEV2
    {
        /// <summary>
        /// Takes every value from factura. Header and detail fields come from RespuestaCAE, amounts
        /// and currency from SolicitudCAE, and the rest from Emisor, Cliente and factura itself.
        /// Any of these parts being null fails inside the try and is wrapped.
        /// </summary>
        public void Actualizar(SQLiteConnection connection, SQLiteTransaction transaction, FacturaElectronicaClase factura)
        {
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));
            factura = factura ?? throw new ArgumentNullException(nameof(factura));
            // The row key is read from factura.Id instead of a separate argument. Zero or negative
            // is refused before any SQL runs.
            if (factura.Id <= 0) throw new ArgumentException("el id no puede ser menor o igual a 0");

            if (connection.State != System.Data.ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    // Same single-row update as ActualizarFE, extended with the V2 columns. The
                    // raw file name goes to ArchivoDetalleCrudoCAE, while its parameter keeps the
                    // name @ArchivoDetalleCrudo.
                    command.CommandText = @"UPDATE FacturasElectronicas SET 

                                                PuntoDeVenta = @PuntoDeVenta, 
                                                FechaProceso = @FechaProceso, 
                                                ResultadoCabeza = @ResultadoCabeza, 
                                                CantidadDeRegistros = @CantidadDeRegistros, 
                                                TipoComprobante = @TipoComprobante,
                                                CuitEmisor = @CuitEmisor, 
                                                Reproceso = @Reproceso, 

                                                TipoDocumentoCliente = @TipoDocumentoCliente, 
                                                NumeroDocumentoCliente = @NumeroDocumentoCliente, 
                                                ResultadoDetalle = @ResultadoDetalle, 
                                                CAE = @CAE, 
                                                FechaVencimientoCAE = @FechaVencimientoCAE, 
                                                ComprobanteDesde = @ComprobanteDesde, 
                                                ComprobanteHasta = @ComprobanteHasta, 
                                                FechaComprobante = @FechaComprobante, 
                                                Concepto = @Concepto,

                                                ArchivoDetalleCrudoCAE = @ArchivoDetalleCrudo, 

                                                ImpTotal = @ImpTotal,
                                                ImpTotConc = @ImpTotConc,
                                                ImpNeto = @ImpNeto,
                                                ImpIVA = @ImpIVA,
                                                ImpTrib = @ImpTrib, 
                                                MonId = @MonId, 
                                                MonCotiz = @MonCotiz, 

                                                FEEmisorCondicion = @FEEmisorCondicion,
                                                FEEmisorNombre = @FEEmisorNombre,
                                                FEEmisorDireccion = @FEEmisorDireccion,
                                                FEEMisorLocalidad = @FEEMisorLocalidad,
                                                FEEMisorTelefono = @FEEMisorTelefono,
                                                FEEmisorIIBB = @FEEmisorIIBB,
                                                FEEmisorInicioActividades = @FEEmisorInicioActividades,

                                                FEClienteCondicion = @FEClienteCondicion,
                                                FEClienteNombre = @FEClienteNombre,
                                                FEClienteNumeroTelefono = @FEClienteNumeroTelefono,
                                                FEClienteDomicilio = @FEClienteDomicilio,

                                                FEVentaReferenciaTicket = @FEVentaReferenciaTicket

                                            WHERE Id = @Id";

                    command.Parameters.Add(new SQLiteParameter("@PuntoDeVenta", System.Data.DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@FechaProceso", System.Data.DbType.DateTime));
                    command.Parameters.Add(new SQLiteParameter("@ResultadoCabeza", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@CantidadDeRegistros", System.Data.DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@TipoComprobante", System.Data.DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@CuitEmisor", System.Data.DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@Reproceso", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@TipoDocumentoCliente", System.Data.DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@NumeroDocumentoCliente", System.Data.DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@ResultadoDetalle", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@CAE", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FechaVencimientoCAE", System.Data.DbType.DateTime));
                    command.Parameters.Add(new SQLiteParameter("@ComprobanteDesde", System.Data.DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@ComprobanteHasta", System.Data.DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@FechaComprobante", System.Data.DbType.DateTime));
                    command.Parameters.Add(new SQLiteParameter("@Concepto", System.Data.DbType.Int32));

                    // The parameter name differs from the target column ArchivoDetalleCrudoCAE.
                    // Renaming one side means editing the SET clause too.
                    command.Parameters.Add(new SQLiteParameter("@ArchivoDetalleCrudo", System.Data.DbType.String));

                    command.Parameters.Add(new SQLiteParameter("@ImpTotal", System.Data.DbType.Double));
                    command.Parameters.Add(new SQLiteParameter("@ImpTotConc", System.Data.DbType.Double));
                    command.Parameters.Add(new SQLiteParameter("@ImpNeto", System.Data.DbType.Double));
                    command.Parameters.Add(new SQLiteParameter("@ImpIVA", System.Data.DbType.Double));
                    command.Parameters.Add(new SQLiteParameter("@ImpTrib", System.Data.DbType.Double));
                    command.Parameters.Add(new SQLiteParameter("@MonId", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@MonCotiz", System.Data.DbType.String));

                    command.Parameters.Add(new SQLiteParameter("@FEEmisorCondicion", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEEmisorNombre", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEEmisorDireccion", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEEMisorLocalidad", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEEMisorTelefono", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEEmisorIIBB", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEEmisorInicioActividades", System.Data.DbType.String));

                    command.Parameters.Add(new SQLiteParameter("@FEClienteCondicion", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEClienteNombre", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEClienteNumeroTelefono", System.Data.DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEClienteDomicilio", System.Data.DbType.String));

                    command.Parameters.Add(new SQLiteParameter("@FEVentaReferenciaTicket", System.Data.DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@Id", System.Data.DbType.Int32));

                    // Response fields are read from RespuestaCAE in the same way as in
                    // ActualizarFE, with the same digit-count rules for dates and only the first
                    // detail record.
                    command.Parameters["@PuntoDeVenta"].Value = factura.RespuestaCAE.FeCabResp.PtoVta;
                    command.Parameters["@FechaProceso"].Value = DateTime.ParseExact(factura.RespuestaCAE.FeCabResp.FchProceso, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                    command.Parameters["@ResultadoCabeza"].Value = factura.RespuestaCAE.FeCabResp.Resultado;
                    command.Parameters["@CantidadDeRegistros"].Value = factura.RespuestaCAE.FeCabResp.CantReg;
                    command.Parameters["@TipoComprobante"].Value = factura.RespuestaCAE.FeCabResp.CbteTipo;
                    command.Parameters["@CuitEmisor"].Value = factura.RespuestaCAE.FeCabResp.Cuit;
                    command.Parameters["@Reproceso"].Value = factura.RespuestaCAE.FeCabResp.Reproceso;
                    command.Parameters["@TipoDocumentoCliente"].Value = factura.RespuestaCAE.FeDetResp[0].DocTipo;
                    command.Parameters["@NumeroDocumentoCliente"].Value = factura.RespuestaCAE.FeDetResp[0].DocNro;
                    command.Parameters["@ResultadoDetalle"].Value = factura.RespuestaCAE.FeDetResp[0].Resultado;
                    command.Parameters["@CAE"].Value = factura.RespuestaCAE.FeDetResp[0].CAE;
                    command.Parameters["@FechaVencimientoCAE"].Value = DateTime.ParseExact(factura.RespuestaCAE.FeDetResp[0].CAEFchVto, "yyyyMMdd", CultureInfo.InvariantCulture);
                    command.Parameters["@ComprobanteDesde"].Value = factura.RespuestaCAE.FeDetResp[0].CbteDesde;
                    command.Parameters["@ComprobanteHasta"].Value = factura.RespuestaCAE.FeDetResp[0].CbteHasta;
                    command.Parameters["@FechaComprobante"].Value = DateTime.ParseExact(factura.RespuestaCAE.FeDetResp[0].CbteFch, "yyyyMMdd", CultureInfo.InvariantCulture);
                    // Concepto is the one response field the first updater does not store.
                    command.Parameters["@Concepto"].Value = factura.RespuestaCAE.FeDetResp[0].Concepto;

                    command.Parameters["@ArchivoDetalleCrudo"].Value = factura.ArchivoDetalleCrudo;

                    // Amounts and currency come from the request's first detail record, not from
                    // the response, so they show what was sent.
                    command.Parameters["@ImpTotal"].Value = factura.SolicitudCAE.FeDetReq[0].ImpTotal;
                    command.Parameters["@ImpTotConc"].Value = factura.SolicitudCAE.FeDetReq[0].ImpTotConc;
                    command.Parameters["@ImpNeto"].Value = factura.SolicitudCAE.FeDetReq[0].ImpNeto;
                    command.Parameters["@ImpIVA"].Value = factura.SolicitudCAE.FeDetReq[0].ImpIVA;
                    command.Parameters["@ImpTrib"].Value = factura.SolicitudCAE.FeDetReq[0].ImpTrib;
                    command.Parameters["@MonId"].Value = factura.SolicitudCAE.FeDetReq[0].MonId;
                    command.Parameters["@MonCotiz"].Value = factura.SolicitudCAE.FeDetReq[0].MonCotiz;

                    // Issuer data is copied from factura.Emisor as text. FechaInicioActividades is
                    // stored unparsed in a TEXT column.
                    command.Parameters["@FEEmisorCondicion"].Value = factura.Emisor.Condicion;
                    command.Parameters["@FEEmisorNombre"].Value = factura.Emisor.Nombre;
                    command.Parameters["@FEEmisorDireccion"].Value = factura.Emisor.Direccion;
                    command.Parameters["@FEEMisorLocalidad"].Value = factura.Emisor.Localidad;
                    command.Parameters["@FEEMisorTelefono"].Value = factura.Emisor.Telefono;
                    command.Parameters["@FEEmisorIIBB"].Value = factura.Emisor.IIBB;
                    command.Parameters["@FEEmisorInicioActividades"].Value = factura.Emisor.FechaInicioActividades;

                    command.Parameters["@FEClienteCondicion"].Value = factura.Cliente.Condicion;
                    command.Parameters["@FEClienteNombre"].Value = factura.Cliente.Nombre;
                    command.Parameters["@FEClienteNumeroTelefono"].Value = factura.Cliente.NumeroTelefono;
                    command.Parameters["@FEClienteDomicilio"].Value = factura.Cliente.Domicilio;

                    // The ticket reference is bound as Int64 to fit the INTEGER column
                    // FEVentaReferenciaTicket.
                    command.Parameters["@FEVentaReferenciaTicket"].Value = factura.VentaRefenciaTicket;
                    command.Parameters["@Id"].Value = factura.Id;

                    // As in ActualizarFE, a missing Id updates nothing and raises no error.
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Every failure after the guards comes back wrapped, with the original exception
                // as InnerException.
                throw new ApplicationException($"Error al InsertarFE ", ex);
            }
        }
    }

}
