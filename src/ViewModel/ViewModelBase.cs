/*
 * Base for view models. It raises INotifyPropertyChanged and holds a CloseWindowFlag whose every
 * change is announced, so anything bound to it hears each close request.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace OceanSevenCalibration.ViewModel
{
  /// <summary>
  /// ViewModel Base
  /// </summary>
  public class ViewModelBase : INotifyPropertyChanged
  {
    #region - CloseWindow -
    private Nullable<bool> _CloseWindowFlag;
    public Nullable<bool> CloseWindowFlag
    {
      get
      {
        return _CloseWindowFlag;
      }
      set
      {
        _CloseWindowFlag = value;
        RaisePropertyChanged("CloseWindowFlag");
      }
    }

    public virtual void CloseWindow(Nullable<bool> result = true)
    {
      // Queued on the application dispatcher at Background priority, so it can be called from any
      // thread and runs after work of higher priority. The flag goes from null to true and then
      // alternates, so every call is a real change.
      Application.Current.Dispatcher.BeginInvoke(
          DispatcherPriority.Background,
          new Action(() => { CloseWindowFlag = CloseWindowFlag == null ? true : !CloseWindowFlag; }));
    }
    #endregion

    #region - INotifyPropertyChange -
    internal void RaisePropertyChanged(string prop)
    {
      // With no listeners attached the event is null and nothing is raised.
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(prop));
      }
    }
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion
  }
}
