/*
 * Turns a stored product into a cart line that also carries a quantity, which defaults to one.
 */
using Gestion4.Tablas;
using Gestion4.Productos;

namespace Gestion4.Caja
{
    public class ProductoCarro : Producto
    {
        public double Cantidad { get; set; } = 1;

        /// <summary>
        /// Copies the listed fields from the given product and turns a null Nombre into an empty
        /// string; Cantidad keeps its default of 1.
        /// </summary>
        public ProductoCarro(Producto productoEntrada)
        {
            Id = productoEntrada.Id;
            indiceTabla = productoEntrada.indiceTabla;
            seleccionado = productoEntrada.seleccionado;
            Codigo = productoEntrada.Codigo;
            Nombre = productoEntrada.Nombre ?? "";
            Precio = productoEntrada.Precio;
            Stock = productoEntrada.Stock;
            FechaCreacion = productoEntrada.FechaCreacion;
            FechaModificacion = productoEntrada.FechaModificacion;
        }
        
        public ProductoCarro(){

        }
        
        /// <summary>
        /// Builds a new cart line with the same values, quantity included, so changing the copy's
        /// quantity leaves this line as it was.
        /// </summary>
        public ProductoCarro Clonar()
        {
            return new ProductoCarro
            {
                Id = this.Id,
                indiceTabla = this.indiceTabla,
                seleccionado = this.seleccionado,
                Codigo = this.Codigo,
                Nombre = this.Nombre ?? "",
                Precio = this.Precio,
                Stock = this.Stock,
                FechaCreacion = this.FechaCreacion,
                FechaModificacion = this.FechaModificacion,
                Cantidad = this.Cantidad
            };
        }
        
        /// <summary>
        /// Worked out on each read and never stored, e.g. Cantidad 2.5 with Precio 4 gives 10.
        /// </summary>
        public double Total { get => Cantidad * Precio;}
    }
}
