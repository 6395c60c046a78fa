/*
 * Records a provisional invoice row in FacturasElectronicas from the data prepared for a CAE
 * request, not from a service response. The header comes from SolicitudCAE.FeCabReq and the detail
 * from the first FeDetReq entry; issuer and client fields come from Emisor and Cliente, and the
 * last column holds a sale ticket reference. No CAE, result or process-date column is written. The
 * caller supplies an open connection and its transaction and is responsible for committing,
 * rolling back and closing.
 */
using Gestion4.Afip.wsfe.SQLite.Models;
using System.Data;
using System.Data.SQLite;
using System;
using ServiceReference1;


namespace Gestion4.Afip.wsfe.SQLite
{
    /// <summary>
    /// Implements IInsertarFEV2, whose Insertar takes one FacturaElectronicaClase and no file name,
    /// unlike IInsertarFE.
    /// </summary>
    public class InsertarFEProvisorioV2 : IInsertarFEV2
    {
        /// <summary>
        /// Builds a single parameterized INSERT, binds each value from datosFactura by parameter
        /// name, and executes it in the caller's transaction.
        /// </summary>
        public void Insertar(SQLiteConnection connection, SQLiteTransaction transaction, FacturaElectronicaClase datosFactura)
        {
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));
            datosFactura = datosFactura ?? throw new ArgumentNullException(nameof(datosFactura));

