/*
 * Base class that raises PropertyChanged. When a setter calls OnPropertyChanged with no argument,
 * the compiler fills in the property name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Shared.UI
{
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // Copying to a local keeps a handler that another thread removes between the check and
            // the call from causing a null call.
            var eventHandler = PropertyChanged;
            eventHandler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
