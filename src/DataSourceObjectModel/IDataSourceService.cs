/*
 * Contract for a data source: Connect starts it and receives the object that gets the connect,
 * disconnect and data-change callbacks. DataSourceServiceNotify implements that object by
 * re-raising them as events.
 */
using System;
using System.Linq;
using OceanSevenCalibration.Errors;

namespace OceanSevenCalibration.DataSourceObjectModel
{
    public interface IDataSourceService
    {
        // Start the data source service
        void Connect(IDataSourceServiceNotify notifyObject);

        // Stop the data source service
        void Disconnect();
    }

    public interface IDataSourceServiceNotify
    {
        // Notification about connect to a data source
        void OnConnect(DataSourceBase dataSource, ERROR error);

        // Notification about disconnect from a data source
        void OnDisconnect(DataSourceBase dataSource);

        // Notification about the change of source data
        void OnChangeOfSourceData(DataSourceBase dataSource, Object sourceData, ERROR error);
    }
}
