using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.Policy;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

using System.Windows.Threading;
using Teldalia.TrafficLane.Client.Main.ViewModel;
using Teldalia.TrafficLane.Client.Platform.Helper;
using Application = System.Windows.Application;
using NLog;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace Teldalia.TrafficLane.Client
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        #region static extern

        /// <summary>
        /// キーが押下されているか調べる
        /// </summary>
        /// <param name="vKey">仮想キーコード</param>
        /// <returns>キー押下状態</returns>
        [DllImport("user32.dll")]
        private static extern ushort GetAsyncKeyState(int vKey);

        #endregion

        /// <summary>キー押下フラグ</summary>
        private const ushort KeyDownMask = 0x8000;

        /// <summary>シフトキー仮想キーコード</summary>
        private const int Shift = 0x10;

        /// <summary>F1キー仮想キーコード</summary>
        private const int F1 = 0x70;

        /// <summary>
        /// 起動時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            DispatcherUnhandledException += AppDispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerUnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;

            // シフトキー＋F1キーの押下をチェック
            ushort keyState0 = GetAsyncKeyState(Shift);
            // The high bit of each result, tested with KeyDownMask, is set only while that key is
            // down at the moment of the call. Both Shift and F1 must be held to skip the licence
            // check.
            ushort keyState1 = GetAsyncKeyState(F1);
            // どちらかのキーの押下が確認できなかったらライセンスをチェック
            if ((keyState0 & KeyDownMask) == 0 || (keyState1 & KeyDownMask) == 0)
            {
                // A missing key gives null and a missing value gives the default 0. A value of any
                // type other than a boxed int fails the as-cast and also gives null. All of these
                // count as unlicensed, and only the integer 1 passes.
                int? lic = Registry.GetValue(@"HKEY_CURRENT_USER\Software\RoadViewer", "lic", 0) as int?;
                if ((lic ?? 0) != 1)
                {
                    System.Windows.MessageBox.Show("RoadViewerライセンスがありません。\r\nライセンスをRoadViewer(地図アプリケーション)より設定してください。",
                        "ライセンス認証エラー", MessageBoxButton.OK, MessageBoxImage.Hand);
                    // Exit code 1 marks the failed licence check.
                    Application.Current.Shutdown(1);
                    return;
                }
            }

            // Order: settings are initialised first, then pending batch work is checked, and only
            // then are the view model and window created.
            Platform.Helper.SettingHelper.Initialize();
            Teldalia.TrafficLane.Batch.Batch.CheckBatchProcessing();

            Client.Main.ViewModel.MainViewModel mainViewModel = new MainViewModel();
            // There is no StartupUri, so the window is built here. This lets the view model be
            // attached and the window maximised before it is first shown.
            MainWindow mainWindow = new MainWindow
            {
                DataContext = mainViewModel,
                WindowState = WindowState.Maximized,
            };

            mainWindow.Show();
        }

        private void CurrentDomainFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Handles the DispatcherUnhandledException event of the App control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Threading.DispatcherUnhandledExceptionEventArgs"/> instance containing the event data.</param>
        private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Yes marks the exception handled and keeps the application running. No leaves it
            // unhandled, and WPF then terminates the process.
            MessageBoxResult result = System.Windows.MessageBox.Show(GetInteractiveExceptionText(e.Exception), "DispatcherUnhandledException", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            e.Handled = result == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Handles the UnobservedTaskException event of the TaskScheduler control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Threading.Tasks.UnobservedTaskExceptionEventArgs"/> instance containing the event data.</param>
        private void TaskSchedulerUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // The task's exception is an AggregateException, and only its first inner exception is
            // shown. Yes marks it observed; No leaves it unobserved.
            MessageBoxResult result = System.Windows.MessageBox.Show(GetInteractiveExceptionText(e.Exception.InnerException), "UnobservedTaskException", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (result == MessageBoxResult.Yes)
                e.SetObserved();
        }

        /// <summary>
        /// Handles the UnhandledException event of the CurrentDomain control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.UnhandledExceptionEventArgs"/> instance containing the event data.</param>
        private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not derive from Exception, and in that case only its string
            // form is shown. This event cannot cancel termination, so only OK is offered.
            if (!(e.ExceptionObject is Exception exception))
                System.Windows.MessageBox.Show($@"Unknown exception: {e.ExceptionObject.ToString()}");
            else
                System.Windows.MessageBox.Show(GetExceptionText(exception), "UnhandledException", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Gets the exception text.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        private string GetExceptionText(Exception exception)
        {
            // Layout: a header line, a blank line, then "Message:" with the message, a blank line,
            // then "StackTrace:" with the trace. There is no trailing newline.
            StringBuilder builder = new StringBuilder($"Unhandled exception at {exception.TargetSite.Name}");
            builder.AppendLine();
            builder.AppendLine();

            builder.AppendLine("Message:");
            builder.AppendLine(exception.Message);
            builder.AppendLine();

            builder.AppendLine("StackTrace:");
            builder.Append(exception.StackTrace);
            return builder.ToString();
        }

        /// <summary>
        /// Gets the interactive exception text.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        private string GetInteractiveExceptionText(Exception exception)
        {
            StringBuilder builder = new StringBuilder(GetExceptionText(exception));
            builder.AppendLine();
            builder.AppendLine();
            // This text matches the YesNo buttons used by both callers.
            builder.Append("Yes: Continue, No: Abort");
            return builder.ToString();
        }
    }
}
