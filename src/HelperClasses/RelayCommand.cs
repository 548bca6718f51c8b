using System;
using System.Windows.Input;

namespace ShewhartControlCards.HelperClasses
{
    /// <summary>
    /// Command that runs a delegate. It can always execute.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        public RelayCommand(Action execute)
        {
            _execute = parameter => execute();
        }

        public RelayCommand(Action<object> execute)
        {
            _execute = execute;
        }

        // CanExecute never changes, so there is nothing to raise.
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
