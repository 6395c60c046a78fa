/*
 * ICommand implementations for WPF bindings. One runs a parameterless action with an optional
 * guard; the other passes the CommandParameter cast to T. Both forward CanExecuteChanged to
 * CommandManager.RequerySuggested, so WPF re-queries CanExecute on its own input and focus changes
 * and the commands never raise the event themselves.
 */
using System.Windows.Input;

namespace Gestion4.Herramientas
{
    public class RelayCommand : ICommand
    {
        private readonly Action _accion;
        /// <summary>
        /// When null, CanExecute always returns true.
        /// </summary>
        private readonly Func<bool>? _puedeEjecutar;

        public RelayCommand(Action accion, Func<bool>? puedeEjecutar = null)
        {
            _accion = accion ?? throw new ArgumentNullException(nameof(accion));
            _puedeEjecutar = puedeEjecutar;
        }

        public event EventHandler? CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object? parameter) => _puedeEjecutar?.Invoke() ?? true;

        /// <summary>
        /// The parameter is ignored.
        /// </summary>
        public void Execute(object? parameter) => _accion();
    }

    /// <summary>
    /// Comando que recibe el CommandParameter (indiceTabla, SelectedIndex).
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _accion;

        public RelayCommand(Action<T> accion)
        {
            _accion = accion ?? throw new ArgumentNullException(nameof(accion));
        }

        public event EventHandler? CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object? parameter) => true;

        /// <summary>
        /// A parameter that is not a T throws InvalidCastException. A null parameter with a
        /// value-type T throws NullReferenceException.
        /// </summary>
        public void Execute(object? parameter) => _accion((T)parameter!);
    }
}
