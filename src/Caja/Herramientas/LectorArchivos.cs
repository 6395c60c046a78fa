/*
 * Wraps a single text file so its lines can be read, appended, replaced and deleted by index, with
 * failures reported through Carteles. Leer loads the file lazily with File.ReadLines and caches
 * the line count. The index-based methods check positions against that count, so Leer must succeed
 * first or every index is rejected as out of range. Every mutating method validates its input
 * before writing, writes through Archivos, then calls Leer again so the cached sequence and count
 * match the new file. Each method returns false or null at the first failed step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace Gestion4.Herramientas
{
    /// <summary>
    /// Clase genérica para manejar la lectura y escritura de archivos
    /// </summary>
    public class LectorArchivos
    {
        
        /// <summary>
        /// Holds no state; the constructor does nothing.
        /// </summary>
        public LectorArchivos() {}
    }

    /// <summary>
    /// Clase exclusiva para manejar la lectura y escritura de un solo archivos
    /// </summary>
    public class LectorArchivo {
        /// <summary>
        /// Lazy sequence from File.ReadLines. It is null until the first successful Leer, and
        /// enumerating it again rereads the file from disk rather than a stored copy.
        /// </summary>
        private IEnumerable<string> lineasArchivo;
        private string nombreArchivo;
        /// <summary>
        /// Line count taken when Leer last succeeded. It stays 0 before that, which makes every
        /// index check below fail.
        /// </summary>
        private int cantidadLineas;

        public IEnumerable<string> LineasArchivo { get { return lineasArchivo; } }
        public string NombreArchivo { get { return nombreArchivo; } }
        public int CantidadLineas { get { return cantidadLineas; } }

        public LectorArchivo(string filename) {
            nombreArchivo = filename;
        }

        /// <summary>
        /// Replaces the cached sequence and count. Count() walks the whole file once to get the
        /// number, and any exception from opening or reading is reported and turned into false.
        /// </summary>
        public bool Leer() {
            if (!Archivos.ExisteArchivo(nombreArchivo)) {
                Carteles.Error("ERROR LEYENDO '"+nombreArchivo+"': NO EXISTE");
                return false;
            }
            try {

                lineasArchivo = File.ReadLines(nombreArchivo);
                cantidadLineas = lineasArchivo.Count();
            }catch (Exception e) {
                Carteles.Excepcion("lectorArchivo", "Leer", e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rejects the whole list if any line is empty, so nothing is written in that case. An
        /// empty list passes and is handed to Archivos.ReescribirArchivo as is.
        /// </summary>
        public bool ReescribirArchivo(List<string> lineas) {
            foreach(string s in lineas) {
                if (s == string.Empty) {
                    Carteles.Error("ERROR REESCRIBIENDO LINEAS A '"+nombreArchivo+"': LA LISTA TIENE UNA LINEA VACIA");
                    return false;
                }
            }
            if (!Archivos.ReescribirArchivo(nombreArchivo, lineas)) {
                return false;
            }
            // Rereading is required because cantidadLineas and lineasArchivo would otherwise still
            // describe the file before the write, and later index checks would use the old count.
            if (!Leer()) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike the index methods this needs no prior Leer, since it checks no index; the Leer at
        /// the end then sets the count.
        /// </summary>
        public bool AgregarLinea(string linea) {
            if(linea == string.Empty) {
                Carteles.Error("ERROR AGREGANDO LINEA A '" +  nombreArchivo + "': LINEA VACIA");
                return false;
            }
            if (!Archivos.AniadirLineaArchivo(nombreArchivo, linea)) {
                return false;
            }
            if (!Leer()) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The list must be non-empty and hold no empty strings. Every entry is checked before
        /// Archivos.AniadirLineaArchivo is called, so one bad entry means nothing is appended.
        /// </summary>
        public bool AgregarLinea(List<string> lineas) {
            if(lineas.Count == 0) {
                Carteles.Error("ERROR AGREGANDO LINEAS A '" + nombreArchivo + "': LISTA VACIA");
                return false;
            }
            foreach(string s in lineas) {
                if (s == string.Empty) {
                    Carteles.Error("ERROR AGREGANDO LINEAS A '" + nombreArchivo + "': LA LISTA TIENE UNA LINEA VACIA");
                    return false;
                }
            }
            if (!Archivos.AniadirLineaArchivo(nombreArchivo, lineas)) {
                return false;
            }
            if (!Leer()) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The first check uses the cached count; the copy is then taken by enumerating the file
        /// again.
        /// </summary>
        public bool ModificarLinea(int linea, string texto) {
            if (linea < 0 || linea >= cantidadLineas) {
                Carteles.Error($"ERROR MODIFICANDO LINEA ('{texto}') A '{nombreArchivo}': '{linea}' FUERA DE RANGO ");
                return false;
            }

            if (texto == string.Empty) {
                Carteles.Error($"ERROR MODIFICANDO LINEA N°'{linea}' A '{nombreArchivo}': TEXTO VACIO ");
                return false;
            }

            List<string> ListCopia = lineasArchivo.ToList();         

            int ListCapacity= ListCopia.Count;
            // Because lineasArchivo rereads the file, the copy can have fewer lines than
            // cantidadLineas if the file shrank after Leer, and this second check catches that
            // case. Example: Leer counted 5, the file now has 3 lines, so linea 4 passes the first
            // check and fails here.
            if(linea < 0 || linea>= ListCapacity) {
                Carteles.Error($"ERROR MODIFICANDO LINEA N°'{linea}' A '{nombreArchivo}': '{linea}' DIFIERE DE CANTIDAD LINEAS");
                return false;
            }
            ListCopia[linea] = texto;

            if (!Archivos.ReescribirArchivo(nombreArchivo, ListCopia)) {
                return false;
            }

            if (!Leer()) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// All indices and texts are validated before any change, so one bad pair leaves the file
        /// untouched. Pairs are matched by position: textos[i] goes to line lineas[i]. If an index
        /// repeats, the later text overwrites the earlier one in the copy.
        /// </summary>
        public bool ModificarLinea(List<int> lineas, List<string> textos) {
            if (lineas.Count == 0 || textos.Count == 0) {
                Carteles.Error("ERROR MODIFICANDO LINEAS A '" + nombreArchivo + "': NO HAY LINEAS PARA MODIFICAR");
                return false;
            }
            if (lineas.Count != textos.Count) {
                Carteles.Error("ERROR MODIFICANDO LINEAS A '" + nombreArchivo + "': EL COUNT DE LINEAS Y TEXTOS ES DIFERENTE");
                return false;
            }
            int cantidadDatos = lineas.Count;
            for (int i = 0; i < cantidadDatos; i++) {
                if (lineas[i] < 0 || lineas[i]>= cantidadLineas) {
                    Carteles.Error($"ERROR MODIFICANDO LINEAS A '{nombreArchivo}': '{lineas[i]}' FUERA DE RANGO");
                    return false;
                }
                if (textos[i] == string.Empty) {
                    Carteles.Error($"ERROR MODIFICANDO LINEAS A ´{nombreArchivo}': TEXTOS['{lineas[i]}'] VACIO EN LA LISTA");
                    return false;
                }
            }
            List<string> ListCopia = lineasArchivo.ToList();

            int ListCapacity = ListCopia.Count;


            for (int i = 0; i < cantidadDatos; i++) {
                // Only the upper bound is rechecked here because negative indices were already
                // rejected in the first loop.
                if(lineas[i] >= ListCapacity) {
                    Carteles.Error($"ERROR MODIFICANDO LINEAS A ´{nombreArchivo}': '{lineas[i]}' DIFIERE DE LA CANTIDAD REAL DE LINEAS");
                    return false;
                }
                ListCopia[lineas[i]] = textos[i];
            }
            if (!Archivos.ReescribirArchivo(nombreArchivo, ListCopia)) {
                return false;
            }

            if (!Leer()) {
                return false;
            }
            return true;
        }



        /// <summary>
        /// Uses the same two-stage check as ModificarLinea: first the cached count, then the real
        /// length of the freshly read copy.
        /// </summary>
        public bool EliminarLinea(int linea) {
            if (linea < 0  || linea >= cantidadLineas) {
                Carteles.Error($"ERROR ELIMINANDO LINEA A '{nombreArchivo}': '{linea}' FUERA DE RANGO ");
                return false;
            }

            List<string> ListCopia = lineasArchivo.ToList();

            if (linea >= ListCopia.Count) {
                Carteles.Error($"ERROR ELIMINANDO LINEA A '{nombreArchivo}': '{linea}' DIFIERE DE CANTIDAD REAL DE LINEAS ");
                return false;
            }

            ListCopia.RemoveAt(linea);
            if (!Archivos.ReescribirArchivo(nombreArchivo, ListCopia)) {
                return false;
            }
            
            if (!Leer()) {
                return false;
            }

            return true;
        }

        public bool EliminarLinea(List<int> lineas) {
            if(lineas.Count == 0) {
                Carteles.Error("ERROR ELIMINANDO LINEAS A '" + nombreArchivo + "': LISTA LINEAS VACIA");
                return false;
            }
            // Se está creando un HashSet de las líneas recibidas, esto es porque si hay líneas repetidas va a haber problemas en el momento de borrar líneas
            // después de haber borrado una o más líneas. EJ: LISTA RECIBIDA: [1,2,3,3,3,4] Fila => 3 3 3 4, borro las 3 líneas, en la tercera línea da error porque ya no existe
            // (se borró dos veces antes). Entonces elimina todas las líneas recibidas por parámetro que se repitieron
            HashSet<int> setLineas = new HashSet<int>(lineas);
            // The range check runs over the original list, duplicates included, before any
            // removal.
            foreach(int l in lineas) {
                if (l < 0 || l >= cantidadLineas) {
                    Carteles.Error($"ERROR ELIMINANDO LINEAS A '{nombreArchivo}': '{l}' FUERA DE RANGO ");
                    return false;
                }
            }

            List<string> ListCopia = lineasArchivo.ToList();

            int ListCapacity = ListCopia.Count;
           

            List<int> lineasOrdenadas = setLineas.ToList();
            lineasOrdenadas.Sort((a, b) => b.CompareTo(a));
            foreach(int l in lineasOrdenadas) {
                if(l >= ListCapacity) {
                    Carteles.Error($"ERROR ELIMINANDO LINEAS A '{nombreArchivo}': '{l}' DIFIERE CANTIDAD REAL LINEAS");
                    return false;
                }
                ListCopia.RemoveAt(l);   
            }

            if (!Archivos.ReescribirArchivo(nombreArchivo, ListCopia)) {
                return false;
            }
            
            if (!Leer()) {
                return false;
            }

            return true;
            
            
        }


        /// <summary>
        /// Each call walks the file from the start up to the requested index, since
        /// ElementAtOrDefault enumerates the lazy sequence. Null means the index is out of range by
        /// the cached count, or the file is now shorter than that count.
        /// </summary>
        public string? LeerLinea(int linea) {
            if (linea < 0 || linea >= cantidadLineas) {
                Carteles.Error($"ERROR LEYENDO LINEA A '{nombreArchivo}': '{linea}' FUERA DE RANGO ");
                return null;
            }
            string? t = lineasArchivo.ElementAtOrDefault(linea);
            if( t == null) {
                Carteles.Error("ERROR FATAL WTF FUNCION LEERLINEA DE CLASE LECTORARCHIVOS");
                return null;
            }
            return t;
        }

        /// <summary>
        /// Returns lines in the order requested, duplicates included. Every index is range-checked
        /// before any is read, and each read enumerates the file again from the start.
        /// </summary>
        public List<string>? LeerLinea(List<int> lineas) {
            if (lineas.Count == 0) {
                Carteles.Error("ERROR LEYENDO LINEAS A '" + nombreArchivo + "': LISTA LINEAS VACIA");
                return null;
            }

            foreach (int l in lineas) {
                if (l < 0 || l >= cantidadLineas) {
                    Carteles.Error($"ERROR LEYENDO LINEAS A '{nombreArchivo}': '{l}' FUERA DE RANGO ");
                    return null;
                }
            }

            List<string> devolver = new List<string>();
            foreach(int l in lineas) {
                string? linea = lineasArchivo.ElementAtOrDefault(l);
                if (linea == null) {
                    Carteles.Error("ERROR FATAL WTF WTF WTF FUNCION LEERLINEA DE CLASE LECTORARCHIVOS ");
                    return null;
                }
                devolver.Add(linea);
            }
            return devolver;
        }  

    }

    /// <summary>
    /// Both public lists are created empty, so a new instance never has null lists; T is
    /// constrained to reference types.
    /// </summary>
    public class ResultadoBusquedaJSON<T> where T : class {
        public List<T> elementos = new List<T>();
        public List<int> indices = new List<int>();
    }

}
