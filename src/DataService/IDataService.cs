/*
 * Declares the contract between a data service and its subscriber. The subscriber hands a notify
 * object to Subscribe. Results of subscribing, connecting and disconnecting, and incoming data,
 * then come back through IDataServiceNotify callbacks, with an ERROR code on those that can fail.
 */
using System;
using System.Linq;
using OceanSevenCalibration.DataSourceObjectModel;
using OceanSevenCalibration.Errors;

namespace OceanSevenCalibration.DataService
{
    public interface IDataService
    {
        void Subscribe(IDataServiceNotify notifyObject);

        void Unsubscribe();

        void Connect(DataSourceBase dataSource);

        void Disconnect();
    }

    public interface IDataServiceNotify
    {
        // OnSubscribe to notification
        void OnSubscribe(ERROR error);

        // OnUnsubscribe to notification
        void OnUnsubscribe();

        // OnConnect to notification about connect to a data source
        void OnConnect(DataSourceBase dataSource, ERROR error);

        // OnDisconnect from notification about disconnect from a data source
        void OnDisconnect(DataSourceBase dataSource);

        // OnChangeOfSourceData for notification about the change of source data
        void OnChangeOfSourceData(DataSourceBase dataSource, Object sourceData, ERROR error);
    }
}
