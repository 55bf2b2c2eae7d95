/*
 * Adapts the IDataSourceServiceNotify callback interface to three .NET events, so listeners
 * subscribe to events instead of implementing the interface. The interface methods are implemented
 * explicitly, so they can only be called through an IDataSourceServiceNotify reference. Each one
 * forwards its arguments unchanged to the matching event.
 */
using OceanSevenCalibration.Errors;
using System;

namespace OceanSevenCalibration.DataSourceObjectModel
{
    public class DataSourceServiceNotify : IDataSourceServiceNotify
    {
        // Define the delegate
        public delegate void OnConnectEventHandler(DataSourceBase dataSource, ERROR error);

        // Declare the event 
        public event OnConnectEventHandler OnConnectEvent;

        // Define the delegate
        public delegate void OnDisconnectEventHandler(DataSourceBase dataSource);

        // Declare the event 
        public event OnDisconnectEventHandler OnDisconnectEvent;

        // Define the delegate
        public delegate void OnChangeOfSourceDataHandler(DataSourceBase dataSource, Object sourceData, ERROR error);

        // Declare the event 
        public event OnChangeOfSourceDataHandler OnChangeOfSourceDataEvent;

        //-------------------------------------------------------------
        void IDataSourceServiceNotify.OnConnect(DataSourceBase dataSource, ERROR error)
        {
            // The null check skips raising when nobody has subscribed, because invoking a null
            // delegate throws NullReferenceException.
            if (OnConnectEvent != null) OnConnectEvent(dataSource, error);
        }

        //-------------------------------------------------------------
        void IDataSourceServiceNotify.OnDisconnect(DataSourceBase dataSource)
        {
            if (OnDisconnectEvent != null) OnDisconnectEvent(dataSource);
        }

        //-------------------------------------------------------------
        void IDataSourceServiceNotify.OnChangeOfSourceData(DataSourceBase dataSource, Object sourceData, ERROR error)
        {
            // sourceData arrives as Object, so handlers must cast it to the type the source sends.
            if (OnChangeOfSourceDataEvent != null) OnChangeOfSourceDataEvent(dataSource, sourceData, error);
        }
    } // class
}
