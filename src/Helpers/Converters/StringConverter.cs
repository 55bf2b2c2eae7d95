/*
 * WPF one-way converter that formats a double for display, choosing the number of decimals from
 * the binding's ConverterParameter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace OceanSevenCalibration.Helpers.Converters
{
    [ValueConversion(typeof(double), typeof(String))]
    public class StringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-double value, NaN or an unrecognised parameter all give an empty string, so
            // the field shows blank.
            String result = String.Empty;
            if ((value is double))
            {
                if (!Double.IsNaN((double)value))
                {
                    // A non-string parameter throws InvalidCastException. A null parameter matches
                    // no case and gives an empty string.
                    String param = (String)parameter;
                    switch (param)
                    {
                        case "pressure":
                            // Invariant culture keeps a period as separator on any locale; for
                            // example, 12.3456789 becomes "12.34568".
                            result = ((double)value).ToString("0.00000", CultureInfo.InvariantCulture);
                            break;
                        case "temperature":
                            result = ((double)value).ToString("0.00000", CultureInfo.InvariantCulture);
                            break;
                        case "conductivity":
                            result = ((double)value).ToString("0.00000", CultureInfo.InvariantCulture);
                            break;

                        case "raw":
                            // Raw values keep four decimals; for example, 1234.56789 becomes
                            // "1234.5679".
                            result = ((double)value).ToString("0.0000", CultureInfo.InvariantCulture);
                            break;
                        default:
                            break;
                    }
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws always, so bindings must be OneWay.
            throw new NotSupportedException();
        }
    }
}
