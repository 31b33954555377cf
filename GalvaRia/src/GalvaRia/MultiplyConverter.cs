/*
 * Multiplies a bound double by the converter parameter. Conversion is one-way, since ConvertBack
 * throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace GalvaRia
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    [ValueConversion(typeof(double), typeof(double))]
    public sealed class MultiplyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is formatted and parsed with the invariant culture, so a value of 4.0
            // with "0.5" yields 2.0 under any UI culture.
            return (double)value * double.Parse(String.Format(CultureInfo.InvariantCulture, "{0}", parameter),
                CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
