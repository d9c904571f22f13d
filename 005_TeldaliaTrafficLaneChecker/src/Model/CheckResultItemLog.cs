/*
 * Flat record with Japanese-named properties: a timestamp, an image file name, four required
 * integers, and then mostly nullable numbers, flags and strings.
 */
namespace Teldalia.TrafficLane.Checker.Model
{
    public class CheckResultItemLog
    {
        public System.DateTime 日時 { get; set; }
        public string 画像ファイル名 { get; set; }
        public int X座標 { get; set; }
        public int Y座標 { get; set; }
        public int 幅 { get; set; }
        public int 高さ { get; set; }
        /// <summary>
        /// The doubles, ints and bools from here on are nullable, so a missing value stays distinct
        /// from zero or false.
        /// </summary>
        public double? 剥離率 { get; set; }
        public double? 平均_剥離率 { get; set; }
        public double? 標準偏差_剥離率 { get; set; }
        public double? 最小値_マッチ率 { get; set; }
        public double? 最大値_マッチ率 { get; set; }
        public double? 平均_マッチ率 { get; set; }
        public double? 標準偏差_マッチ率 { get; set; }
        public int? 評価 { get; set; }
        public string コメント { get; set; }
        public string 左右 { get; set; }
        public string 色 { get; set; }
        public string ソースフォルダ { get; set; }
        public bool? チェック済 { get; set; }
        public int? SUB評価 { get; set; }
        public bool? 削除対象 { get; set; }
        public double? 緯度 { get; set; }
        public double? 経度 { get; set; }
    }
}
