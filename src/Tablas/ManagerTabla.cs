/*
 * Paginates a list of elements and tracks the current page. Assigning Elementos copies the input,
 * renumbers indiceTabla, clears selection, splits the list into a cache of pages with
 * Misc.subdividirLista and returns to the first page. Pagina reads from that cache, while
 * CantidadPaginas is recomputed from the live element count. The cache is rebuilt only when
 * Elementos or the page size is set, so in-place edits to the list need an explicit rebuild by a
 * subclass. Navigation methods keep paginaActual between 0 and the last page.
 */
using System.Collections.Generic;
using Gestion4.Herramientas;

namespace Gestion4.Tablas
{
    public abstract class ManagerTabla<T> where T : class, IElementoTabla
    {
        /// <summary>
        /// The setter below clears and refills this same instance, so anyone holding the list
        /// returned by Elementos keeps seeing the current elements.
        /// </summary>
        private List<T> elementos = new List<T>();
        protected int cantidadElementosPorPagina = 10;
        private int paginaActual = 0;   // ir, puedeIR ambas verifican, no uses solo metodos privados
        protected List<List<T>> cache = new List<List<T>>();
        
        public ManagerTabla(int _cantidadElementosPagina)
        {
            // Assigned directly, without the clamping the CantidadElementosPorPagina setter
            // applies.
            cantidadElementosPorPagina = _cantidadElementosPagina;
        }
        
        public List<T> Elementos
        {
            get => elementos;
            set
            {
                // Copying first matters when value is this same list, because elementos.Clear()
                // would otherwise empty the source before AddRange.
                List<T> nuevaTabla = new List<T>(value);
                int cantidadElementos = nuevaTabla.Count;
                
                for (int i = 0; i < cantidadElementos; i++)
                {
                    // Indices are assigned by position in the new list: 0, 1, 2 and so on.
                    nuevaTabla[i].indiceTabla = i;
                    nuevaTabla[i].seleccionado = false;
                }
                
                elementos.Clear();
                elementos.AddRange(nuevaTabla);
                
                cache = Misc.subdividirLista(elementos, cantidadElementosPorPagina);
                IrPrimeraPagina();
            }
        }
        
        public List<T> ElementosPaginaActual
        {
            // si devuelte null es porque no hay paginas, osea que debe returnear 0 elem
            // si el metodo pagina devuelve null, siempre es porque hay un error de parametros
            get
            {
                var retorno = Pagina(paginaActual);
                // A null page (no pages, or a bad index) becomes an empty list, so callers can
                // bind the result without a null check.
                if (retorno == null) return new List<T>();
                return retorno;
            }
        }

        public List<T> Pagina(int n)
        {
            // With no elements, null is returned silently. Only an out-of-range request on a
            // non-empty table raises an error message.
            if (CantidadPaginas == 0) { return null; }
            if (n < 0 || n >= CantidadPaginas) { Carteles.Error($"ERROR SELECCIONANDO PAGINA MANAGER TABLA: {n} FUERA DE RANGO"); return null; }
            
            return cache[n];   
        }
        
        public int CantidadElementosPorPagina
        {
            get => cantidadElementosPorPagina;
            set
            {
                // Values below 2 become 1, so 0 or -5 both give one element per page.
                if (value <= 1) { cantidadElementosPorPagina = 1; }
                else { cantidadElementosPorPagina = value; }
                
                cache = Misc.subdividirLista(elementos, cantidadElementosPorPagina);
                // Larger pages reduce the page count. With 25 elements, 10 per page, on page index
                // 2, changing to 20 per page leaves 2 pages, and repaginar moves to index 1.
                repaginar();    // alguna modifiacion de: pagina, cantidadPaginas, listado, listado notvacio
            }
        }
        
        public int CantidadPaginas
        {
            get
            {
                if (elementos.Count == 0) { return 0; }
                // Integer ceiling of count over page size: 25 elements at 10 per page gives
                // 24/10+1 = 3, and exactly 20 gives 19/10+1 = 2.
                return (elementos.Count - 1) / cantidadElementosPorPagina + 1;
            }
        }
        
        public int PaginaActual => paginaActual;
        
        public bool IrPagina(int n)
        {
            if (n < 0) { Carteles.Error($"ERROR YENDO PAGINA: PAGINA NEGATIVA"); return false; }
            else
            {
                // Requests past the end are clamped to the last page rather than rejected, so only
                // negative n returns false.
                if (n >= CantidadPaginas)
                {
                    if (!IrUltimaPagina())
                    {
                        return false;
                    }
                }
                else if (n < CantidadPaginas) { paginaActual = n; }
            }
            
            return true;
        }
        
        protected bool repaginar()
        {
            // This only moves the page when it now lies past the end, for example after elements
            // or page size shrink.
            if (paginaActual >= CantidadPaginas) { if (!IrUltimaPagina()) { return false; } }
            return true;
        }
        
        public bool PuedeAvanzar
        {
            get
            {
                if (paginaActual < 0) { Carteles.PararTodo("WTF AVANZAR PAGINA NEGATIVA"); return false; }
                if (CantidadPaginas == 0) { return false; }
                if (CantidadPaginas == 1) { return false; }
                // Forward movement is blocked on the last page, which also covers the zero-page
                // and single-page cases above.
                if (paginaActual == CantidadPaginas - 1) { return false; }
                
                return true;
            }
        }
        
        public bool PuedeRetroceder
        {
            get
            {
                if (paginaActual < 0) { Carteles.PararTodo("WTF RETROCEDER PAGINA NEGATIVA"); return false; }
                if (CantidadPaginas == 0) { return false; }
                if (CantidadPaginas == 1) { return false; }
                if (paginaActual == 0) { return false; }
                
                return true;
            }
        }
        
        public bool Avanzar()
        {
            if (PuedeAvanzar)
            {
                paginaActual++;
                return true;
            }

            return false;
        }
        
        public bool Retroceder()
        {
            if (PuedeRetroceder)
            {
                paginaActual--;
                return true;
            }

            return false;
        }

        public bool IrUltimaPagina()
        {
            if (paginaActual < 0) { Carteles.PararTodo("WTF IR ULTIMA PAGINA NEGATIVA"); return false; }
            // paginas = 0, 1, 2
            // 0 paginas = pagina = 0; puedeIr false;
            // si paginas se achican, quedando p = paginaActual != paginas (error puente)
            if (CantidadPaginas == 0) { paginaActual = 0; }
            else { paginaActual = CantidadPaginas - 1; }
            
            return true;
        }
        
        public bool IrPrimeraPagina()
        {
            if (paginaActual < 0) { Carteles.PararTodo("WTF IR PRIMERA PAGINA NEGATIVA"); return false; }
            paginaActual = 0;
            
            return true;
        }
    }
}
