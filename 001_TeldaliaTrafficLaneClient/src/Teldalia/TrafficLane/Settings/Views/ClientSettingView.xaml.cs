/*
 * Binds the window to an editable ClientSetting taken from the application settings. On OK it
 * stores that object back, saves the settings and closes the dialog with a true result.
 */
using System.Windows;
using Teldalia.TrafficLane.Settings.Models;

namespace Teldalia.TrafficLane.Settings.Views
{
    /// <summary>
    /// クライアントの設定画面です。設定の複製を編集し、OK のときだけ保存します（キャンセルでは破棄します）。
    /// </summary>
    public partial class ClientSettingView : Window
    {
        /// <summary>
        /// 編集中の設定
        /// </summary>
        private readonly ClientSetting editingSetting;

        public ClientSettingView()
        {
            InitializeComponent();

            // If no setting has been saved yet, the view edits a new default ClientSetting instead
            // of failing on null.
            editingSetting = Properties.Settings.Default.ClientSetting?.Clone() ?? new ClientSetting();
            DataContext = editingSetting;
        }

        private void ButtonOkClick(object sender, RoutedEventArgs e)
        {
            // 入力中のテキストボックスの値を確定させる
            buttonOk.Focus();

            Properties.Settings.Default.ClientSetting = editingSetting;
            Properties.Settings.Default.Save();
            DialogResult = true;
        }
    }
}
