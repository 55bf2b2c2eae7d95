/*
 * Turns the IDataServiceNotify callbacks that DataService makes into ordinary .NET events. A
 * consumer can attach handlers for subscribe, unsubscribe, connect, disconnect and incoming data
 * without implementing the interface itself.
 */
using OceanSevenCalibration.DataSourceObjectModel;
using OceanSevenCalibration.Errors;
using System;

namespace OceanSevenCalibration.DataService
{
  public class DataServiceNotify : IDataServiceNotify
  {
    #region - Event Handler Delegate -
    /// <summary>
    /// Each delegate matches the signature of the interface callback it is raised from.
    /// </summary>
    public delegate void OnSubscribeEventHandler(ERROR error);
    public delegate void OnUnsubscribeEventHandler();

    public delegate void OnConnectEventHandler(DataSourceBase dataSource, ERROR error);
    public delegate void OnDisconnectEventHandler(DataSourceBase dataSource);

    public delegate void OnChangeOfSourceDataHandler(DataSourceBase dataSource, object sourceData, ERROR error);
    #endregion

    #region - Event Handler -
    public event OnSubscribeEventHandler OnSubscribeEvent;
    public event OnUnsubscribeEventHandler OnUnsubscribeEvent;

    public event OnConnectEventHandler OnConnectEvent;
    public event OnDisconnectEventHandler OnDisconnectEvent;

    public event OnChangeOfSourceDataHandler OnChangeOfSourceDataEvent;
    #endregion

    #region - Subscribe -
    /// <summary>
    /// The interface members are implemented explicitly, so they can be reached only through an
    /// IDataServiceNotify reference, which is how DataService calls them; a callback with no
    /// attached handler is dropped without error.
    /// </summary>
    void IDataServiceNotify.OnSubscribe(ERROR error)
    {
      if (OnSubscribeEvent != null)
        OnSubscribeEvent(error);
    }
    #endregion

    #region - Unsubscribe -
    void IDataServiceNotify.OnUnsubscribe()
    {
      if (OnUnsubscribeEvent != null)
        OnUnsubscribeEvent();
    }
    #endregion

    #region - Connect -
    void IDataServiceNotify.OnConnect(DataSourceBase dataSource, ERROR error)
    {
      if (OnConnectEvent != null)
        OnConnectEvent(dataSource, error);
    }
    #endregion

    #region - Disconnect / Error -
    void IDataServiceNotify.OnDisconnect(DataSourceBase dataSource)
    {
      if (OnDisconnectEvent != null)
        OnDisconnectEvent(dataSource);
    }
    #endregion

    #region - Change Of Source Data -
    /// <summary>
    /// sourceData passes through as object unchanged, so handlers must cast it to the type the data
    /// source sends; the error value is forwarded as given.
    /// </summary>
    void IDataServiceNotify.OnChangeOfSourceData(DataSourceBase dataSource, object sourceData, ERROR error)
    {
      if (OnChangeOfSourceDataEvent != null)
        OnChangeOfSourceDataEvent(dataSource, sourceData, error);
    }
    #endregion
  }
}
