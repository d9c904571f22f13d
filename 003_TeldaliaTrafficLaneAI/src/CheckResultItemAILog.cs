/*
 * Flat record of one checked region for logging. It adds a timestamp, a source folder and summary
 * statistics to the fields of a check item, has no behaviour, and nothing links it to a parent
 * photo.
 */
using System;

namespace Teldalia.TrafficLane.AI
{
    public class CheckResultItemAILog
    {
        public DateTime 日時 { get; set; }
        public String 画像ファイル名 { get; set; }
        public Int32 X座標 { get; set; }
        public Int32 Y座標 { get; set; }
        public Int32 幅 { get; set; }
        public Int32 高さ { get; set; }
        /// <summary>
        /// These statistic fields are nullable, so a value that was not computed can stay null.
        /// </summary>
        public Double? 剥離率 { get; set; }
        public Double? 平均_剥離率 { get; set; }
        public Double? 標準偏差_剥離率 { get; set; }
        public Double? 最小値_マッチ率 { get; set; }
        public Double? 最大値_マッチ率 { get; set; }
        public Double? 平均_マッチ率 { get; set; }
        public Double? 標準偏差_マッチ率 { get; set; }
        public Int32? 評価 { get; set; }
        public String コメント { get; set; }
        /// <summary>
        /// 内、外
        /// </summary>
        public String 左右 { get; set; }
        /// <summary>
        /// 白、黄、白黄
        /// </summary>
        public String 色 { get; set; }

        public String ソースフォルダ { get; set; }
        public Boolean? チェック済 { get; set; }
    }
}
