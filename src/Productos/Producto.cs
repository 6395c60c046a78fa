/*
 * Holds one product's code, name, price, stock and timestamps, along with its table-row state and
 * a copy method.
 */
using Gestion4.Tablas;
using System;
using Gestion4.Herramientas;

namespace Gestion4.Productos
{
    public class Producto :IElementoTabla, ICloneable<IElementoTabla>, IElementoDB
    {
        public IElementoTabla Clone()
        {
            // Copies every property, replacing a null Nombre with an empty string.
            return new Producto { Id=Id, indiceTabla = indiceTabla, seleccionado = seleccionado, Codigo = Codigo, Nombre = Nombre ?? "", Precio = Precio, Stock = Stock, FechaCreacion = FechaCreacion, FechaModificacion = FechaModificacion };
        }
        public int Id { get; set; }
        public int indiceTabla { get; set; }
        /// <summary>
        /// One-based row number for display: indiceTabla 0 shows as 1.
        /// </summary>
        public int indiceMostrable { get { return indiceTabla + 1 ; } }
        public bool seleccionado { get; set; } = false;
        public long Codigo { get; set; } = 0;
        public string Nombre { get; set; } = string.Empty;
        public double Precio { get; set; } = 0;
        public double Stock { get; set; }=0;
        /// <summary>
        /// Both timestamps default to the moment of construction unless they are set afterwards.
        /// </summary>
        public DateTime FechaCreacion { get; set; } = DateTime.Now;
        public DateTime FechaModificacion { get; set; } = DateTime.Now;

        public Producto()
        {
        }
    }
}
