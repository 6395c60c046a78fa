/*
 * Writes one row to the FacturasElectronicas SQLite table from a FECAEResponse, inside a
 * connection and transaction that the caller opens and owns. Neither method commits, rolls back or
 * closes anything, so the row lasts only if the caller commits. InsertarFE stores the response
 * header and its first detail entry, including CAE, CAE expiry and the invoice date.
 * InsertarFEProvisorio stores a smaller set of columns that leaves out results, the reprocess
 * flag, the CAE and every date but the process date. Argument and connection checks throw
 * directly; any failure inside the insert is rethrown as ApplicationException with the original as
 * InnerException.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using ServiceReference2;


namespace Gestion4.Afip.wsfe.SQLite
{
    /// <summary>
    /// Full insert variant, used where the response carries the CAE and the detail results.
    /// </summary>
    public class InsertarFE : IInsertarFE
    {
        /// <summary>
        /// Builds a parameterized INSERT, binds values from fECAEResponse.FeCabResp and
        /// FeDetResp[0], and executes it once; nombreArchivo is stored as the value of
        /// ArchivoDetalleCrudo.
        /// </summary>
        public void Insertar( SQLiteConnection connection, SQLiteTransaction transaction, FECAEResponse fECAEResponse, string nombreArchivo)
        {
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));
            fECAEResponse = fECAEResponse ?? throw new ArgumentNullException(nameof(fECAEResponse));
            // Only an empty string is rejected here; the exception is raised before the try, so it
            // reaches the caller unwrapped.
            nombreArchivo = nombreArchivo == ""
               ? throw new ArgumentException(nameof(nombreArchivo))
               : nombreArchivo;

            // The method never opens the connection itself, so the caller must open it before
            // calling; this check sits outside the try and is not wrapped either.
            if (connection.State != System.Data.ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                using (var command = connection.CreateCommand())
                {
                    // Binding the command to the caller's transaction makes this row commit or
                    // roll back together with whatever else the caller does in that transaction.
                    command.Transaction = transaction;
                    // Every column here has a parameter of the same name below; adding a column
                    // means editing the column list, the VALUES list, the Add call and the value
                    // assignment together.
                    command.CommandText = @"INSERT INTO FacturasElectronicas (
                                                PuntoDeVenta, FechaProceso, ResultadoCabeza, CantidadDeRegistros, TipoComprobante,
                                                CuitEmisor, Reproceso, TipoDocumentoCliente, NumeroDocumentoCliente, ResultadoDetalle, 
                                                CAE, FechaVencimientoCAE, ComprobanteDesde, ComprobanteHasta, FechaComprobante, ArchivoDetalleCrudo
                                             ) VALUES (
                                                @PuntoDeVenta, @FechaProceso, @ResultadoCabeza, @CantidadDeRegistros, @TipoComprobante, 
                                                @CuitEmisor, @Reproceso, @TipoDocumentoCliente, @NumeroDocumentoCliente, @ResultadoDetalle, 
                                                @CAE, @FechaVencimientoCAE, @ComprobanteDesde, @ComprobanteHasta, @FechaComprobante, @ArchivoDetalleCrudo
                                             )";

                    // Parameters are declared with their DbType first and given values by name
                    // afterwards; a name that doesn't match one added here makes the indexer throw
                    // inside the try.
                    command.Parameters.Add(new SQLiteParameter("@PuntoDeVenta", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@FechaProceso", DbType.DateTime));
                    command.Parameters.Add(new SQLiteParameter("@ResultadoCabeza", DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@CantidadDeRegistros", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@TipoComprobante", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@CuitEmisor", DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@Reproceso", DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@TipoDocumentoCliente", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@NumeroDocumentoCliente", DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@ResultadoDetalle", DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@CAE", DbType.String));
                    command.Parameters.Add(new SQLiteParameter("@FechaVencimientoCAE", DbType.DateTime));
                    command.Parameters.Add(new SQLiteParameter("@ComprobanteDesde", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@ComprobanteHasta", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@FechaComprobante", DbType.DateTime));
                    command.Parameters.Add(new SQLiteParameter("@ArchivoDetalleCrudo", DbType.String));

                    command.Parameters["@PuntoDeVenta"].Value = fECAEResponse.FeCabResp.PtoVta;
                    // ParseExact needs exactly 14 digits in year, month, day, hour, minute, second
                    // order; any other length or non-digit text throws FormatException, which the
                    // catch below wraps.
                    command.Parameters["@FechaProceso"].Value = DateTime.ParseExact(fECAEResponse.FeCabResp.FchProceso, "yyyyMMddHHmmss", CultureInfo.InvariantCulture); ;
                    command.Parameters["@ResultadoCabeza"].Value = fECAEResponse.FeCabResp.Resultado;
                    command.Parameters["@CantidadDeRegistros"].Value = fECAEResponse.FeCabResp.CantReg;
                    command.Parameters["@TipoComprobante"].Value = fECAEResponse.FeCabResp.CbteTipo;
                    command.Parameters["@CuitEmisor"].Value = fECAEResponse.FeCabResp.Cuit;
                    command.Parameters["@Reproceso"].Value = fECAEResponse.FeCabResp.Reproceso;
                    // Only the first detail entry is read, so a response holding several stores
                    // just one; an empty FeDetResp throws here and is wrapped by the catch.
                    command.Parameters["@TipoDocumentoCliente"].Value = fECAEResponse.FeDetResp[0].DocTipo;
                    command.Parameters["@NumeroDocumentoCliente"].Value = fECAEResponse.FeDetResp[0].DocNro;
                    command.Parameters["@ResultadoDetalle"].Value = fECAEResponse.FeDetResp[0].Resultado;
                    command.Parameters["@CAE"].Value = fECAEResponse.FeDetResp[0].CAE;
                    // CAEFchVto and CbteFch carry only 8 digits (year, month, day), so the stored
                    // DateTime has a midnight time part.
                    command.Parameters["@FechaVencimientoCAE"].Value = DateTime.ParseExact(fECAEResponse.FeDetResp[0].CAEFchVto, "yyyyMMdd", CultureInfo.InvariantCulture);
                    command.Parameters["@ComprobanteDesde"].Value = fECAEResponse.FeDetResp[0].CbteDesde;
                    command.Parameters["@ComprobanteHasta"].Value = fECAEResponse.FeDetResp[0].CbteHasta;
                    command.Parameters["@FechaComprobante"].Value = DateTime.ParseExact(fECAEResponse.FeDetResp[0].CbteFch, "yyyyMMdd", CultureInfo.InvariantCulture);
                    command.Parameters["@ArchivoDetalleCrudo"].Value = nombreArchivo;


                    // The affected-row count returned here is ignored; a constraint violation
                    // surfaces as an exception instead.
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The transaction is not rolled back here; the wrapped exception lets the caller,
                // which owns the transaction, decide.
                throw new ApplicationException("Error al InsertarFE ", ex);
            }


        }
    }

    /// <summary>
    /// Provisional variant: the same checks and flow as InsertarFE, but ResultadoCabeza, Reproceso,
    /// ResultadoDetalle, CAE, FechaVencimientoCAE and FechaComprobante are not written, so those
    /// columns get whatever the table defines for missing values.
    /// </summary>
    public class InsertarFEProvisorio : IInsertarFE
    {
        /// <summary>
        /// Same contract as InsertarFE.Insertar: the caller provides an open connection and its
        /// transaction, and nombreArchivo goes to ArchivoDetalleCrudo.
        /// </summary>
        public void Insertar( SQLiteConnection connection, SQLiteTransaction transaction, FECAEResponse fECAEResponse, string nombreArchivo)
        {
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));
            fECAEResponse = fECAEResponse ?? throw new ArgumentNullException(nameof(fECAEResponse));
            nombreArchivo = nombreArchivo == ""
               ? throw new ArgumentException(nameof(nombreArchivo))
               : nombreArchivo;

            // As in InsertarFE, an unopened connection is rejected before any command is built,
            // and the exception is not wrapped.
            if (connection.State != System.Data.ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    // Ten columns and ten parameters that must stay paired by name.
                    command.CommandText = @"INSERT INTO FacturasElectronicas (
                                                PuntoDeVenta, FechaProceso, CantidadDeRegistros, TipoComprobante,
                                                CuitEmisor, TipoDocumentoCliente, NumeroDocumentoCliente, 
                                                ComprobanteDesde, ComprobanteHasta, ArchivoDetalleCrudo
                                             ) VALUES (
                                                @PuntoDeVenta, @FechaProceso, @CantidadDeRegistros, @TipoComprobante, 
                                                @CuitEmisor, @TipoDocumentoCliente, @NumeroDocumentoCliente, 
                                                @ComprobanteDesde, @ComprobanteHasta, @ArchivoDetalleCrudo
                                             )";
                    command.Parameters.Add(new SQLiteParameter("@PuntoDeVenta", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@FechaProceso", DbType.DateTime));
                    command.Parameters.Add(new SQLiteParameter("@CantidadDeRegistros", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@TipoComprobante", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@CuitEmisor", DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@TipoDocumentoCliente", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@NumeroDocumentoCliente", DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@ComprobanteDesde", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@ComprobanteHasta", DbType.Int32));
                    command.Parameters.Add(new SQLiteParameter("@ArchivoDetalleCrudo", DbType.String));

                    command.Parameters["@PuntoDeVenta"].Value = fECAEResponse.FeCabResp.PtoVta;
                    // FchProceso is still parsed with the 14-digit format, so this variant fails
                    // the same way as InsertarFE when that string is missing or malformed.
                    command.Parameters["@FechaProceso"].Value = DateTime.ParseExact(fECAEResponse.FeCabResp.FchProceso, "yyyyMMddHHmmss", CultureInfo.InvariantCulture); ;
                    command.Parameters["@CantidadDeRegistros"].Value = fECAEResponse.FeCabResp.CantReg;
                    command.Parameters["@TipoComprobante"].Value = fECAEResponse.FeCabResp.CbteTipo;
                    command.Parameters["@CuitEmisor"].Value = fECAEResponse.FeCabResp.Cuit;
                    // Again only FeDetResp[0] is used.
                    command.Parameters["@TipoDocumentoCliente"].Value = fECAEResponse.FeDetResp[0].DocTipo;
                    command.Parameters["@NumeroDocumentoCliente"].Value = fECAEResponse.FeDetResp[0].DocNro;
                    command.Parameters["@ComprobanteDesde"].Value = fECAEResponse.FeDetResp[0].CbteDesde;
                    command.Parameters["@ComprobanteHasta"].Value = fECAEResponse.FeDetResp[0].CbteHasta;
                    command.Parameters["@ArchivoDetalleCrudo"].Value = nombreArchivo;


                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The message names this class so the wrapped error shows which variant failed.
                throw new ApplicationException("Error al InsertarFEProvisorio ", ex);
            }


        }
    }


}
