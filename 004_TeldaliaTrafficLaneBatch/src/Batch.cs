/*
 * Holds process-wide batch state in static fields of Batch, and decides at type initialization
 * from the command line whether the program runs in batch mode. It also offers a folder picker and
 * image-file listing helpers, and FolderTreeControl calls GetPhotoFiles to classify folders. The
 * progress fields are plain statics with no locking: ViewUnitStatus and other code write them, and
 * whatever displays progress reads them.
 */
using System;
using System.Collections.Generic;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.IO;
using System.Windows.Forms;

namespace Teldalia.TrafficLane.Batch
{
    // 処理終了メッセージイベントデータ
    public class EndMainBatchEventArgs : EventArgs
    {
        public EndMainBatchEventArgs()
        {
        }
    }

    // リクエストデータイベントデータ
    public class RequestInfEventArgs : EventArgs
    {
        public Boolean CanAIRoadArea = false;       // AI道路エリア利用可否フラグ(true=可、false=不可)
        public int CheckStatus = -1;                // 呼出元の診断状況（-1：未取得、0以上：呼出元の CheckStatus の値）
    }

    // バッチ動作イベントデータ
    public class BatchActionEventArgs : EventArgs
    {
        public List<FolderVDTO> TargetItems;   // バッチ処理を実施する対象フォルダのリスト
        public bool IsAIRoadArea;           // AI道路エリア利用可否フラグ(true=可、false=不可)
    }

    public class Batch
    {
        // コマンドライン引き数
        public static string[] Commands = null;
       
        // メインフォーム
        public static frmBatch FBatch = null;

        // 処理対象数
        public static int RunningTargetCount = 0;

        // 処理中の対象配列インデックス
        public static int RunningTargetIndex = 0;

        // 処理中の対象配列　備考
        public static string RunningTargetComment = "";

        // 一括処理中フラグ
        public static bool IsRunning = false;

        // 処理キャンセル
        public static bool IsCancelRun = false;

        // 一括記録更新のために準備しているか
        public static bool IsLoadingUnit = false;

        // 一括記録更新中
        public static bool IsRunningUnit = false;

        // 一括記録更新実施状況　単位 (0.0～1.0)
        public static double RunningUnitValue = 0.0;

        // 一括記録更新中　備考
        public static string RunningUnitComment = "";

        // 画面表示する必要性があるか
        public static bool IsViewUpdate = false;

        // 分割画像一覧画面表示する必要性があるか
        public static bool IsViewUpdateDetail = false;

        // バッチ処理対象を　実行しているindex
        public static int UpdateDetailIndex = -1;

        // 一括処理機能利用可否
        private static bool _IsBatchProcessing = false;

        // 一括処理機能利用可否
        public static bool IsBatchProcessing
        {
            get
            {
                return _IsBatchProcessing;
            }
            set
            {
                _IsBatchProcessing = value;
            }
        }

        /// <summary>
        /// Runs once, before the first use of any static member of Batch, so Commands and the batch
        /// flag are set before CheckBatchProcessing or IsBatchProcessing is read. Commands[0] is
        /// the program path, so only the first real argument counts, matched case-insensitively:
        /// "app.exe /b" sets batch mode, while "app.exe x /B" does not.
        /// </summary>
        static Batch()
        {
            Commands = Environment.GetCommandLineArgs();  
            _IsBatchProcessing = Commands.Length > 1 && Commands[1].ToUpper() == "/B";
            
        }

        /// <summary>
        /// Each call in batch mode creates and shows another frmBatch; with batch mode off it only
        /// returns false.
        /// </summary>
        public static bool CheckBatchProcessing()
        {
            if (_IsBatchProcessing)
            {
                FBatch = new frmBatch();
                FBatch.Show();
                
            }
            return _IsBatchProcessing;
        }
        /// <summary>
        /// Returns the chosen folder, or an empty string when the modal dialog closes without OK.
        /// The start folder is applied only when path names an existing directory, so a null, empty
        /// or stale path opens the dialog at its own default.
        /// </summary>
        public static string SelectFolder(string path)
        {
            using (CommonOpenFileDialog dlg = new CommonOpenFileDialog("フォルダー選択"))
            {
                dlg.IsFolderPicker = true;

                if (path != null && path != "" && Directory.Exists(path))
                {
                    dlg.InitialDirectory = path;
                }

                CommonFileDialogResult result = dlg.ShowDialog();
                if (result == CommonFileDialogResult.Ok)
                {
                    return dlg.FileName;
                }
            }
            return "";
        }


        /// <summary>
        /// The result is grouped by pattern in filter order, not sorted, and a file matching two
        /// patterns would be listed twice. Only path itself is searched, not its subfolders, and a
        /// missing directory makes Directory.GetFiles throw.
        /// </summary>
        public static List<string> GetFiles(string path, string[] filter)
        {
            List<string> retList = new List<string>();
            foreach (string ext in filter)
            {
                foreach (string fl in Directory.GetFiles(path, ext))
                {
                    retList.Add(fl);
                }
            }
            return retList;
        }

        public static List<string> GetPhotoFiles(string path)
        {
            List<string> fileList = GetFiles(path, new string[] { "*.jpeg", "*.jpg", "*.png", "*.ping", "*.bmp" });
            // Matches are collected first and removed afterward, because removing from fileList
            // inside its own foreach would throw. The test looks at the whole lowercased path, so
            // a folder whose path contains "template" yields no files at all.
            List<string> removeList = new List<string>();
            foreach (string fl in fileList)
            {
                if (fl.ToLower().IndexOf("template") > -1)
                {
                    removeList.Add(fl);
                }
            }
            foreach (string fl in removeList)
            {
                fileList.Remove(fl);
            }
            return fileList;
        }


        /// <summary>
        /// Stores both values as given, without clamping value to the 0.0-1.0 range noted on
        /// RunningUnitValue.
        /// </summary>
        public static void ViewUnitStatus(double value, string comment)
        {
            RunningUnitValue = value;
            RunningUnitComment = comment;
        }

    }
}