            // Checked outside the try, so an unopened connection throws InvalidOperationException
            // unwrapped; the method never opens it itself.
            if (connection.State != System.Data.ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                using (var command = connection.CreateCommand())
                {
                    // The insert joins the caller's transaction and is discarded if the caller
                    // rolls back.
                    command.Transaction = transaction;
                    // The columns fall into groups: invoice identity, amounts, issuer data, client
                    // data, and the ticket reference. Every column has a parameter of the same
                    // name, and the spelling must match exactly, including FEEMisorLocalidad and
                    // FEEMisorTelefono.
                    command.CommandText = @"INSERT INTO FacturasElectronicas (
                                                PuntoDeVenta, CantidadDeRegistros, TipoComprobante,
                                                Concepto, TipoDocumentoCliente, NumeroDocumentoCliente, 
                                                ComprobanteDesde, ComprobanteHasta, FechaComprobante, 

                                                ImpTotal, ImpTotConc, ImpNeto, ImpIVA, ImpTrib, MonId, MonCotiz,
                                                 
                                                FEEmisorCondicion, FEEmisorNombre, FEEmisorDireccion, FEEMisorLocalidad, FEEMisorTelefono,
                                                FEEmisorIIBB, FEEmisorInicioActividades,

                                                FEClienteCondicion, FEClienteNombre, FEClienteNumeroTelefono, 
                                                FEClienteDomicilio,

                                                FEVentaReferenciaTicket
                                             ) VALUES (
                                                @PuntoDeVenta, @CantidadDeRegistros, @TipoComprobante,
                                                @Concepto, @TipoDocumentoCliente, @NumeroDocumentoCliente, 
                                                @ComprobanteDesde, @ComprobanteHasta, @FechaComprobante, 

                                                @ImpTotal, @ImpTotConc, @ImpNeto, @ImpIVA, @ImpTrib, @MonId, @MonCotiz,
                                                 
                                                @FEEmisorCondicion, @FEEmisorNombre, @FEEmisorDireccion, @FEEMisorLocalidad, @FEEMisorTelefono,
                                                @FEEmisorIIBB, @FEEmisorInicioActividades,

                                                @FEClienteCondicion, @FEClienteNombre, @FEClienteNumeroTelefono, 
                                                @FEClienteDomicilio,

                                                @FEVentaReferenciaTicket
                                             )";
                    // Parameters are declared with a DbType here and filled by name below; a name
                    // typed differently in the two places makes the indexer throw inside the try.
                    command.Parameters.Add(new SQLiteParameter("@PuntoDeVenta", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@CantidadDeRegistros", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@TipoComprobante", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@Concepto", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@TipoDocumentoCliente", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@NumeroDocumentoCliente", DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@ComprobanteDesde", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@ComprobanteHasta", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@FechaComprobante", DbType.DateTime));
                    // All amounts are bound as Double, so they are stored as floating-point
                    // values.
                    command.Parameters.Add(new SQLiteParameter("@ImpTotal", DbType.Double));
                    command.Parameters.Add(new SQLiteParameter("@ImpTotConc", DbType.Double));
                    command.Parameters.Add(new SQLiteParameter("@ImpNeto", DbType.Double));
                    command.Parameters.Add(new SQLiteParameter("@ImpIVA", DbType.Double));
                    command.Parameters.Add(new SQLiteParameter("@ImpTrib", DbType.Double));
                    command.Parameters.Add(new SQLiteParameter("@MonId", DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@MonCotiz", DbType.Double));

                    command.Parameters.Add(new SQLiteParameter("@FEEmisorCondicion", DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEEmisorNombre", DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEEmisorDireccion", DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEEMisorLocalidad", DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEEMisorTelefono", DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEEmisorIIBB", DbType.String));
                    // The issuer start-of-activities value is declared as a String parameter, so
                    // it is stored as the text it arrives with and is not parsed as a date.
                    command.Parameters.Add(new SQLiteParameter("@FEEmisorInicioActividades", DbType.String));

                    command.Parameters.Add(new SQLiteParameter("@FEClienteCondicion", DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEClienteNombre", DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEClienteNumeroTelefono", DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FEClienteDomicilio", DbType.String));

                    // The ticket reference is bound as Int64.
                    command.Parameters.Add(new SQLiteParameter("@FEVentaReferenciaTicket", DbType.Int64));

                    // Header values come from the request's FeCabReq; a null SolicitudCAE or
                    // FeCabReq throws NullReferenceException here, and the catch wraps it.
                    command.Parameters["@PuntoDeVenta"].Value = datosFactura.SolicitudCAE.FeCabReq.PtoVta;
                    command.Parameters["@CantidadDeRegistros"].Value = datosFactura.SolicitudCAE.FeCabReq.CantReg;
                    command.Parameters["@TipoComprobante"].Value = datosFactura.SolicitudCAE.FeCabReq.CbteTipo;
                    // Only FeDetReq[0] is read, so a request with several detail entries stores
                    // just the first; an empty FeDetReq throws and is wrapped.
                    command.Parameters["@Concepto"].Value = datosFactura.SolicitudCAE.FeDetReq[0].Concepto;
                    command.Parameters["@TipoDocumentoCliente"].Value = datosFactura.SolicitudCAE.FeDetReq[0].DocTipo;
                    command.Parameters["@NumeroDocumentoCliente"].Value = datosFactura.SolicitudCAE.FeDetReq[0].DocNro;
                    command.Parameters["@ComprobanteDesde"].Value = datosFactura.SolicitudCAE.FeDetReq[0].CbteDesde;
                    command.Parameters["@ComprobanteHasta"].Value = datosFactura.SolicitudCAE.FeDetReq[0].CbteHasta;
                    // CbteFch is assigned without the ParseExact conversion that InsertarFE
                    // applies to its response dates.
                    command.Parameters["@FechaComprobante"].Value = datosFactura.SolicitudCAE.FeDetReq[0].CbteFch;
                    command.Parameters["@ImpTotal"].Value = datosFactura.SolicitudCAE.FeDetReq[0].ImpTotal;
                    command.Parameters["@ImpTotConc"].Value = datosFactura.SolicitudCAE.FeDetReq[0].ImpTotConc;
                    command.Parameters["@ImpNeto"].Value = datosFactura.SolicitudCAE.FeDetReq[0].ImpNeto;
                    command.Parameters["@ImpIVA"].Value = datosFactura.SolicitudCAE.FeDetReq[0].ImpIVA;
                    command.Parameters["@ImpTrib"].Value = datosFactura.SolicitudCAE.FeDetReq[0].ImpTrib;
                    command.Parameters["@MonId"].Value = datosFactura.SolicitudCAE.FeDetReq[0].MonId;
                    command.Parameters["@MonCotiz"].Value = datosFactura.SolicitudCAE.FeDetReq[0].MonCotiz;

                    // Issuer fields are read from datosFactura.Emisor; if Emisor is null, the
                    // first access throws and the catch wraps it.
                    command.Parameters["@FEEmisorCondicion"].Value = datosFactura.Emisor.Condicion;
                    command.Parameters["@FEEmisorNombre"].Value = datosFactura.Emisor.Nombre;
                    command.Parameters["@FEEmisorDireccion"].Value = datosFactura.Emisor.Direccion;
                    command.Parameters["@FEEMisorLocalidad"].Value = datosFactura.Emisor.Localidad;
                    command.Parameters["@FEEMisorTelefono"].Value = datosFactura.Emisor.Telefono;
                    command.Parameters["@FEEmisorIIBB"].Value = datosFactura.Emisor.IIBB;
                    command.Parameters["@FEEmisorInicioActividades"].Value = datosFactura.Emisor.FechaInicioActividades;

                    // Client fields are read from datosFactura.Cliente under the same null rule as
                    // Emisor.
                    command.Parameters["@FEClienteCondicion"].Value = datosFactura.Cliente.Condicion;
                    command.Parameters["@FEClienteNombre"].Value = datosFactura.Cliente.Nombre;
                    command.Parameters["@FEClienteNumeroTelefono"].Value = datosFactura.Cliente.NumeroTelefono;
                    command.Parameters["@FEClienteDomicilio"].Value = datosFactura.Cliente.Domicilio;

                    // The property name VentaRefenciaTicket is spelled as the model declares it.
                    command.Parameters["@FEVentaReferenciaTicket"].Value = datosFactura.VentaRefenciaTicket;


                    // The affected-row count is not checked; failures arrive only as exceptions.
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Nothing is rolled back here; the caller owns the transaction and receives the
                // original error as InnerException.
                throw new ApplicationException("Error al InsertarFEProvisorio ", ex);
            }


        }
    }
}
