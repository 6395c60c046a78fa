/*
 * Adds, replaces and removes elements directly in the list owned by a VisorTabla, keeping each
 * element's indiceTabla in step with its position. Every method resets seleccionado on the
 * elements it writes and reports bad input through Carteles.Error with a false return instead of
 * throwing. None of these methods rebuilds the visor's page cache or refreshes the grid, so the
 * caller must do that afterwards, for example with Refrescar(true).
 */
using Gestion4.Herramientas;

namespace Gestion4.Tablas
{
    public class AccionesTabla<T> where T : class, IElementoTabla
    {
        protected VisorTabla<T> visor;
        /// <summary>
        /// This initial list is discarded, because the constructor replaces it with the visor's own
        /// list.
        /// </summary>
        protected List<T> elementos = new List<T>();
        
        
        public AccionesTabla(VisorTabla<T> _visor)
        {
            visor = _visor;
            // This is the same list instance the visor holds, not a copy. The
            // ManagerTabla.Elementos setter clears and refills that instance, so the alias stays
            // valid after a later Renderizar.
            elementos = visor.Elementos;
        }
    
        
        public bool AgregarElemento(T elemento)
        {
            int indiceTablaNuevoElemento = 0;

            // The resulting index is thrown away; use the ref overload to get it.
            return AgregarElemento(elemento, ref indiceTablaNuevoElemento);
        }
        
        
        public bool AgregarElemento(T elemento, ref int retornoIndiceTabla)
        {
            // Elements are always appended, so the new index is the count before adding: with 5
            // elements the new one gets 4+1, that is 5.
            elemento.indiceTabla = elementos.Count;
            elemento.seleccionado = false;
            elementos.Add(elemento);
            
            retornoIndiceTabla = elemento.indiceTabla;
            
            return true;
        }
        
        
        public bool AgregarElemento(List<T> elemento)
        {
            // An empty batch is rejected with false.
            if (elemento.Count == 0) { return false; }
            
            int ultimoIndice = elementos.Count;
            int cantidadElementos = elemento.Count;
            
            for (int i = 0; i < cantidadElementos; i++) {
                // Numbering continues from the current end: with 3 existing elements, a batch of 2
                // gets indices 3 and 4.
                elemento[i].indiceTabla = i + ultimoIndice;
                elemento[i].seleccionado = false;
                elementos.Add(elemento[i]);
            }

            return true;
        }
        
        
        public bool EditarElemento(int indice, T elemento)
        {
            if (Misc.ListIntContieneIndiceFueraRango(new List<int>() {indice}, elementos))
            {
                Carteles.Error($"ERROR EDITANDO ELEMENTO EN ACCIONESTABLA: {indice} fuera de rango");
                return false;
            }
            
            // The replacement inherits the old element's indiceTabla, so positions stay consistent
            // without renumbering.
            int indiceEnTabla = elementos[indice].indiceTabla;
            elementos[indice] = elemento;
            elementos[indice].indiceTabla = indiceEnTabla;
            elementos[indice].seleccionado = false;
            
            return true;
        }
        
        public bool EditarElemento(List<int> indice, List<T> elemento)
        {
            if (Misc.ListIntContieneIndiceFueraRango(indice, elementos))
            {
                Carteles.Error("ERROR EDITANDO ELEMENTOS: HAY INDICES FUERA DE RANGO");
                return false;
            }
            // Range is checked before duplicates. elemento must hold at least as many items as
            // indice, paired by position, or elemento[i] throws.
            if (Misc.ListIntContieneRepetidos(indice)) { Carteles.Error("ERROR EDITANDO ELEMNTOS: HAY INDICES REPETIDOS"); return false; }

            int cantidadIndices = indice.Count;
            
            for (int i = 0; i < cantidadIndices; i++)
            {
                int indiceActual = indice[i];
                int indiceEnTabla = elementos[indiceActual].indiceTabla;
                elementos[indiceActual] = elemento[i];
                elementos[indiceActual].indiceTabla = indiceEnTabla;
                elementos[indiceActual].seleccionado = false;
            }
            
            return true;
        }
        
