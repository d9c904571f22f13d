/*
 * Starts the Windows Forms app: it turns on visual styles, sets GDI text rendering as the default,
 * then runs frmMain until that form closes.
 */
using System;
using System.Windows.Forms;

namespace RateOfExfoliation {
    static class Program {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
