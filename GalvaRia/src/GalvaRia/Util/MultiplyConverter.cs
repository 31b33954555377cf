/*
 * A one-way binding converter that multiplies a double source value by the converter parameter.
 * The parameter is parsed with the invariant culture, so "0.5" means one half under any UI locale;
 * converting back throws.
 */
namespace GalvaRia.Util
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;

    [MarkupExtensionReturnType(typeof(IValueConverter))]
    [ValueConversion(typeof(double), typeof(double))]
    public sealed class MultiplyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value * double.Parse(parameter.ToString(), CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
