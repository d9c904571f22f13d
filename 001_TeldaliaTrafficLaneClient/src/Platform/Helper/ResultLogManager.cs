/*
 * Writes the result log lines to the file at LogFilePath. Any existing file is first copied into a
 * backup subfolder beside it under a timestamped name. LogFilePath must be set before the call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Teldalia.TrafficLane.Client.Platform.Helper
{
    /// <summary>
    /// 診断結果のログ (Result.csv) を書き出します。
    /// </summary>
    public static class ResultLogManager
    {
        /// <summary>
        /// 前のログを残すフォルダ名（結果フォルダの中）
        /// </summary>
        private const string BackupFolderName = "backup";

        /// <summary>
        /// 書き出し先の Result.csv です。診断の実行後と、診断結果一覧を開く前に、その結果フォルダのものを設定します。
        /// </summary>
        public static string LogFilePath { get; set; }

        /// <summary>
        /// ログの行を <see cref="LogFilePath"/> に書き出します。
        /// 前のファイルがあれば、結果フォルダの backup フォルダに日時付きの名前で残します。
        /// </summary>
        /// <param name="lines">ログの行（見出し行を含む）</param>
        public static void DoOutResultBackupData(IEnumerable<string> lines)
        {
            if (File.Exists(LogFilePath))
            {
                var backupFolder = Path.Combine(Path.GetDirectoryName(LogFilePath), BackupFolderName);
                Directory.CreateDirectory(backupFolder);

                // 例: Result.csv → backup\Result_20240101123456.csv
                var backupFileName = $"{Path.GetFileNameWithoutExtension(LogFilePath)}_{DateTime.Now:yyyyMMddHHmmss}{Path.GetExtension(LogFilePath)}";
                // Overwrite is true, so two writes within the same second keep only the later
                // backup instead of throwing.
                File.Copy(LogFilePath, Path.Combine(backupFolder, backupFileName), true);
            }

            // 区画線が一本も見つからず結果画像が無いときは、結果フォルダがまだ無い
            Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
            // Replaces the whole file. The true argument makes the encoding write a UTF-8
            // byte-order mark at the start.
            File.WriteAllLines(LogFilePath, lines, new UTF8Encoding(true));
        }
    }
}
