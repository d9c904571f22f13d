/*
 * Runs an external AI program as a child process and exchanges data with it through files. The
 * constructor resolves the starter path, the executable path relative to the starter's folder, and
 * a per-module work folder from application settings. RunAsync writes the request dictionary as
 * JSON into that folder and starts the starter with the executable, request, result and settings
 * paths as arguments. While the process runs, it polls Setting_AI for progress into the shared
 * frmProgress.PrgInfo and kills the process on cancellation, then reads the result JSON back. The
 * two static properties build a new instance on every access.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Teldalia.TrafficLane.AI;

namespace Teldalia.TrafficLane.Client.Main.Model
{
    /// <summary>
    /// 設定 (AI*Path) で指定された外部の AI モジュールです。
    /// 依頼を <see cref="RequestJson"/> のファイルで渡し、モジュールを別プロセスで実行して、<see cref="ResultJson"/> のファイルを読み戻します。
    /// </summary>
    public class AIModule
    {
        /// <summary>
        /// Fixed names mean each run of a module reuses and overwrites the same two files inside
        /// that module's own work folder.
        /// </summary>
        private const string RequestFileName = "request.json";
        private const string ResultFileName = "result.json";
        private const string SettingFileName = "Setting_AI.xml";

        /// <summary>
        /// AI 道路領域抽出モジュール（依頼: 写真ごとにその写真のパス、結果: 道路領域のマスク画像のパス）
        /// </summary>
        public static AIModule RoadArea => new AIModule(Properties.Settings.Default.AIRoadAreaStarterPath, Properties.Settings.Default.AIRoadAreaExePath, "RoadArea");

        /// <summary>
        /// AI 評価モジュール（依頼: 写真ごとに区画線の切り出し画像のパス、結果: 評価 0～3）
        /// </summary>
        public static AIModule Evaluation => new AIModule(Properties.Settings.Default.AIEvaluationStarterPath, Properties.Settings.Default.AIEvaluationExePath, "Evaluation");

        /// <param name="starterPath">起動プログラムのパス（AIModuleRootPath からの相対パス）</param>
        /// <param name="exePath">モジュール本体のパス（起動プログラムのフォルダからの相対パス）</param>
        /// <param name="workFolderName">AIWorkFolderPath の中の作業フォルダ名</param>
        private AIModule(string starterPath, string exePath, string workFolderName)
        {
            // Only the starter is rooted at AIModuleRootPath. ExePath stays relative and is
            // resolved against the starter's folder, both in IsInstalled and through the process
            // WorkingDirectory.
            this.StarterPath = Path.Combine(Properties.Settings.Default.AIModuleRootPath, starterPath);
            this.ExePath = exePath;
            this.WorkFolder = Path.Combine(Properties.Settings.Default.AIWorkFolderPath, workFolderName);
        }

        private string StarterPath { get; }

        private string ExePath { get; }

        public string WorkFolder { get; }

        /// <summary>
        /// 起動プログラムとモジュール本体がインストールされているか
        /// </summary>
        public bool IsInstalled => File.Exists(this.StarterPath) && File.Exists(Path.Combine(Path.GetDirectoryName(this.StarterPath), this.ExePath));

        /// <summary>
        /// モジュールを実行します。実行中は進捗画面を表示し、その「キャンセル」またはバッチの中断でプロセスを止めます。
        /// </summary>
        /// <param name="title">進捗画面に表示する処理名</param>
        /// <param name="request">写真のファイル名ごとの依頼</param>
        /// <returns>依頼の FileName ごとの結果。キャンセルされたか失敗したときは null</returns>
        public async Task<Dictionary<string, ResultJson>> RunAsync(string title, Dictionary<string, List<RequestJson>> request)
        {
            Directory.CreateDirectory(this.WorkFolder);
            var requestFilePath = Path.Combine(this.WorkFolder, RequestFileName);
            var resultFilePath = Path.Combine(this.WorkFolder, ResultFileName);
            // Deleting the previous result first means a result file that exists after the run can
            // only come from this run, and the success check relies on that. The folder was just
            // created, so the delete has a directory to work in.
            File.Delete(resultFilePath);
            using (var stream = File.Create(requestFilePath))
            {
                RequestJson.SerializerDic.WriteObject(stream, request);
            }

            // モジュールは Setting_AI.xml の UseGPU / ConsoleMode を読み、進捗 (0～1000) を Progress に書きます。
            Setting_AI.SetProgress("0");
            var settingFilePath = Path.Combine(System.Windows.Forms.Application.StartupPath, SettingFileName);
            // Each path is quoted so that paths containing spaces still reach the module as single
            // arguments.
            var startInfo = new ProcessStartInfo(this.StarterPath, $"\"{this.ExePath}\" \"{requestFilePath}\" \"{resultFilePath}\" \"{settingFilePath}\"")
            {
                WorkingDirectory = Path.GetDirectoryName(this.StarterPath),
                UseShellExecute = false,
                CreateNoWindow = Setting_AI.GetConsoleMode() == "0",
            };

            // PrgInfo is shared state that frmProgress reads. It is reset before the form is shown
            // so the form never displays values from an earlier run.
            var progressInfo = frmProgress.PrgInfo;
            progressInfo.Init(true);
            progressInfo.StepMessage = title;
            progressInfo.IsWorking = true;
            progressInfo.StWatch.Restart();
            var form = new frmProgress();
            form.Show();
            try
            {
                // If the process cannot be started, the exception propagates, and the finally
                // block still closes the progress form.
                using (var process = Process.Start(startInfo))
                {
                    // The wait runs on a pool thread so the UI thread stays free to draw
                    // frmProgress and to handle its Cancel button.
                    var isFinished = await Task.Run(() =>
                    {
                        // WaitForExit(200) returns true once the process has exited, so
                        // cancellation and progress are checked about five times a second.
                        while (!process.WaitForExit(200))
                        {
                            if (progressInfo.IsCancelled || Batch.Batch.IsCancelRun)
                            {
                                process.Kill();
                                return false;
                            }

                            try
                            {
                                Setting_AI.Load();
                                // The module reports progress in the range 0 to 1000. A value that
                                // is not a number is shown as 0 instead of failing the run.
                                progressInfo.Step1000 = int.TryParse(Setting_AI.GetProgress(), out var step) ? step : 0;
                            }
                            catch (System.Exception)
                            {
                                // モジュールが書き込んでいる最中は読めないので、次の確認で読み直します。
                            }
                        }

                        return process.ExitCode == 0;
                    });

                    // Success needs both a zero exit code and a result file. A killed process
                    // returns false before its exit code is read.
                    progressInfo.IsSuccess = isFinished && File.Exists(resultFilePath);
                    if (!progressInfo.IsSuccess)
                    {
                        return null;
                    }
                }

                using (var stream = File.OpenRead(resultFilePath))
                {
                    // Callers look entries up by the FileName values they put into the request.
                    return (Dictionary<string, ResultJson>)ResultJson.SerializerDic.ReadObject(stream);
                }
            }
            finally
            {
                // This runs on success, on a null return and on an exception alike, so the
                // progress form never stays open.
                progressInfo.IsWorking = false;
                form.Close();
            }
        }
    }
}
