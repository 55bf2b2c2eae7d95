/*
 * Sits between one data source and one subscriber. Connect stores the source and creates a
 * DataSourceServiceNotify, wired once to the three handlers below. It then starts the source's own
 * Connect on a worker thread. Each event from the source updates the stored source's
 * DataSourceStatus and is forwarded directly to the subscriber, with no thread switch. When the
 * disconnect event arrives, the handlers are unhooked and both the notifier and the source are
 * cleared, so the next Connect starts a fresh session.
 */
using OceanSevenCalibration.DataSourceObjectModel;
using OceanSevenCalibration.Errors;
using OceanSevenCalibration.Logger;
using System;
using System.Diagnostics;
using System.Threading;

namespace OceanSevenCalibration.DataService
{
  public class DataService : IDataService
  {
    #region - Variables -
    /// <summary>
    /// Created on the first Connect and set back to null by the disconnect handler; the null check
    /// in Connect keeps the handlers from being attached twice in one session.
    /// </summary>
    protected DataSourceServiceNotify _dataSourceNotify = null;
    /// <summary>
    /// Only one subscriber is held; calling Subscribe again replaces the earlier one.
    /// </summary>
    private IDataServiceNotify _notifyObj = null;
    private DataSourceBase _dataSource = null;
    #endregion

    #region - Subscribe -
    /// <summary>
    /// A null argument is ignored and sends no OnSubscribe; otherwise the subscriber is told at
    /// once with NO_ERROR.
    /// </summary>
    public void Subscribe(IDataServiceNotify notifyObject)
    {
      if (notifyObject != null)
      {
        _notifyObj = notifyObject;
        _notifyObj.OnSubscribe(ERROR.NO_ERROR);
      }
    }
    #endregion

    #region - Unsubscribe -
    /// <summary>
    /// Unlike Disconnect, this stops the source synchronously on the caller's thread and never sets
    /// DISCONNECTING; the subscriber reference is kept after OnUnsubscribe.
    /// </summary>
    public void Unsubscribe()
    {
      if (_dataSource != null)
      {
        _dataSource.Disconnect();
      }

      if (_notifyObj != null)
        _notifyObj.OnUnsubscribe();
    }
    #endregion

    #region - Connect -
    public void Connect(DataSourceBase dataSource)
    {
      if (dataSource == null)
      {
        Log.LogRoutine(EventLogEntryType.Error, "[Connect] - Data Source Object cannot be null!", null);
        return;
      }

      _dataSource = dataSource;

      if (_dataSourceNotify == null)
      {
        _dataSourceNotify = new DataSourceServiceNotify();

        _dataSourceNotify.OnChangeOfSourceDataEvent += new DataSourceServiceNotify.OnChangeOfSourceDataHandler(_dataSourceNotify_OnChangeOfSourceDataEvent);
        _dataSourceNotify.OnConnectEvent += new DataSourceServiceNotify.OnConnectEventHandler(_dataSourceNotify_OnConnectEvent);
        _dataSourceNotify.OnDisconnectEvent += new DataSourceServiceNotify.OnDisconnectEventHandler(_dataSourceNotify_OnDisconnectEvent);
      }

      // Running the source's Connect on a new thread keeps the caller from blocking; exceptions
      // thrown there are only logged, and the catch sends nothing to the subscriber.
      Thread thdConnect = new Thread(
        () =>
        {
          try
          {
            dataSource.DataSourceStatus = DATASOURCESTATUS.CONNECTING;

            dataSource.Connect(_dataSourceNotify);
          }
          catch (Exception ex)
          {
            Log.LogRoutine(EventLogEntryType.Error, "[Connect] - Exception", ex);
          }
        });

      thdConnect.Start();
    }

    /// <summary>
    /// The status is set on the stored _dataSource, while the source passed in is what gets
    /// forwarded; any error other than NO_ERROR leaves the stored source DISCONNECTED.
    /// </summary>
    void _dataSourceNotify_OnConnectEvent(DataSourceBase dataSource, ERROR error)
    {
      if (error == ERROR.NO_ERROR)
        _dataSource.DataSourceStatus = DATASOURCESTATUS.CONNECTED;
      else
        _dataSource.DataSourceStatus = DATASOURCESTATUS.DISCONNECTED;

      if (_notifyObj != null)
        _notifyObj.OnConnect(dataSource, error);
    }
    #endregion

    #region - Disconnect -
    public void Disconnect()
    {
      if (_dataSource == null)
      {
        Log.LogRoutine(EventLogEntryType.Error, "[Disconnect] - Data Source Object is null!", null);
        return;
      }

      // Runs on its own thread like Connect, so the caller returns before the source has stopped;
      // the final state arrives later through the disconnect event.
      DataSourceBase dataSource = _dataSource;
      Thread thdDisconnect = new Thread(
        () =>
        {
          try
          {
            dataSource.DataSourceStatus = DATASOURCESTATUS.DISCONNECTING;

            dataSource.Disconnect();
          }
          catch (Exception ex)
          {
            Log.LogRoutine(EventLogEntryType.Error, "[Disconnect] - Exception", ex);
          }
        });

      thdDisconnect.Start();
    }

    /// <summary>
    /// Removing handlers with new delegate instances works because delegates compare equal by
    /// target and method; nulling _dataSourceNotify then forces Connect to build and wire a new
    /// notifier.
    /// </summary>
    void _dataSourceNotify_OnDisconnectEvent(DataSourceBase dataSource)
    {
      if (_dataSourceNotify != null)
      {
        _dataSourceNotify.OnChangeOfSourceDataEvent -= new DataSourceServiceNotify.OnChangeOfSourceDataHandler(_dataSourceNotify_OnChangeOfSourceDataEvent);
        _dataSourceNotify.OnConnectEvent -= new DataSourceServiceNotify.OnConnectEventHandler(_dataSourceNotify_OnConnectEvent);
        _dataSourceNotify.OnDisconnectEvent -= new DataSourceServiceNotify.OnDisconnectEventHandler(_dataSourceNotify_OnDisconnectEvent);
        _dataSourceNotify = null;

        _dataSource.DataSourceStatus = DATASOURCESTATUS.DISCONNECTED;
      }

      if (_dataSource != null)
        _dataSource = null;
      if (_notifyObj != null)
        _notifyObj.OnDisconnect(dataSource);
    }
    #endregion

    #region - Change Of Source Data -
    /// <summary>
    /// Every data arrival marks the source REALTIMEWORKING, whatever error value it carries.
    /// </summary>
    void _dataSourceNotify_OnChangeOfSourceDataEvent(DataSourceBase dataSource, object sourceData, ERROR error)
    {
      _dataSource.DataSourceStatus = DATASOURCESTATUS.REALTIMEWORKING;

      if (_notifyObj != null)
        _notifyObj.OnChangeOfSourceData(dataSource, sourceData, error);
    }
    #endregion
  }
}
