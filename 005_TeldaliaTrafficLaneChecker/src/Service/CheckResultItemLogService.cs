using CsvHelper;
using OpenCvSharp;
using Teldalia.TrafficLane.Checker.Extension;
using Teldalia.TrafficLane.Checker.Model;
using Teldalia.TrafficLane.Checker.Model.Enum;
using Teldalia.TrafficLane.Checker.PseudoDatabase;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Teldalia.TrafficLane.Checker.Service
{
    /// <summary>
    /// 診断結果のログ (Result.csv): one CSV line per item under a header of
    /// <see cref="CheckResultItemLog"/>'s property names, and a run read back from such a file.
    /// </summary>
    public class CheckResultItemLogService
    {
        private const string DateTimeFormat = "yyyy/MM/dd HH:mm:ss";

        public IEnumerable<string> Get(CheckResultItemLogStringsRequest request)
        {
            var checkResult = new SelectBuilder<CheckResult>(request.CheckResultId).ExecuteSingle();
            var items = new SelectBuilder<CheckResultItem>().Where(x => x.CheckResultId == request.CheckResultId).Execute();

            var lines = new List<string> { ToLine(csv => csv.WriteHeader<CheckResultItemLog>()) };
            lines.AddRange(items.Select(item => ToLine(csv => csv.WriteRecord(ToLog(checkResult, item)))));
            return lines;
        }

        /// <summary>
        /// Creates a new run from a log file and returns its id. Images are looked up by file name:
        /// the photo in ソースフォルダ, the result image beside the log file.
        /// </summary>
        public CheckResultItemFromLogResponse Post(CheckResultItemFromLogRequest request)
        {
            List<CheckResultItemLog> logs;
            using (var csv = new CsvReader(new StreamReader(request.LogFilePath), CultureInfo.InvariantCulture))
            {
                SetFormats(csv.Context);
                logs = csv.GetRecords<CheckResultItemLog>().ToList();
            }

            var checkResultId = new InsertBuilder<CheckResult>(new CheckResultCreateRequest
            {
                StartDateTime = logs.Select(x => x.日時).DefaultIfEmpty(File.GetLastWriteTime(request.LogFilePath)).Min(),
                SourceFolder = logs.FirstOrDefault()?.ソースフォルダ,
            }).Execute().Id;

            var logFolder = Path.GetDirectoryName(Path.GetFullPath(request.LogFilePath));
            foreach (var log in logs)
            {
                var id = new InsertBuilder<CheckResultItem>(new
                {
                    CheckResultId = checkResultId,
                    MatchedRectangle = (Rect?)new Rect(log.X座標, log.Y座標, log.幅, log.高さ),
                    Rate = log.剥離率,
                    MinValue = log.最小値_マッチ率,
                    MaxValue = log.最大値_マッチ率,
                    Position = new LinePosition?[] { LinePosition.Left, LinePosition.Right }.FirstOrDefault(x => log.左右 != null && x.Format() == log.左右),
                    Color = new LineColor?[] { LineColor.White, LineColor.Orange }.FirstOrDefault(x => log.色 != null && x.Format() == log.色),
                    HasBeenChecked = log.チェック済 ?? false,
                    Rank_AI_Sub = log.SUB評価,
                    IsToDelete = log.削除対象 ?? false,
                    Latitude = log.緯度,
                    Longitude = log.経度,
                }).Execute().Id;

                // Images and criterion are set on the stored item only when the log names them.
                if (!string.IsNullOrEmpty(log.画像ファイル名))
                {
                    SetImages(new SelectBuilder<CheckResultItem>(id).ExecuteSingle(), log, logFolder);
                }
                if (log.評価 != null)
                {
                    SetCriterion(new SelectBuilder<CheckResultItem>(id).ExecuteSingle(), log);
                }
            }

            return new CheckResultItemFromLogResponse { CheckResultId = checkResultId };
        }

        private static CheckResultItemLog ToLog(CheckResult checkResult, CheckResultItem item)
        {
            var rectangle = item.MatchedRectangle ?? default;
            var log = new CheckResultItemLog
            {
                日時 = checkResult?.StartDateTime ?? default,
                X座標 = rectangle.X,
                Y座標 = rectangle.Y,
                幅 = rectangle.Width,
                高さ = rectangle.Height,
                剥離率 = item.Rate,
                最小値_マッチ率 = item.MinValue,
                最大値_マッチ率 = item.MaxValue,
                左右 = item.Position == null ? null : item.Position.Format(),
                色 = item.Color == null ? null : item.Color.Format(),
                ソースフォルダ = checkResult?.SourceFolder,
                チェック済 = item.HasBeenChecked,
                SUB評価 = item.Rank_AI_Sub,
                削除対象 = item.IsToDelete,
                緯度 = item.Latitude,
                経度 = item.Longitude,
            };
            if (item.ResultImage != null)
            {
                SetImageColumns(log, item.ResultImage);
            }
            if (item.LatestCriterion != null || item.TemplateMatchingCriterion != null)
            {
                SetCriterionColumns(log, item);
            }
            return log;
        }

        /// <summary>
        /// The photo's date taken, or the run's start when the photo has none.
        /// </summary>
        private static void SetImageColumns(CheckResultItemLog log, TrafficLaneImage image)
        {
            log.日時 = image.DateTaken ?? log.日時;
            log.画像ファイル名 = image.FileName;
        }

        private static void SetCriterionColumns(CheckResultItemLog log, CheckResultItem item)
        {
            var criterion = item.LatestCriterion;
            log.平均_剥離率 = criterion?.AverageRate;
            log.標準偏差_剥離率 = criterion?.PopulationStandardDeviationRate;
            log.平均_マッチ率 = item.TemplateMatchingCriterion?.AverageMaxValue;
            log.標準偏差_マッチ率 = item.TemplateMatchingCriterion?.PopulationStandardDeviationMaxValue;
            var metadata = criterion?.Metadata;
            if (metadata == null)
            {
                return;
            }
            // The metadata belongs to the thread that made it (the client's UI thread), and this
            // service may run on a pool thread.
            Action read = () => { log.評価 = metadata.Rating; log.コメント = metadata.Comment; };
            if (metadata.CheckAccess()) { read(); } else { metadata.Dispatcher.Invoke(read); }
        }

        private static void SetImages(CheckResultItem item, CheckResultItemLog log, string logFolder)
        {
            item.SearchImage = new TrafficLaneImage(Path.Combine(log.ソースフォルダ ?? logFolder, log.画像ファイル名));
            item.ResultImage = new TrafficLaneImage(Path.Combine(logFolder, log.画像ファイル名));
        }

        /// <summary>
        /// Only the rating and comment are in the log; the client rebuilds the criterion from the
        /// rating when its Display is empty.
        /// </summary>
        private static void SetCriterion(CheckResultItem item, CheckResultItemLog log)
        {
            item.CalculateExfoliationCriterion = new CalculateExfoliationCriterion
            {
                Metadata = new BitmapMetadata("jpg") { Rating = log.評価.Value, Comment = log.コメント },
            };
        }

        /// <summary>
        /// One CSV line, written by CsvHelper with its default mapping (a column per property).
        /// </summary>
        private static string ToLine(Action<CsvWriter> write)
        {
            using (var writer = new StringWriter())
            using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
            {
                SetFormats(csv.Context);
                write(csv);
                csv.Flush();
                return writer.ToString();
            }
        }

        /// <summary>
        /// Dates as yyyy/MM/dd HH:mm:ss, and an empty cell read back as null.
        /// </summary>
        private static void SetFormats(CsvContext context)
        {
            context.TypeConverterOptionsCache.GetOptions<DateTime>().Formats = new[] { DateTimeFormat };
            context.TypeConverterOptionsCache.GetOptions<string>().NullValues.Add(string.Empty);
        }
    }
}
