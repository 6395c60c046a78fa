/*
 * Builds a ModificarVentaStrategy for one ticket and sale from a ticket reader, detail deleter and
 * detail saver.
 */
namespace Gestion4.RegistrosVentas2.SQLite
{
    public class ModificarVentaFactory
    {
        public IModificarVentaStrategy PorNumeroTicket(long numeroTicket, Venta venta)
        {
            return new ModificarVentaStrategy(new LeerVentaNumeroTicket(), new BorrarDetalleVentaNumeroTicket(), new GuardarDetalleVenta(), numeroTicket, venta);
        }
    }
}
