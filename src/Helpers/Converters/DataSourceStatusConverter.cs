/*
 * Turns a data source status into the caption of the connection button. The caption names the
 * action available in that state, or shows progress text while a connect or disconnect is under
 * way.
 */
using System;
using System.Windows.Data;
using System.Windows;
using OceanSevenCalibration.DataSourceObjectModel;
using System.Globalization;

namespace OceanSevenCalibration.Helpers.Converters
{
    [ValueConversion(typeof(DATASOURCESTATUS), typeof(String))]
    public class DataSourceStatusConverter : IValueConverter
    {
        //-------------------------------------------------------------
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            String result = String.Empty;

            // A value that is not this enum gives an empty caption. So does an integer cast
            // outside its members, which falls to default.
            if (value is DATASOURCESTATUS)
            {
                switch ((DATASOURCESTATUS)value)
                {
                    case DATASOURCESTATUS.CONNECTING:
                        result = "Connecting...";
                        break;
                    case DATASOURCESTATUS.CONNECTED:
                        result = "Disconnect";
                        break;
                    // UNDEFINED and DISCONNECTED both offer Connect.
                    case DATASOURCESTATUS.UNDEFINED:
                        result = "Connect";
                        break;
                    case DATASOURCESTATUS.DISCONNECTED:
                        result = "Connect";
                        break;
                    case DATASOURCESTATUS.DISCONNECTING:
                        result = "Disconnecting...";
                        break;
                    // Acquiring in real time counts as connected, so the button offers Disconnect
                    // here too.
                    case DATASOURCESTATUS.REALTIMEWORKING:
                        result = "Disconnect";
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws always, so bind OneWay.
            throw new NotSupportedException();
        }
    }
}
