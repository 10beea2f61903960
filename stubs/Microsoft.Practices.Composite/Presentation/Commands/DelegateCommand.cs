// Stand-in for the Composite Application Library, written for this project: only what ProLink's code calls.
using System;
using System.Windows.Input;

namespace Microsoft.Practices.Composite.Presentation.Commands
{
    /// <summary>
    /// A command that calls the given delegates. Eight ProLink files import this namespace but none uses a
    /// command from it yet; this is the namespace's one type, small and working.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod = null)
        {
            _execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecute = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(T parameter) => _execute(parameter);

        /// <summary>Tells bound controls to ask <see cref="CanExecute"/> again.</summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter == null ? default : (T)parameter);

        void ICommand.Execute(object parameter) => Execute(parameter == null ? default : (T)parameter);
    }
}
