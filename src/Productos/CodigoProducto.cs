/*
 * Holds a product code record with an Apunta value, so it can be shown in a table and stored in
 * the database.
 */
using Gestion4.Tablas;
using Gestion4.Herramientas;

namespace Gestion4.Productos
{
    public class CodigoProducto : IElementoDB, IElementoTabla, ICloneable<IElementoTabla>
    {
        public IElementoTabla Clone()
        {
            // The copy keeps indiceTabla, Codigo and Apunta; Id and seleccionado take their
            // defaults.
            return new CodigoProducto { indiceTabla = indiceTabla, Codigo = Codigo, Apunta = Apunta };
        }
        public int Id { get; set; }
        public int indiceTabla { get; set; } = 0;
        public int indiceMostrable { get { return indiceTabla +1; }}
        public bool seleccionado { get; set; } = false;

        public long Codigo { get; set; }
        public long Apunta { get; set; }
        public CodigoProducto()
        {
        }

    }
}
