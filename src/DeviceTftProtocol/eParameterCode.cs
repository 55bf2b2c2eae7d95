/*
 * Probe parameter codes that DataSourceDataConverter decodes by name. The codes it also reads as
 * dictionary keys, and those App registers, keep those numbers: PRESSURE 0, CONDUCTIVITY 2,
 * SALINITY 4, O2SAT 6, CONDUCTIVITY_SBE4 83, CONDUCTIVITY_CELL 89 and O2SAT_NO_GAIN 239. The other
 * members only need to be distinct from these and from 1 (temperature), 73 (latitude) and 82
 * (second temperature).
 */
namespace DeviceTftProtocol
{
    public enum eParameterCode
    {
        PRESSURE = 0,
        CONDUCTIVITY = 2,
        CONDUCTIVITY20 = 3,
        SALINITY = 4,
        O2PPM = 5,
        O2SAT = 6,
        PH = 7,
        PH_SED = 8,
        PH_NO_GAIN = 9,
        O2UNESCO = 10,
        SOUNDV = 11,
        DEPTH = 12,
        SIGMAT = 13,
        TDS = 14,
        THETA = 15,
        PH_DIFF = 16,
        REDOX = 17,
        REDOXHYDROGEN = 18,
        CONDUCTIVITY25 = 19,
        SALINITY2 = 20,
        WETLAB_ECO_SOLTERRA = 21,
        WETLAB_ECO_EGF = 22,
        WETLAB_ECO_SOLTERRA_CHL = 23,
        WETLAB_ECO_EGF_TRIPLET = 24,
        WETLAB_ECO_EGF_TRIPLET_CDOM = 25,
        WETLAB_ECO_EGF_TRIPLET_CHL = 26,
        WETLAB_ECO_EGF_TRIPLET_PHYCOC = 27,
        TURB_CHL_EGF_CHL = 28,
        TURB_CHL_EGF_BLUEALGAE = 29,
        TURB_CHL_EGF_GREENALGAE = 30,
        POWER = 31,
        HEADER = 32,
        CONDUCTIVITY_SBE4 = 83,
        CONDUCTIVITY_CELL = 89,
        O2SAT_NO_GAIN = 239
    }
}
