/*
 * Wraps MessageBox.Show so that each kind of notice always gets the same caption and icon. One
 * call also closes the application after its box is dismissed.
 */
using System.Windows;

namespace Gestion4.Herramientas
{
    /// <summary>
    /// Carteles (MessageBox) que muestra el programa al usuario.
    /// </summary>
    public static class Carteles
    {
        public static void Error(string mensaje, string? titulo = null)
        {
            // A null title falls back to the caption Error. An empty string is kept as given,
            // because ?? only replaces null.
            MessageBox.Show(mensaje, titulo ?? "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Prefixes the message with class and method. For example, clase Ventas and metodo Guardar
        /// give Ventas.Guardar: message.
        /// </summary>
        public static void Excepcion(string clase, string metodo, string mensaje)
        {
            MessageBox.Show($"{clase}.{metodo}: {mensaje}", "Excepcion", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void Excepcion(string clase, string metodo, Exception ex)
        {
            // Passes ex.ToString(), so the box shows the exception type, message, inner exceptions
            // and stack trace, not just ex.Message.
            Excepcion(clase, metodo, ex.ToString());
        }

        public static void Exito(string mensaje)
        {
            MessageBox.Show(mensaje, "Exito", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void Advertencia(string mensaje)
        {
            MessageBox.Show(mensaje, "Advertencia", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void Debug(string mensaje)
        {
            MessageBox.Show(mensaje, "Debug", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Informa un estado fatal y cierra el programa.
        /// </summary>
        public static void PararTodo(string mensaje)
        {
            MessageBox.Show(mensaje, "Error fatal", MessageBoxButton.OK, MessageBoxImage.Stop);
            // Show blocks, so Shutdown runs only after the user closes the box. The null check
            // skips Shutdown when there is no current Application.
            Application.Current?.Shutdown();
        }
    }
}
