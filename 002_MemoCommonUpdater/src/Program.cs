using System;
using System.Windows.Forms;
using MemoCommonUpdater.Svc;

namespace MemoCommonUpdater
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The form calls the WCF service synchronously on the UI thread. Under Mono a WinForms
            // synchronization context on that thread can receive the call's own completion and then
            // wait for it forever; without one the calls complete.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            // The shared client takes the ServiceURL setting before the form reads from the server.
            ServiceAccess.InitializeWcfService();
            Application.Run(new UploaderForm());
        }
    }
}
