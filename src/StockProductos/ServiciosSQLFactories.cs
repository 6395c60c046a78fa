/*
 * Builds the cart-based stock strategies; each call pairs a new worker object with the given cart.
 */
using Gestion4.RegistrosVentas;

namespace Gestion4.StockProductos.SQLite
{
    public class DescontarStockFactory
    {
        public IDescontarStockStrategy UsandoCarro(Carro carro)
        {
            // The cart is not checked here; a null cart throws from the strategy's constructor.
            return new DescontarStockUsandoCarroStrategy(new DescontarStockUsandoCarro(), carro);
        }
    }

    public class AgregarStockFactory
    {
        public IAgregarStockStrategy UsandoCarro(Carro carro)
        {
            return new AgregarStockUsandoCarroStrategy(new AgregarStockUsandoCarro(), carro);
        }
    }

}
