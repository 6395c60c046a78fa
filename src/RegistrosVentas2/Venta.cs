/*
 * Holds one sale's cart products, date and ticket number, works out the sale total from those
 * products, and turns the sale into a Carro built from its products and date.
 */
using Gestion4.Caja;
using Gestion4.RegistrosVentas;
using System;
using System.Collections.Generic;

namespace Gestion4.RegistrosVentas2.SQLite
{
    public class Venta
    {
        public List<ProductoCarro> Productos { get; set; } = new List<ProductoCarro>();
        public DateTime Fecha { get; set; }= DateTime.Now;
        public long NumeroTicket { get; set; } = 1;
        /// <summary>
        /// Recomputed on every read by adding each product's Total, so an empty Productos list
        /// gives 0.
        /// </summary>
        public double TotalFinal
        {
            get
            {
                // Suma los totales de todos los productos en la venta
                double suma = 0;
                foreach ( var p in Productos )
                {
                    suma += p.Total;
                }
                return suma;
            }

        }
        public Venta()
        {
        }

        public Carro ToCarro()
        {
            // NumeroTicket is not passed on; the Carro gets a fixed 1 instead.
            return new Carro( Productos, 1, this.Fecha);
        }
    }
}
