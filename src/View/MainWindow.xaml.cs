/*
 * Creates the view model as the window's data context when the window is built, and disposes it
 * when the window closes.
 */
using OceanSevenCalibration.ViewModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OceanSevenCalibration.View
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    #region - Constructors -
    public MainWindow()
    {
      InitializeComponent();

      this.DataContext = new ViewModelMain();
    }
    #endregion

    #region - Window Closing -
    private void Window_Closing(object sender, CancelEventArgs e)
    {
      // The as cast yields null if DataContext has been replaced by another type, and then Dispose
      // is skipped.
      if ((this.DataContext as ViewModelMain) != null)
        (this.DataContext as ViewModelMain).Dispose();
    }
    #endregion

    private void Connect_Click(object sender, RoutedEventArgs e)
    {
      if ((this.DataContext as ViewModelMain) != null)
        (this.DataContext as ViewModelMain).ConnectCommand.Execute(null);
    }

    private void CommPortCollection_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if ((this.DataContext as ViewModelMain) != null)
        (this.DataContext as ViewModelMain).PreviewMouseLeftButtonDownCommand.Execute(null);
    }
  }
}
