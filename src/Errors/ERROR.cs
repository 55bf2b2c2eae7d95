/*
 * Result codes sent with service callbacks; NO_ERROR, zero, means success.
 */
namespace OceanSevenCalibration.Errors
{
    public enum ERROR
    {
        NO_ERROR = 0,

        // connect
        CONNECT_ERROR = 1,

        // disconnect
        DISCONECT_ERROR = 2,

        // getdata
        GETDATA_ERROR = 3
    };
}
