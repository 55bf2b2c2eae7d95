/*
 * Fills the static parameter table with codes 0, 1, 2, 82 and 83; the first call adds them and
 * every later call returns at once, so Bench and DataSourceDataConverterTests can both call Fill
 * in any order.
 */
using OceanSevenCalibration.DataSourceObjectModel;
using Xunit;

// The parameter table is one static dictionary, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OceanSevenCalibration.Tests
{
    /// <summary>
    /// Fills the shared parameter table once, with the entries Application_Startup adds.
    /// </summary>
    internal static class AppParameterTable
    {
        public static void Fill()
        {
            // Taking the lock before the Count check keeps two callers from both seeing an empty
            // table and both adding the five entries.
            lock (DataSourceParameters.DataSourceParameterDictionary)
            {
                // Any entry at all counts as filled, since the check doesn't look at which codes
                // are present, so a table already holding other codes is left as it is.
                if (DataSourceParameters.DataSourceParameterDictionary.Count > 0)
                    return;
                DataSourceParameters.DataSourceParameterDictionary.Add(0, new DataSourceParameter("0", "Press", string.Empty, string.Empty, string.Empty, "0", string.Empty));
                DataSourceParameters.DataSourceParameterDictionary.Add(1, new DataSourceParameter("1", "Temp", string.Empty, string.Empty, string.Empty, "1", string.Empty));
                DataSourceParameters.DataSourceParameterDictionary.Add(2, new DataSourceParameter("2", "Cond", string.Empty, string.Empty, string.Empty, "0", string.Empty));
                DataSourceParameters.DataSourceParameterDictionary.Add(82, new DataSourceParameter("82", "TempDouble", string.Empty, string.Empty, string.Empty, "1", string.Empty));
                DataSourceParameters.DataSourceParameterDictionary.Add(83, new DataSourceParameter("83", "CondDouble", string.Empty, string.Empty, string.Empty, "0", string.Empty));
            }
        }
    }
}
