/*
 * Lets an operator publish a new update for the application ID in settings. On load it checks
 * connectivity, reads the server's latest version and passes the server's notice file bytes to
 * BuildFileByArray with a local index.htm path; that file is then shown both rendered and as
 * editable source. The upload button checks the zip path and requires a version above the fetched
 * one, saves the edited HTML back to the same local file, then sends the zip and then the notice
 * file, stopping at the first result string that contains the error marker. _version and
 * _notifyFilePath are filled by initializeDisp and read by the upload and preview handlers, so
 * they only hold real values after a load that found a connection. After a full success the
 * display is reloaded, so the new version becomes the baseline.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MemoCommonUpdater.Lib;
using static MemoCommonUpdater.Svc.ServiceAccess;
using MemoCommonUpdater.UpdateProvider;

namespace MemoCommonUpdater
{
    public partial class UploaderForm : Form
    {
        public UploaderForm()
        {
            InitializeComponent();
        }

        private void UploaderForm_Load(object sender, EventArgs e)
        {
            this.initializeDisp();
        }

        /// <summary>
        /// _appID keys every service call and the local notice folder; _notifyFilePath stays empty
        /// until initializeDisp succeeds online, and the save, preview and upload paths all use it.
        /// </summary>
        string _appID = Properties.Settings.Default.AppID;
        string _notifyFilePath = string.Empty;
        bool _isDebugMode = Properties.Settings.Default.IsDebugMode;
        /// <summary>
        /// Runs on Load and again after a successful upload; when offline it warns and closes the
        /// form without setting _version or _notifyFilePath.
        /// </summary>
        private void initializeDisp()
        {
            this.ApplicationIDLabel.Text = "ApplicationID: " + _appID;

            NetConnectionChecker checker = new NetConnectionChecker();

            if(checker.IsConnectedToInternet())
            {
                // This value is the baseline for BeginUploadButton_Click, which refuses any
                // version not strictly greater; e.g. with 1.05 returned here, entering 1.05 is
                // refused and 1.06 passes.
                _version = MyWcfService.GetLatestUpdateVersion(_appID);

                CurrentVersionLabel.Text = string.Format("現在のバージョン：{0}", _version);


                // Builds StartupPath\NotyfyHtml\<appID>\index.htm, calling ConfirmDirctory on each
                // folder level before the file name is appended.
                string htmlDir = Path.Combine(Application.StartupPath, "NotyfyHtml");
                htmlDir.ConfirmDirctory();
                htmlDir = Path.Combine(htmlDir, _appID);
                htmlDir.ConfirmDirctory();
                htmlDir = Path.Combine(htmlDir, "index.htm");

                // The local file is rebuilt from the server's contents on every call, so editor
                // changes that were not uploaded are replaced whenever the display reloads.
                FileManageUtils.BuildFileByArray(MyWcfService.GetNotyfyFileBytes(_appID).Contents, htmlDir);

                _notifyFilePath = htmlDir;

                // Both the browser tab and the source editor are pointed at the same file, so
                // preview and edit stay in step.
                this.navigateNotifyFile(_notifyFilePath);
                this.displayNotifyFileSource(_notifyFilePath);
            }
            else
            {
                MessageBox.Show("インターネットに接続してください。", "インターネット接続確認", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                this.Close();
            }
        }

        private void navigateNotifyFile(string filePath)
        {
            string url = "file:///";
            url += filePath;
            url = url.Replace(@"\", "/");

            this.NotyfyPageBrowser.Navigate(url);
            this.NotyfyPageBrowser.Refresh();

        }

        private void displayNotifyFileSource(string filePath)
        {
            try
            {
                // Reads as UTF-8, the same encoding the save paths use, so an edit and save round
                // trip keeps the text unchanged.
                using (StreamReader sr = new StreamReader(filePath, System.Text.Encoding.GetEncoding("UTF-8")))
                {
                    this.NotifyHTML.Text = sr.ReadToEnd();
                }
            }
            catch
            {
                // Any read failure leaves the editor text as it was.
                ;
            }
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Stays 0.0 until initializeDisp fetches the server version.
        /// </summary>
        decimal _version = 0.0M;
        /// <summary>
        /// All three checks always run and any one of them sets the flag; quotes are removed only
        /// for the existence check, while the emptiness check uses the raw trimmed text.
        /// </summary>
        private void BeginUploadButton_Click(object sender, EventArgs e)
        {
            bool isParamError = false;
            if (this.ZipFilePath.Text.Trim().Length == 0) isParamError = true;
            if (!File.Exists(this.ZipFilePath.Text.Replace("\"", ""))) isParamError = true;
            if (this.VersionNumber.Text.ToDecimal() <= _version)
            {
                isParamError = true;
            }

            if (isParamError)
            {
                MessageBox.Show("入力内容を再度確認してください。");
                return;
            }

            // The edited HTML is written before any upload so that the notice file sent later
            // matches what is in the editor.
            File.WriteAllText(_notifyFilePath, NotifyHTML.Text, System.Text.Encoding.GetEncoding("UTF-8"));
            this.IndicatorLabel.Text = "ZIPファイルをアップロードしています...";
            // The returned string replaces the status text; the checks below detect failure only
            // by the "エラー：" marker, so any new failure message in the upload methods must contain
            // it.
            this.IndicatorLabel.Text = this.beginUpload(this.ZipFilePath.Text);

            // Returning here means the notice file is not sent when the zip step did not succeed.
            if(this.IndicatorLabel.Text.Contains("エラー："))
            {
                return;
            }

            this.IndicatorLabel.Text = "お知らせファイルをアップロードしています...";
            this.IndicatorLabel.Text = this.beginUpload_NotifyFile(this._notifyFilePath);

            if (this.IndicatorLabel.Text.Contains("エラー："))
            {
                return;
            }

            this.IndicatorLabel.Text = "処理完了!!!";
            MessageBox.Show("アップロードを正常に配置できました。");
            this.IndicatorLabel.Text = "";

            // Reloading fetches the newly set server version as the next baseline and rebuilds the
            // local notice file.
            this.initializeDisp();
        }

        /// <summary>
        /// Quotes are stripped so a path pasted with surrounding quotes still works; the zip is
        /// sent under its own file name, and the version, file name and memo are recorded only
        /// after SetFileBytes returns true.
        /// </summary>
        private string beginUpload(string zipFilePath)
        {
            try
            {
                // ファイルのパスに"が含まれる場合がある為、削除
                zipFilePath = zipFilePath.Replace("\"", "");

                if (File.Exists(zipFilePath))
                {
                    UpdateFilePackage pkg = new UpdateFilePackage();
                    pkg.FileName = Path.GetFileName(zipFilePath);
                    pkg.Contents = FileManageUtils.GetByteArrayFromFile(zipFilePath);
                    pkg.ExistsInServer = false;

                    bool isSuccessed = MyWcfService.SetFileBytes(_appID, pkg);

                    if (isSuccessed)
                    {
                        // Fileサイズが正常に保存出来た場合にバージョン番号を更新する
                        decimal v = VersionNumber.Text.ToDecimal();
                        MyWcfService.SetLatestUpdateVersion(_appID, v, pkg.FileName, UpdateMemo.Text);
                        return "アップデートをサーバーにセットしました。";
                    }
                    else
                    {
                        return "エラー：バージョン番号の更新に失敗しました。管理者まで連絡下さい。";
                    }
                }
                else
                {
                    return "エラー：指定されたZIPファイルが存在しません。";
                }
            }
            catch (Exception ex)
            {
                // The full exception is shown, then turned into an error-marked string so the
                // caller stops the sequence.
                MessageBox.Show(ex.ToString());
                return "エラー：処理を完了できませんでした。";
            }
        }

        private string beginUpload()
        {
            try
            {
                string dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.InternetCache);
                dir = Path.Combine(dir, "MemoCommonUpdater");
                dir = Path.Combine(dir, _appID);
                string appRootFolderPath = this.AppRootFolderPath.Text.Trim();
                string zipFileName = "uptmp.zip";
                string zipFilePath = Path.Combine(dir, zipFileName);

                if (Directory.Exists(appRootFolderPath))
                {
                    // Zipファイルを作る
                    using (Ionic.Zip.ZipFile zp = new Ionic.Zip.ZipFile(Encoding.GetEncoding("shift_jis")))
                    {
                        zp.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
                        zp.AddDirectory(appRootFolderPath, "");
                        zp.Save(zipFilePath);

                        if (this._isDebugMode) System.Diagnostics.Process.Start(dir);
                    }

                    // バージョンUPファイルのアップロード
                    string serverfileName = "update_" + _appID + DateTime.Now.ToString("yyyyMMdd") + ".zip";
                    UpdateFilePackage pkg = new UpdateFilePackage();
                    pkg.FileName = serverfileName;
                    pkg.Contents = FileManageUtils.GetByteArrayFromFile(zipFilePath);

                    bool isSuccessed = MyWcfService.SetFileBytes(_appID, pkg);

                    if(isSuccessed)
                    {
                        // Fileサイズが正常に保存出来た場合にバージョン番号を更新する
                        decimal v = VersionNumber.Text.ToDecimal();
                        MyWcfService.SetLatestUpdateVersion(_appID, v, zipFileName, UpdateMemo.Text);
                        
                    }
                }
                else
                {
                    return "指定されたフォルダが存在しません。";
                }


                return "ZIPファイルを作成し、アップロードしました。";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return "エラー：処理を完了できませんでした。";
            }

        }

        /// <summary>
        /// Follows the zip upload steps but calls SetNotifyFileBytes and records no version; the
        /// name sent is index.htm, since the path comes from initializeDisp.
        /// </summary>
        private string beginUpload_NotifyFile(string notifyFilePath)
        {
            try
            {
                // ファイルのパスに"が含まれる場合がある為、削除
                notifyFilePath = notifyFilePath.Replace("\"", "");

                if (File.Exists(notifyFilePath))
                {
                    UpdateFilePackage pkg = new UpdateFilePackage();
                    pkg.FileName = Path.GetFileName(notifyFilePath);
                    pkg.Contents = FileManageUtils.GetByteArrayFromFile(notifyFilePath);
                    pkg.ExistsInServer = false;

                    bool isSuccessed = MyWcfService.SetNotifyFileBytes(_appID, pkg);

                    if (isSuccessed)
                    {
                        return "お知らせファイルをアップロードしました";
                    }
                    else
                    {
                        return "エラー：お知らせファイルをアップロード出来ませんでした";
                    }
                }
                else
                {
                    return "エラー：指定されたお知らせファイルが存在しません。";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return "エラー：処理を完了できませんでした。";
            }
        }

        /// <summary>
        /// Saves the editor text, reloads the preview from the saved file and switches to the third
        /// tab, where the browser control sits.
        /// </summary>
        private void ViewNotify_Click(object sender, EventArgs e)
        {
            this.saveNotifyFile();
            this.navigateNotifyFile(_notifyFilePath);

            this.MyTabs.SelectedIndex = 2;
        }

        /// <summary>
        /// Any write error is turned into a false result instead of an exception.
        /// </summary>
        private bool saveNotifyFile()
        {
            try
            {
                File.WriteAllText(_notifyFilePath, NotifyHTML.Text, System.Text.Encoding.GetEncoding("UTF-8"));
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void IndicatorLabel_Click(object sender, EventArgs e)
        {

        }

        private void FolderBrowserButton_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();

            // フォルダを選択するダイアログのタイトルバーに表示する説明テキスト
            fbd.Description = "フォルダを指定してください。";

            // 初期選択するフォルダのパスを設定する
            fbd.RootFolder = System.Environment.SpecialFolder.Desktop;

            fbd.SelectedPath = @"C:\Windows";

            // ダイアログを表示する
            if (fbd.ShowDialog(this) == DialogResult.OK)
            {
                // 選択されたフォルダを取得する
                ZipFilePath.Text = fbd.SelectedPath;
            }
        }

        /// <summary>
        /// The designer makes the form TopMost so it opens in front; once shown, TopMost is cleared
        /// and Activate keeps focus here without pinning the window above others.
        /// </summary>
        private void UploaderForm_Shown(object sender, EventArgs e)
        {
            this.TopMost = false;
            this.Activate();
        }

        /// <summary>
        /// Opens the help form without blocking, owned by this form.
        /// </summary>
        private void ShowHowCreateZip_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            HowCreateZipFileForm f = new HowCreateZipFileForm();
            f.Show(this);
        }
    }
}
