using System;
using System.Windows.Input;

namespace Shared.UI
{
    /// <summary>
    /// An ICommand that runs a stored delegate. The Action constructor wraps its delegate so that
    /// the command parameter is dropped.
    /// </summary>
    public sealed class BasicCommand : ICommand
    {
        private readonly Action<object> action;

        public BasicCommand (Action a)
        {
            this.action = new Action<object> (o => a.Invoke ());
        }


        public BasicCommand (Action<object> a)
        {
            this.action = a;
        }

        public bool CanExecute ()
        {
            return this.action != null;
        }

        /// <summary>
        /// The accessors are empty, so handlers are neither kept nor raised. CanExecute depends
        /// only on whether a delegate was stored.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        bool ICommand.CanExecute (object parameter)
        {
            return this.CanExecute ();
        }

        void ICommand.Execute (object parameter)
        {
            this.action.Invoke (parameter);
        }


    }
}
