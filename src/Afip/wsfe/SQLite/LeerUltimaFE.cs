/*
 * Reads the FacturasElectronicas row with the highest Id and returns it as a one-element list of
 * FECAEResponse, or an empty list when the table has no rows. It uses the caller's open connection
 * and transaction and leaves commit or rollback to the caller, e.g. LeerFEService through
 * LeerUltimaFEStrategy. A list is returned so the result fits the ILeerFEStrategy signature shared
 * with the range reads.
 */
using ServiceReference2;
using System.Data;
using System.Data.SQLite;

namespace Gestion4.Afip.wsfe.SQLite
{
    public class LeerUltimaFE : ILeerUltimaFE
    {
        public List<FECAEResponse> Leer(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            // These checks sit outside the try, so their exceptions reach the caller unwrapped.
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            transaction = transaction ?? throw new ArgumentNullException(nameof(transaction));

            // The connection is never opened here; it must arrive open.
            if (connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("La conexión no está abierta.");
            }

            // Failures from here on are rethrown as ApplicationException with the original as
            // inner exception.
            try
            {
                List<FECAEResponse> listaFacturasElectronicas = new List<FECAEResponse>();

                using (SQLiteCommand command = connection.CreateCommand())
                {
                    command.Transaction = transaction;

                    // Descending Id with LIMIT 1 picks the single row with the highest Id,
                    // whatever its dates or numbers.
                    command.CommandText = @"SELECT *
                                            FROM FacturasElectronicas
                                            ORDER BY Id DESC
                                            LIMIT 1;";

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        // if rather than while: at most one row is read.
                        if (reader.Read())
                        {
                            FECAEResponse respuestaFacturaElectronica = new FECAEResponse();
                            respuestaFacturaElectronica.FeCabResp = new FECAECabResponse();
                            respuestaFacturaElectronica.FeDetResp = new FECAEDetResponse[1];
                            // The row becomes one response whose detail array has exactly one
                            // element.
                            respuestaFacturaElectronica.FeDetResp[0] = new FECAEDetResponse();

                            respuestaFacturaElectronica.FeCabResp.PtoVta = Convert.ToInt32(reader["PuntoDeVenta"]);
                            // The process time keeps seconds (yyyyMMddHHmmss); the other dates
                            // keep only yyyyMMdd.
                            respuestaFacturaElectronica.FeCabResp.FchProceso = Convert.ToDateTime(reader["FechaProceso"]).ToString("yyyyMMddHHmmss");
                            // A NULL text column becomes an empty string, but a NULL numeric or
                            // date column throws and ends the read.
                            respuestaFacturaElectronica.FeCabResp.Resultado = Convert.ToString(reader["ResultadoCabeza"]);
                            respuestaFacturaElectronica.FeCabResp.CantReg = Convert.ToInt32(reader["CantidadDeRegistros"]);
                            respuestaFacturaElectronica.FeCabResp.CbteTipo = Convert.ToInt32(reader["TipoComprobante"]);
                            respuestaFacturaElectronica.FeCabResp.Cuit = Convert.ToInt64(reader["CuitEmisor"]);
                            respuestaFacturaElectronica.FeCabResp.Reproceso = Convert.ToString(reader["Reproceso"]);

                            respuestaFacturaElectronica.FeDetResp[0].DocTipo = Convert.ToInt32(reader["TipoDocumentoCliente"]);
                            respuestaFacturaElectronica.FeDetResp[0].DocNro = Convert.ToInt64(reader["NumeroDocumentoCliente"]);
                            respuestaFacturaElectronica.FeDetResp[0].Resultado = Convert.ToString(reader["ResultadoDetalle"]);
                            respuestaFacturaElectronica.FeDetResp[0].CAE = Convert.ToString(reader["CAE"]);
                            respuestaFacturaElectronica.FeDetResp[0].CAEFchVto = Convert.ToDateTime(reader["FechaVencimientoCAE"]).ToString("yyyyMMdd");
                            // Invoice numbers are read as 32-bit; a value above int.MaxValue
                            // throws OverflowException.
                            respuestaFacturaElectronica.FeDetResp[0].CbteDesde = Convert.ToInt32(reader["ComprobanteDesde"]);
                            respuestaFacturaElectronica.FeDetResp[0].CbteHasta = Convert.ToInt32(reader["ComprobanteHasta"]);
                            respuestaFacturaElectronica.FeDetResp[0].CbteFch = Convert.ToDateTime(reader["FechaComprobante"]).ToString("yyyyMMdd");

                            // Returns from inside the using blocks; reader and command are still
                            // disposed on the way out.
                            return new List<FECAEResponse>() { respuestaFacturaElectronica };
                        }
                    }
                }

                // Reached only when the table is empty, giving an empty list.
                return listaFacturasElectronicas;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error al LeerFERangoNumeroTicket ", ex);
            }
        }
    }
}