        public bool EliminarElemento(int indice)
        {
            if (Misc.ListIntContieneIndiceFueraRango(new List<int>() { indice }, elementos))
            {
                Carteles.Error("ERROR ELIMINANDO ELEMENTO: INDICE FUERA DE RANGO");
                return false;
            }

            // RemoveAt shifts every later element one place left, so only the elements from indice
            // onward need renumbering. Removing 2 of 5 turns old 3 and 4 into 2 and 3.
            elementos.RemoveAt(indice);

            int nuevaCantidad = elementos.Count;
            for (int i = indice; i < nuevaCantidad; i++)
            {
                elementos[i].indiceTabla = i;
            }
            
            return true;
        }
        
        public bool EliminarElemento(List<int> indice)
        {
            // The three checks run in this order: empty list, repeated indices, then out-of-range
            // indices. Each one rejects the whole batch before anything is removed.
            if (indice.Count == 0) { Carteles.Error("ERROR ELIMINANDO ELEMENTOS: LISTA INDICES A BORRAR VACIA"); return false; }
            if (Misc.ListIntContieneRepetidos(indice)) { Carteles.Error("ERROR ELIMINANDO ELEMENTOS: HAY INDICES REPETIDOS"); return false; }
            if (Misc.ListIntContieneIndiceFueraRango(indice, elementos))
            {
                Carteles.Error("ERROR ELIMINANDO ELEMENTOS: HAY INDICES FUERA DE RANGO");
                return false;
            }

            List<int> indicesDescendentes = new List<int>(indice);
            indicesDescendentes.Sort((a, b) => b.CompareTo(a));   // descendente, para eliminar elementos de mayor a menor
            List<int> indicesMapNuevosIndicesTabla = new List<int>(indice);
            indicesMapNuevosIndicesTabla.Sort((a, b) => a.CompareTo(b));   // ascendente
            // indicesMapNuevosIndicesTabla[0] es el primer indice a modificar
            
            // ELIMINAR ELEMENTOS
            foreach (int indiceActual in indicesDescendentes)
            {
                // Removing from the highest index down keeps the lower pending indices pointing at
                // their original elements. Ascending order would shift them after the first
                // removal.
                elementos.RemoveAt(indiceActual);
            }

            // MAPEAR NUEVOS INDICES TABLA
            int cantidadNuevaElemetnos = elementos.Count;
            
            int localPrimerIndice = indicesMapNuevosIndicesTabla[0];     // indice más bajo a modificar, para no iterar de más cuando hay indices
            int nuevoIndiceTabla;
            int cantidadIndicesaBorrar = indice.Count;
            int indicesBorradosEncontrados = 0;
            bool seguirIterando = true;
            
            // Traced example: 6 elements, delete {1,3}, leaving old 0,2,4,5 at positions 0..3. The
            // loop starts at 1, where 1 == 1-0, so the count becomes 1 and old 2 gets 2-1=1. At 2,
            // 2 == 3-1, so the count becomes 2 and old 4 gets 2. Old 5 gets 5-2=3.
            for (int nuevoIndice = localPrimerIndice; nuevoIndice < cantidadNuevaElemetnos; nuevoIndice++)
            {
                // tabla indexado             [...10, 11, 12..]
                // nuevaList indexado         [...10, 11, 12..]
                // tabla indexado con huecos  [...10, 12..]
                // indiceMapeado              [...10, 12 - 1,  .. - 1],  se corrigen los indices eliminados adelantados
                
                if (indicesBorradosEncontrados < cantidadIndicesaBorrar && seguirIterando)
                {
                    // The k-th deleted index in ascending order, minus the k deletions before it,
                    // is the new position where the first survivor after that gap lands. From that
                    // position on, one more must be subtracted.
                    while (nuevoIndice == (indicesMapNuevosIndicesTabla[indicesBorradosEncontrados] - indicesBorradosEncontrados))
                    {
                        // esta es la funcion literal que implementa el mapeo antes visto
                        indicesBorradosEncontrados++;

                        // Once the last deleted index has been counted, the flag stops further
                        // lookups, which would read past the end of indicesMapNuevosIndicesTabla.
                        if (indicesBorradosEncontrados - 1 >= cantidadIndicesaBorrar - 1)
                        {
                            // si estamos en el ultimo indice encontrado, no hay nada mas que mapear,
                            // solo mapear los restantes, no el los mapeados, por eso -1
                            seguirIterando = false;
                            break;
                        }
                    }
                }
                
                // This relies on indiceTabla having equalled each element's old position before
                // removal, and subtracts the number of deleted indices below it.
                elementos[nuevoIndice].indiceTabla -= indicesBorradosEncontrados;
            }
            
            return true;
        }
    }
}
