/*
 * Static helpers over System.IO for opening Explorer, managing folders and treating text files as
 * zero-based arrays of lines. Most methods catch exceptions, pass the message to Carteles, and
 * return false or null instead of throwing. CantidadLineasArchivo, ExisteCarpeta and ExisteArchivo
 * do not catch, so their errors reach the caller. Every line-editing method reads the whole file
 * with File.ReadAllLines, changes the array in memory, then rewrites the whole file with
 * File.WriteAllLines. The list overloads check every index before changing anything, so one bad
 * index leaves the file untouched. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows;

namespace Gestion4.Herramientas
{
    public class Archivos
    {
        public static void AbrirExplorador(string ruta) {
            try {
                // Starts Explorer with ruta as its argument; a failure is reported but nothing is
                // returned to the caller.
                System.Diagnostics.Process.Start("explorer.exe", ruta);
            } catch (Exception e) {
                Carteles.Excepcion("Archivos", "AbrirExplorador", e.Message);
            }
        }


        /// <summary>
        /// Recibe como parametro el nombre de la ruta y devuelve una lista con los contenidos de este
        /// </summary>
        /// <param name="ruta"></param>
        /// <returns>Lista de todos los directorios y archivos de la ruta recibida por parámetro</returns>
        public static List<string>? ListarContenidoRuta(string ruta) {
            // A missing folder gives null with no message, an existing empty folder gives an empty
            // list, and a read error gives null with a message.
            if (!Directory.Exists(ruta)) {
                return null;
            }
            try {
                // Returns full paths of the files and subfolders directly inside ruta; it does not
                // descend into subfolders.
                return new List<string>(Directory.GetFileSystemEntries(ruta));
            }
            catch (Exception e) {
                Carteles.Error($"ERROR LISTANDO CONTENIDO DE '{ruta}': {e.Message}");
                return null;
            }
        }

        /// <summary>
        /// Se encarga de borrar todos los archivos que tiene una carpeta, de forma recursiva también borra 
        /// carpetas dentro de una carpeta
        /// </summary>
        /// <param name="folderPath">Carpeta para borrar su contenido</param>
        /// <returns></returns>
        public static bool BorrarContenidoRuta(string folderPath) {
            // Only the contents are removed and folderPath itself stays. If a deletion fails
            // partway, earlier deletions remain done and false is returned.
            try {
                string[] files = Directory.GetFiles(folderPath);

                foreach (string file in files) {
                    File.Delete(file);
                }

                string[] folders = Directory.GetDirectories(folderPath);

                foreach (string folder in folders) {
                    // The recursive flag removes each subfolder with everything inside it; without
                    // it a non-empty subfolder would throw.
                    Directory.Delete(folder, true);
                }
            } catch (Exception e) {
                Carteles.Error($"ERROR BORRANDO CONTENIDOS DE '{folderPath}': '{e.Message}'");
                return false;
            }

            return true;
        }

        public static bool ExisteCarpeta(string rutaCarpeta) {
            return Directory.Exists(rutaCarpeta);
        }

        /// <summary>
        /// Crea una carpeta en la ruta recibida por parámetro
        /// </summary>
        /// <param name="rutaCarpeta"></param>
        /// <returns></returns>
        public static bool CrearCarpeta(string rutaCarpeta) {
            try {
                // CreateDirectory also creates any missing parent folders and does not fail when
                // the folder already exists.
                Directory.CreateDirectory(rutaCarpeta);
            } catch (Exception e) {
                Carteles.Excepcion("archivos", "crearCarpeta", e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Intenta crear una carpeta en la ruta especificada (si es que esta no existe)
        /// </summary>
        /// <param name="rutaCarpeta"></param>
        /// <returns></returns>
        public static bool CrearCarpetaSiNoExiste(string rutaCarpeta) {
            // An existing folder counts as success without calling CrearCarpeta.
            if (Archivos.ExisteCarpeta(rutaCarpeta)) {
                return true;
            }
            return Archivos.CrearCarpeta(rutaCarpeta);
        }

        /// <summary>
        /// Crea un archivo vacío en la ruta especificada, si es que ya existe el archivo lo deja vacío
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        public static bool CrearArchivo(string folderPath) {
            try {
                
                // folderPath is used as a file path here; writing an empty string creates the file
                // or truncates an existing one to zero length.
                File.WriteAllText(folderPath, "");
            } catch (Exception e) {
                Carteles.Excepcion("archivos", "CrearArchivo", e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copia un archivo de src a dst, sobreescribe el archivo que se está copiando encima de dst
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dst"></param>
        /// <returns></returns>
        public static bool CopiarArchivo(string src, string dst) {
            try {
                // The overwrite flag replaces an existing dst instead of throwing. Unlike most
                // methods here, the report includes the full exception, not only its message.
                File.Copy(src, dst, true);
            } catch (Exception e) {
                Carteles.Error($"ERROR COPIANDO '{src}' A '{dst}': {e}");
                return false;
            }
            return true;
        }

        public static bool EliminarArchivo(string rutaArchivo) {
            try {
                // File.Delete does not throw for a missing file in an existing folder, so that
                // case returns true.
                File.Delete(rutaArchivo);
            }catch(Exception e) {
                Carteles.Error($"ERROR ELIMINANDO '{rutaArchivo}': {e}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Devuelve un booleano si existe o no un archivo en la ruta especificada
        /// </summary>
        /// <param name="rutaArchivo"></param>
        /// <returns></returns>
        public static bool ExisteArchivo(string rutaArchivo) {
            return File.Exists(rutaArchivo);
        }

        /// <summary>
        /// copia un archivo de la ruta x a la ruta y, y borra el archivo original de la ruta x
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dst"></param>
        /// <returns></returns>
        public static bool CortarArchivo(string src, string dst) {
            // This is done as a copy followed by a delete. If the delete fails, both src and the
            // new dst exist and false is returned.
            try {
                File.Copy(src, dst, true);
            }catch(Exception e) {
                Carteles.Error($"ERROR COPIANDO '{src}' A '{dst}': {e}");
                return false;
            }
            try {
                File.Delete(src);
            } catch (Exception e) {
                Carteles.Error($"ERROR ELIMINANDO '{src}' PARA CORTAR LUEGO DE COPIAR A '{dst}': {e}");
                return false;
            }

            return true;
        }


        /// <summary>
        /// There is no try here, so a missing or locked file throws to the caller. Counting follows
        /// ReadLine: "a\nb\n" gives 2, and an empty file gives 0.
        /// </summary>
        public static int CantidadLineasArchivo(string rutaArchivo) {
            int contadorLineas = 0;

            using (StreamReader streamReader = new StreamReader(rutaArchivo)) {
                while (streamReader.ReadLine() != null) {
                    contadorLineas++;
                }
            }  
            return contadorLineas;
        }

        /// <summary>
        /// Sobreescribe un archivo pasándole una lista de S
        /// </summary>
        /// <param name="archivo"></param>
        /// <param name="lineas"></param>
        /// <returns></returns>
        public static bool ReescribirArchivo(string archivo, List<string> lineas) {
            try {
                // Every line, including the last, is written with a newline terminator. A missing
                // file is created, and an existing one is replaced entirely.
                File.WriteAllLines(archivo, lineas);
            }catch(Exception e) {
                Carteles.Error($"ERROR REESCRIBIENDO '{archivo}': '{e.Message}'");
                return false;
            }
            return true;
        }


        /// <summary>
        /// Añade una nueva línea al final del archivo especificado
        /// </summary>
        /// <param name="archivo"></param>
        /// <param name="contenido"></param>
        /// <returns></returns>
        public static bool AniadirLineaArchivo(string archivo, string contenido) {
            try {
                // The append flag adds to the end of the file, or creates it if it is missing;
                // WriteLine adds the newline after contenido.
                using (StreamWriter streamWriter = new StreamWriter(archivo, true)) {
                    streamWriter.WriteLine(contenido);
                }
            }catch(Exception e) {
                Carteles.Excepcion("archivos", "aniadirLineaArchivo", e.Message);
                return false;

            }
            return true;
        }

        public static bool AniadirLineaArchivo(string archivo, List<string> contenido) {
            try {
                // One writer is used for the whole list. If writing fails partway, the lines
                // already written stay in the file.
                using (StreamWriter streamWriter = new StreamWriter(archivo, true)) {
                    foreach(string s in contenido) {
                        streamWriter.WriteLine(s);
                    }
                }
            }catch(Exception e) {
                Carteles.Excepcion("archivos", "AniadirLineasArchivos", e.Message);
                return false;

            }
            return true;
        }

        public static bool ModificarLineaArchivo(string filePath, int lineNumber, string newContent) {
            try {
                // lineNumber is a zero-based index into this array. For a 3-line file, 0 to 2 are
                // accepted and 3 is out of range.
                string[] lines = File.ReadAllLines(filePath);

                if (lineNumber >= 0 && lineNumber < lines.Length) {
                    lines[lineNumber] = newContent;
                    File.WriteAllLines(filePath, lines);
                }else {
                    Carteles.Error($"ERROR MODIFICANDO LINEA EN '{filePath}': '{lineNumber}' FUERA DE RANGO");
                    return false;
                }
            } catch (Exception e) {
                Carteles.Excepcion("archivos", "ModificarLineaArchivo", e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// lineNumber and newContent are parallel lists, so line lineNumber[i] receives
        /// newContent[i]. With a repeated index, the later entry wins. If newContent is shorter,
        /// indexing it throws before the write, so false is returned and the file is unchanged.
        /// </summary>
        public static bool ModificarLineaArchivo(string filePath, List<int> lineNumber, List<string> newContent) {
            try {
                string[] lines = File.ReadAllLines(filePath);

                // All indexes are checked before any change, so the file is never partly modified.
                foreach(int n in lineNumber) {
                    if (n < 0 || n >= lines.Length) {
                        Carteles.Error($"ERROR MODIFICANDO LINEAS EN '{filePath}': '{n}' FUERA DE RANGO");
                        return false;
                    }
                }

                for(int i = 0; i < lineNumber.Count; i++) {
                    lines[lineNumber[i]] = newContent[i];
                }

                File.WriteAllLines(filePath, lines);
            }catch(Exception e) {
                Carteles.Excepcion("archivos", "modificarLineasArchivo", e.Message);
                return false;
            }
            return true;
        }

        public static bool EliminarLineaArchivo(string filePath, int lineNumber) {
            try {
                string[] lines = File.ReadAllLines(filePath);

                if (lineNumber >= 0 && lineNumber < lines.Length) {
                    // After RemoveAt, the following lines move up by one position.
                    List<string> updatedLines = lines.ToList();
                    updatedLines.RemoveAt(lineNumber);
                    File.WriteAllLines(filePath, updatedLines);
                } else {
                    Carteles.Error($"ERROR ELIMINANDO LINEA EN '{filePath}': '{lineNumber}' FUERA DE RANGO");
                    return false;
                }
            } catch (Exception e) {
                Carteles.Excepcion("archivos", "eliminarLineaArchivo", e.Message);
                return false;
            }
            return true;
        }

        public static bool EliminarLineaArchivo(string filePath, List<int> lineNumber) {
            try {
                string[] lines = File.ReadAllLines(filePath);
                // Validation is completed before any removal, so an invalid index leaves the file
                // unchanged.
                foreach (int n in lineNumber) {
                    if (n < 0 || n >= lines.Length) {
                        Carteles.Error($"ERROR ELIMINANDO LINEAS EN '{filePath}': '{n}' FUERA DE RANGO");
                        return false;
                    }
                }

                List<string> updatedLines = lines.ToList();

                // Distinct stops the same line from being removed twice. Descending order keeps
                // the pending indexes valid: for A,B,C,D and [1,3,1], it removes 3 then 1, leaving
                // A,C. In ascending order, removing 1 first would leave index 3 out of range.
                foreach (int n in lineNumber.Distinct().OrderByDescending(x => x)) {
                    updatedLines.RemoveAt(n);
                }

                File.WriteAllLines(filePath, updatedLines);
            } catch (Exception e) {
                Carteles.Excepcion("archvivos", "eliminarLinasArchivos", e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Null covers both an out-of-range index and a read failure, so callers cannot tell them
        /// apart by the result.
        /// </summary>
        public static string? LeerLineaArchivo(string filePath, int lineNumber) {
            try {
                string[] lines = File.ReadAllLines(filePath);
                if (lineNumber >= 0 && lineNumber < lines.Length) {
                    return lines[lineNumber];
                } else {
                    Carteles.Error($"ERROR LEYENDO LINEA EN '{filePath}': '{lineNumber}' FUERA DE RANGO");
                    return null;
                }
            } catch (Exception e) {
                Carteles.Excepcion("archivos", "LeerLIneaArchivo", e.Message);
                return null;
            }
        }


        public static List<string>? LeerLineaArchivo(string filePath, List<int> lineNumber) {
            try {
                string[] lines = File.ReadAllLines(filePath);
                foreach (int n in lineNumber) {
                    if (n < 0 || n >= lines.Length) {
                        Carteles.Error($"ERROR LEYENDO LINEAS EN '{filePath}': '{n}' FUERA DE RANGO");
                        return null;
                    }
                }
                List<string> salida = new List<string>();
                foreach (int n in lineNumber) {
                    salida.Add(lines[n]);
                }

                return salida;
            } catch (Exception e) {
                Carteles.Excepcion("archivos", "leerLineaArchivo", e.Message);
                return null;
            }
        }

       
    }

}
