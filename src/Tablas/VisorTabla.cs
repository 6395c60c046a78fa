/*
 * Connects ManagerTabla paging to a Tabla's WPF controls. The constructor hooks the buttons, the
 * two text inputs and grid selection to handlers that change page or page size and then call
 * Refrescar. Renderizar loads a new element list and clears selection. Refrescar binds the current
 * page to the DataGrid, restores its selection from each element's seleccionado flag and updates
 * buttons and labels. Selection is tracked both as those flags and in elementosSeleccionados,
 * which spans all pages.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Gestion4.Herramientas;

namespace Gestion4.Tablas
{
    public class VisorTabla<T> : ManagerTabla<T> where T : class, IElementoTabla
    {
        /// <summary>
        /// This placeholder is replaced by the Tabla passed to the constructor.
        /// </summary>
        private Tabla tabla = new Tabla();

        public List<T> ElementosSeleccionados => elementosSeleccionados;
        /// <summary>
        /// Holds selected elements from every page, not only the visible one.
        /// </summary>
        private List<T> elementosSeleccionados = new List<T>();

        public VisorTabla(int _cantidadElementosPagina, Tabla _tabla) : base(_cantidadElementosPagina)
        {
            tabla = _tabla;
            tabla.BotonRetroceder.Click += botonRetrocederAccion;
            tabla.BotonAvanzar.Click += botonAvanzarAccion;
            tabla.EntradaCantidadElementos.PreviewKeyUp += textoCantidadAccion;
            tabla.EntradaSelectorPagina.PreviewKeyUp += textoSelectorPaginaAccion;
            tabla.TablaElementos.SelectionChanged += seleccionarElementosAccion;
        }

        public bool Renderizar(List<T> elementos)
        {
            bool resultado = true;
            
            try
            {
                tabla.TablaElementos.SelectedItems.Clear();
                foreach (var elemento in elementosSeleccionados)
                {
                    elemento.seleccionado = false;
                }
                elementosSeleccionados = new List<T>();

                tabla.TablaElementos.SelectedItems.Clear();
                
                // The Elementos setter copies and renumbers the list and resets every element's
                // seleccionado, then goes back to the first page.
                Elementos = elementos;
                Refrescar();
            }
            catch (Exception ex)
            {
                // Any exception is reported through Carteles.Excepcion and turned into a false
                // result instead of propagating.
                resultado = false;
                Carteles.Excepcion("Tabla", "Renderizar", ex.Message);
            }

            return resultado;
        }
        
        
        public void DeseleccionarElementos()
        {
            tabla.TablaElementos.SelectedItems.Clear();
            foreach (var elemento in elementosSeleccionados)
            {
                elemento.seleccionado = false;
            }
            elementosSeleccionados = new List<T>();
            tabla.TablaElementos.SelectedItems.Clear();
        }
        
        /// <summary>
        /// This only sets the flag. The grid selection comes from Refrescar, which selects flagged
        /// items of the page.
        /// </summary>
        public void SeleccionarElementoPaginaActual(int indiceTabla)
        {
            foreach(var elem in ElementosPaginaActual) {
                if (elem.indiceTabla == indiceTabla) { elem.seleccionado = true; }
            }
        }

        public void Refrescar(bool recachear = false)
        {
            // Clamping the page first guarantees that ElementosPaginaActual below reads a valid
            // page.
            repaginar();
            
            // Pass true after the element list was changed in place, for example by AccionesTabla,
            // because the page cache is otherwise rebuilt only when Elementos or the page size is
            // set.
            if (recachear) { cache = Misc.subdividirLista(Elementos, CantidadElementosPorPagina); }

            // cambiar la fuente borra la seleccion (y el manejador desmarca la pagina): se guarda antes y se vuelve a agregar despues
            List<T> seleccionadosPagina = ElementosPaginaActual.FindAll(elemento => elemento.seleccionado);
            tabla.TablaElementos.ItemsSource = ElementosPaginaActual;

            foreach (var elemento in seleccionadosPagina)
            {
                tabla.TablaElementos.SelectedItems.Add(elemento);
            }
            
            // This redraws rows so that element values changed in place become visible.
            tabla.TablaElementos.Items.Refresh();

            tabla.BotonRetroceder.IsEnabled = this.PuedeRetroceder;
            tabla.BotonAvanzar.IsEnabled = this.PuedeAvanzar;
            tabla.TextoReferencia.Text = $"de {CantidadPaginas}";
            // The input shows pages counted from 1, so PaginaActual 0 is displayed as "1".
            tabla.EntradaSelectorPagina.Text = $"{PaginaActual + 1}";
            renderizarTextoElementosSeleccionado();
        }

        private void renderizarTextoElementosSeleccionado()
        {
            if (tabla.TextoCantidadElementosSeleccionados != null)
            {
                if (elementosSeleccionados.Count > 0)
                {
                    tabla.TextoCantidadElementosSeleccionados.Visibility = Visibility.Visible;
                    tabla.TextoCantidadElementosSeleccionados.Text =
                        $"{elementosSeleccionados.Count} elementos seleccionados";
                }
                else
                {
                    tabla.TextoCantidadElementosSeleccionados.Visibility = Visibility.Hidden;
                    tabla.TextoCantidadElementosSeleccionados.Text = "lolz";
                }
            }
        }

        private void botonAvanzarAccion(object sender, RoutedEventArgs e)
        {
            if (!Avanzar()) { Carteles.Error("ERROR AVANZADO: NO SE PUEDE AVANZAR"); return;} 
            Refrescar();
        }
        
        
        private void botonRetrocederAccion(object sender, RoutedEventArgs e)
        {
            if (!Retroceder()) { Carteles.Error("ERROR RETROCEDIENDO: NO SE PUEDE AVANZAR"); return;}
            Refrescar();
        }

        private void textoCantidadAccion(object sender, KeyEventArgs e)
        {
            // The handler runs on every key release, so the page size follows the text as it is
            // typed.
            var entrada = sender as TextBox;

            if (entrada != null)
            {
                int cantidadPorPag = 0;
                // Non-numeric text and values below 2 both give 1 element per page: "abc" and "0"
                // become 1, while "15" stays 15.
                bool isInt = Int32.TryParse(entrada.Text, out int cantTotal);
                
                if (isInt)
                {
                    if (cantTotal <= 1) { cantidadPorPag = 1; }
                    else { cantidadPorPag = cantTotal; }
                }
                else { cantidadPorPag = 1; }
            
                CantidadElementosPorPagina = cantidadPorPag;
                Refrescar();
            }
            else
            {
                Carteles.Error("ERROR CAMBIANDO CANTIDAD ELEMENTOS TAB MAN: NO ES TEXTO LA ENTRADA");
            }
        }

        private void textoSelectorPaginaAccion(object sender, KeyEventArgs e)
        {
            var entrada = sender as TextBox;
            
            if (entrada != null)
            {
                bool textoInvalido = false;
                int numeroPagina = 0;
                bool isInt = Int32.TryParse(entrada.Text, out int num);
                
                if (isInt)
                {
                    // Text below 1 or non-numeric leaves the page unchanged, because only valid
                    // text reaches IrPagina. A number past the end, such as "99" with 3 pages,
                    // goes to the last page and the field is rewritten to "3".
                    if (num < 1) { textoInvalido = true; numeroPagina = 1; }
                    else { numeroPagina = num; }
                }
                else { textoInvalido = true; numeroPagina = 1; }

                if (!textoInvalido)
                {
                    IrPagina(numeroPagina - 1);
                    Refrescar();
                }
            }
            else
            {
                Carteles.Error("ERROR CAMBIANDO CANTIDAD ELEMENTOS TAB MAN: NO ES TEXTO LA ENTRADA");
            }
        }

        private void seleccionarElementosAccion(object sender, SelectionChangedEventArgs e)
        {
            DataGrid selector = sender as DataGrid;

            // The current page's elements are dropped from the cross-page selection first, then
            // re-added from the grid's SelectedItems, so selections kept on other pages survive.
            foreach (var elem in ElementosPaginaActual)
            {
                elem.seleccionado = false;
                if (elementosSeleccionados.Contains(elem))
                {
                    elementosSeleccionados.Remove(elem);
                }
            }
            
            
            foreach (var item in selector.SelectedItems)
            {
                var convertido = item as T;
                if (convertido is not null)
                {
                    convertido.seleccionado = true;
                    if (!elementosSeleccionados.Contains(item))
                    {
                        elementosSeleccionados.Add(convertido);
                    }
                }
            }
            
            
            renderizarTextoElementosSeleccionado();
            
            // Redraws rows so their display picks up the updated seleccionado flags.
            tabla.TablaElementos.Items.Refresh();
        }
    }
}
