/*
 * Base for bindable objects: a property setter calls OnPropertyChanged() with no argument, and
 * CallerMemberName supplies the setter's own property name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Shared.UI
{
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
