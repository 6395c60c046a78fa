/*
 * Searches a product list by name words or by a numeric code, as an action on a product table.
 */
using Gestion4.Tablas;
using System.Collections.Generic;
using System.Linq;

namespace Gestion4.Productos
{
    public class AccionesTablaProducto<T> : AccionesTabla<T> where T : Producto

    {
        public AccionesTablaProducto(VisorTabla<T> _visor):base(_visor)
        {
        }

        //buscador de productos
        public List<Productos.Producto> BuscarProductos( List<T> listaDeElementos, string busqueda, ProductosDB pdb )
        {
            var palabras = busqueda.ToLower().Split( ' ' );  // Dividir la entrada en palabras individuales
            bool esCodigoLong = long.TryParse( busqueda, out long codigoBusqueda );
            // This lookup runs even for non-numeric input, using code 0; if pdb returns a product,
            // its own Codigo replaces the typed code.
            Producto producto = pdb.GetProductoByCodigo( codigoBusqueda );
            if ( producto != null )
            {
                codigoBusqueda = producto.Codigo;
            }
            // A name must contain every word, case-insensitively and in any order; extra spaces
            // give empty words, which match every name.
            var busquedaProductos = listaDeElementos
                .Where( p => palabras.All( palabra => p.Nombre.ToLower().Contains( palabra ) ) || ( esCodigoLong && p.Codigo == codigoBusqueda ) )
                .Cast<Productos.Producto>().ToList();
            return busquedaProductos;
        }
    }
}
