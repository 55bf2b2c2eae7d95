/*
 * Reads command-line switches at startup to choose the logging mode, then fills the shared
 * data-source parameter table before the main window named by StartupUri is created.
 */
using OceanSevenCalibration.DataSourceObjectModel;
using System.Windows;

namespace OceanSevenCalibration
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class Application : System.Windows.Application
  {
    #region - Start Up -
    private void Application_Startup(object sender, StartupEventArgs e)
    {
      if (e.Args.Length > 0)
      {
        foreach (string arg in e.Args)
        {
          switch (arg)
          {
            // Passing /EventViewer sets Log.BLogType, so every later Log.LogRoutine call writes to
            // the system event log instead of the text file; any other argument is ignored.
            case "/EventViewer":
              Logger.Log.BLogType = true;
              break;
          }
        }
      }

      // The keys are 0, 1, 2, 82 and 83, and each key equals the first string argument of its
      // entry, so a lookup by number finds the matching parameter.
      DataSourceParameters.DataSourceParameterDictionary.Add(0, new DataSourceParameter("0", "Press", string.Empty, string.Empty, string.Empty, "0", string.Empty));
      DataSourceParameters.DataSourceParameterDictionary.Add(1, new DataSourceParameter("1", "Temp", string.Empty, string.Empty, string.Empty, "1", string.Empty));
      DataSourceParameters.DataSourceParameterDictionary.Add(2, new DataSourceParameter("2", "Cond", string.Empty, string.Empty, string.Empty, "0", string.Empty));
      DataSourceParameters.DataSourceParameterDictionary.Add(82, new DataSourceParameter("82", "TempDouble", string.Empty, string.Empty, string.Empty, "1", string.Empty));
      DataSourceParameters.DataSourceParameterDictionary.Add(83, new DataSourceParameter("83", "CondDouble", string.Empty, string.Empty, string.Empty, "0", string.Empty));
    }
    #endregion
  }
}
