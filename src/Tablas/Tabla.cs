/*
 * Holds the WPF controls one VisorTabla drives: grid, navigation buttons, page label and inputs.
 * The selection-count text has no initializer, and VisorTabla skips it while it is null.
 */
using System.Windows.Controls;

namespace Gestion4.Tablas
{
    public class Tabla
    {
        public TextBlock TextoCantidadElementosSeleccionados { get; set; }
        public DataGrid TablaElementos = new DataGrid();
        public Button BotonRetroceder = new Button();
        public Button BotonAvanzar = new Button();
        public TextBlock TextoReferencia = new TextBlock();
        public TextBox EntradaCantidadElementos = new();
        public TextBox EntradaSelectorPagina = new TextBox();
    }
}
