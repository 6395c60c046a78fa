/*
 * Replaces an existing sale, identified by its ticket number, with new contents inside a
 * transaction supplied by the caller. Modificar first confirms that the ticket has detail rows,
 * then deletes them. It updates the InformacionVentas header's total and date, and stores the new
 * sale's cart under the same ticket. It neither commits nor rolls back; ModificarVentaService does
 * that, so any failure undoes all three steps.
 */
using System;
using System.Data.SQLite;

namespace Gestion4.RegistrosVentas2.SQLite
{
    public class ModificarVentaStrategy : IModificarVentaStrategy
    {
        private readonly long _numeroTicket;
        private readonly Venta _nuevaVenta;
        private readonly ILeerVentaNumeroTicket _leerVentaNumeroTicket;
        private readonly IBorrarDetalleVentaNumeroTicket _borrarDetalleVentaNumeroTicket;
        private readonly IGuardarDetalleVenta _guardarDetalleVenta;
        public ModificarVentaStrategy( ILeerVentaNumeroTicket leerVentaNumeroTicket,
            IBorrarDetalleVentaNumeroTicket borrarDetalleVentaNumeroTicket,
            IGuardarDetalleVenta guardarDetalleVenta, long numeroTicket, Venta nuevaVenta )
        {
            // Ticket numbers start at 1; zero or negative values are rejected at construction
            // rather than when Modificar runs.
            _numeroTicket = numeroTicket >= 1 ? numeroTicket : throw new ArgumentOutOfRangeException( nameof( numeroTicket ) );
            _nuevaVenta = nuevaVenta ?? throw new ArgumentOutOfRangeException( nameof( nuevaVenta ) );
            _leerVentaNumeroTicket = leerVentaNumeroTicket ?? throw new ArgumentNullException( nameof( leerVentaNumeroTicket ) );
            _borrarDetalleVentaNumeroTicket = borrarDetalleVentaNumeroTicket ?? throw new ArgumentNullException( nameof( borrarDetalleVentaNumeroTicket ) );
            _guardarDetalleVenta = guardarDetalleVenta ?? throw new ArgumentNullException( nameof( guardarDetalleVenta ) );
        }
        public void Modificar( SQLiteConnection connection, SQLiteTransaction transaction )
        {
            connection = connection ?? throw new ArgumentNullException( nameof( connection ) );
            transaction = transaction ?? throw new ArgumentNullException( nameof( transaction ) );
            // The collaborators receive this connection and transaction as given, so the
            // connection must already be open.
            if ( connection.State != System.Data.ConnectionState.Open )
            {
                throw new InvalidOperationException( "La conexión no está abierta." );
            }
            try
            {
                var listadetalles = _leerVentaNumeroTicket.Leer( connection, transaction, _numeroTicket );
                // No detail rows means the ticket does not exist; the message is shown here, and
                // the exception is then wrapped by the catch below.
                if ( listadetalles.Count == 0 )
                {
                    var ex = new Exception( "Error al modificar por venta inexistente para _numeroTicket" );
                    Herramientas.Carteles.Excepcion( nameof( ModificarVentaStrategy ), nameof( Modificar ), ex );
                    throw ex;
                }

                // Old details are removed before the new ones are saved under the same ticket, so
                // the sale ends with only the new lines.
                _borrarDetalleVentaNumeroTicket.Borrar( connection, transaction, _numeroTicket );             
                using ( var cmdActualizar = connection.CreateCommand() )
                {
                    cmdActualizar.Transaction = transaction;
                    cmdActualizar.CommandText = @"UPDATE InformacionVentas SET Total = @Total, Fecha = @Fecha WHERE Id = @NumeroTicket";
                    cmdActualizar.Parameters.AddWithValue( "@Total", _nuevaVenta.TotalFinal );
                    cmdActualizar.Parameters.AddWithValue( "@Fecha", _nuevaVenta.Fecha );
                    cmdActualizar.Parameters.AddWithValue( "@NumeroTicket", _numeroTicket );
                    cmdActualizar.ExecuteNonQuery();
                }
                _guardarDetalleVenta.Guardar( connection, transaction, _nuevaVenta.ToCarro(), _numeroTicket );
            }
            catch ( Exception ex )
            {
                // Every failure, including the missing-ticket case, reaches the caller as an
                // ApplicationException with the original as its inner exception.
                throw new ApplicationException( $"Error al {nameof( ModificarVentaStrategy )} ", ex );
            }
        }
    }
}
