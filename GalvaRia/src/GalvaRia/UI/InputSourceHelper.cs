using System;
using System.Windows.Controls;

namespace GalvaRia.UI
{
    /// <summary> Where a user action came from; the names are the command parameters the views pass. </summary>
    internal enum InputSource { Keyboard, ContextMenu, DoubleClick, Sidebar, Banner }

    internal static class InputSourceHelper
    {
        /// <summary>
        /// Parses the object's text as an InputSource member name; a null argument or an unknown
        /// name throws.
        /// </summary>
        internal static InputSource Convert(object o)
        {
            return (InputSource)Enum.Parse(typeof(InputSource), o.ToString());
        }
    }
}
