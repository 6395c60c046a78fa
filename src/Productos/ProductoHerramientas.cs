/*
 * Builds the product list from six parallel text files, where line i of each file holds one field
 * of product i. Iniciar reads all six files and checks that they have the same number of lines. It
 * then parses each row into a Producto and appends it to Lista. If the counts differ, it shows an
 * error and adds nothing.
 */
using Gestion4.Herramientas;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Gestion4.Productos
{
    public class ProductoHerramientas
    {
        /// <summary>
        /// Iniciar does not clear this list, so a second call appends the products again.
        /// </summary>
        public List<Producto> Lista = new List<Producto>();
        LectorArchivo lectorNombre = new LectorArchivo("productos/nombre.txt");
        LectorArchivo lectorPrecio = new LectorArchivo("productos/precio.txt");
        LectorArchivo lectorStock = new LectorArchivo("productos/stock.txt");
        LectorArchivo lectorCodigo = new LectorArchivo("productos/codigo.txt");
        LectorArchivo lectorFechaCreacion = new LectorArchivo("productos/fechacreacion.txt");
        LectorArchivo lectorFechaModificacion = new LectorArchivo("productos/fechamodificacion.txt");
       
        public ProductoHerramientas()
        {
        }



        public void Iniciar()
        {
            lectorNombre.Leer();
            lectorPrecio.Leer();
            lectorStock.Leer();
            lectorCodigo.Leer();
            lectorFechaCreacion.Leer();
            lectorFechaModificacion.Leer();


            var lineasNombre = lectorNombre.LineasArchivo.ToList();
            var lineasPrecio = lectorPrecio.LineasArchivo.ToList();
            var lineasStock = lectorStock.LineasArchivo.ToList();
            var lineasCodigo = lectorCodigo.LineasArchivo.ToList();
            var lineasFechaCreacion = lectorFechaCreacion.LineasArchivo.ToList();
            var lineasFechaModificacion = lectorFechaModificacion.LineasArchivo.ToList();

            // Rows are paired only by position, so a missing line in any one file would give later
            // products the wrong fields; differing counts are rejected instead.
            if ( lineasNombre.Count == lineasPrecio.Count && lineasNombre.Count == lineasStock.Count 
              && lineasNombre.Count == lineasCodigo.Count && 
                lineasNombre.Count == lineasFechaCreacion.Count && lineasNombre.Count == lineasFechaModificacion.Count )
            {
                var count = lineasNombre.Count;
                for ( int i = 0; i < count; i++ )
                {
                    Producto producto = new Producto();
                    producto.Nombre = lineasNombre[i];
                    // Invariant culture expects a decimal point, so "12.5" reads as 12.5 whatever
                    // the machine's regional settings.
                    producto.Precio= double.Parse( lineasPrecio[i], CultureInfo.InvariantCulture );
                    producto.Stock = double.Parse( lineasStock[i], CultureInfo.InvariantCulture );
                    // A line that fails to parse throws out of Iniciar, leaving the products from
                    // earlier lines in Lista.
                    producto.Codigo = long.Parse( lineasCodigo[i] );
                    producto.FechaCreacion = DateTime.ParseExact( lineasFechaCreacion[i], "d/M/yyyy H:mm:ss", CultureInfo.InvariantCulture );
                    producto.FechaModificacion = DateTime.ParseExact( lineasFechaModificacion[i], "d/M/yyyy H:mm:ss", CultureInfo.InvariantCulture );
                    Lista.Add( producto );
                }
            }
            else
            {
                Carteles.Error( "ERROR LINEAS DIFERETNES" );
            }

        }
    }
}
