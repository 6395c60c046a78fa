/*
 * Holds one sale ticket: its number, its creation time (which defaults to now) and its list of
 * cart lines.
 */
using System;
using System.Collections.Generic;

namespace Gestion4.Caja
{
    public class Carrito
    {
        public int NumeroTicket { get; set; }
        public DateTime Fecha { get; set; } = DateTime.Now;
        public List<ProductoCarro> Productos { get; set; } = new();
    }
}
