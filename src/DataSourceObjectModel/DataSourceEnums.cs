/*
 * Enumerations naming probe models, device modes, connection states and sensor codes. Each
 * UNDEFINED member is Int32.MaxValue, which keeps it clear of the numbered members.
 */
using System;
using OceanSevenCalibration.Errors;

namespace OceanSevenCalibration.DataSourceObjectModel
{
    public enum DATASOURCETYPE
    {
        OS3XXCTD = 0,
        OS307OEMTEMP = 1,
        OS307OEMCOND = 2,
        OS307OEMTEMPPRESS = 3,

        UNDEFINED = Int32.MaxValue
    }

    public enum DEVICE_MODE
    {
        COMMUNICATION = 0,
        PRESSURE = 1,
        TILT = 2,

        UNDEFINED = Int32.MaxValue
    }

    /// <summary>
    /// DataSourceStatusConverter maps each of these states to a button caption.
    /// </summary>
    public enum DATASOURCESTATUS
    {
        CONNECTING = 0,
        DISCONNECTING = 1,
        CONNECTED = 2,
        DISCONNECTED = 3,
        REALTIMEWORKING = 4,

        UNDEFINED = Int32.MaxValue
    }

    public enum SENSOR_CODE
    {
        PRESSURE = 0,
        TEMPERATURE = 1,
        CONDUCTIVITY = 2,
        TEMPERATUREDOUBLE = 82,
        CONDUCTIVITYDOUBLE = 83
    };
}
