// Stands in for Prism's Microsoft.Practices.Prism.Commands.DelegateCommand (not served): an ICommand
// that runs the given action.
using System;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// Execute runs the given action, and CanExecute always answers true, as Prism's does without a
    /// predicate.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action m_Execute;

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action execute)
        {
            if (execute == null) throw new ArgumentNullException("execute");
            m_Execute = execute;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            m_Execute();
        }

        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
