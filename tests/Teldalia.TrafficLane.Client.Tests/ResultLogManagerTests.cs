/*
 * Calls ResultLogManager.DoOutResultBackupData twice in a temporary "R1 診断結果" folder. The first
 * call writes Result.csv and makes no backup folder. The second rewrites it and keeps the earlier
 * lines in one backup file. LogFilePath is static, so it is pointed at this folder first.
 */
using System.IO;
using System.Linq;
using System.Text;
using Teldalia.TrafficLane.Client.Platform.Helper;
using Xunit;

namespace Teldalia.TrafficLane.Client.Tests
{
    public class ResultLogManagerTests
    {
        /// <summary>
        /// 修正後のログが Result.csv に書き戻され、前の Result.csv が backup フォルダに残ること。
        /// </summary>
        [Fact]
        public void DoOutResultBackupData_RewritesLogAndKeepsPreviousAsBackup()
        {
            // The random parent folder is what the finally block deletes, removing the result
            // folder with it.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "R1 診断結果");
            Directory.CreateDirectory(folder);
            try
            {
                ResultLogManager.LogFilePath = Path.Combine(folder, "Result.csv");
                var before = new[] { "日時,画像ファイル名,評価", "2024/01/01 10:00:00,a.jpg,3" };
                var after = new[] { "日時,画像ファイル名,評価", "2024/01/01 10:00:00,a.jpg,1" };

                ResultLogManager.DoOutResultBackupData(before);
                // With no earlier Result.csv there is nothing to back up, so no backup folder
                // appears.
                Assert.False(Directory.Exists(Path.Combine(folder, "backup")));

                ResultLogManager.DoOutResultBackupData(after);

                Assert.Equal(after, File.ReadAllLines(ResultLogManager.LogFilePath, Encoding.UTF8));
                // Single fails unless the second call left exactly one backup file.
                var backup = Directory.GetFiles(Path.Combine(folder, "backup")).Single();
                Assert.StartsWith("Result_", Path.GetFileName(backup));
                Assert.Equal(before, File.ReadAllLines(backup, Encoding.UTF8));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(folder), true);
            }
        }
    }
}
