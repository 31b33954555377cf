/*
 * Converts bool to WPF Visibility for bindings and back: only a boxed true gives Visible, and only
 * Visible returns true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GalvaRia.UI {
    /// <summary>
    /// Converts bool values to Visibility.
    /// true=Visible  false=Hidden
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public sealed class BooleanToVisibleOrHiddenConverter : IValueConverter {
        public object Convert(object value, Type ignored1, object ignored2, CultureInfo ignored3) {
            // source -> tree : 必ず bool
            if ((value is bool) && ((bool)value)) {
                return Visibility.Visible;
            }
            // Null, non-bool and false all give Hidden, which keeps the element's layout space,
            // unlike Collapsed.
            return Visibility.Hidden;
        }
        public object ConvertBack(object value, Type ignored1, object ignored2, CultureInfo ignored3) {
            // Collapsed also maps back to false.
            return (value is Visibility && ((Visibility)value) == Visibility.Visible);
        }
    }
}
