/*
 * An ICommand that invokes a stored delegate with the command parameter. CanExecuteChanged accepts
 * and ignores handlers because the delegate is fixed at construction, so availability never
 * changes. The Action constructor wraps the delegate so the parameter is discarded.
 */
using System;
using System.Windows.Input;

namespace Shared.UI
{
    public sealed class BasicCommand : ICommand
    {
        private readonly Action<object> action;

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public BasicCommand(Action a)
        {
            action = o => a();
        }

        public BasicCommand(Action<object> a)
        {
            action = a;
        }

        /// <summary>
        /// False only when a null Action&lt;object&gt; was passed. A null Action still produces a
        /// non-null wrapper, so that case reads as true.
        /// </summary>
        public bool CanExecute()
        {
            return action != null;
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute();
        }

        void ICommand.Execute(object parameter)
        {
            action(parameter);
        }
    }
}
