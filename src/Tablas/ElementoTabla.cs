using Gestion4.Herramientas;

namespace Gestion4.Tablas
{
    /// <summary>
    /// Rows publicos con los cuales se alimentan los datagrid.
    /// </summary>
    public interface IElementoTabla : ICloneable<IElementoTabla>
    {
        // El indice que se muestra en la tabla
        int indiceMostrable { get; }
        // El indice que corresponde a la lista desde donde se añadieron los elementos
        int indiceTabla { get; set; }
        // Identificador para seleccionar el registro
        bool seleccionado { get; set; }
    }
}
