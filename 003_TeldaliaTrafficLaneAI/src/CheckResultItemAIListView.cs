/*
 * Wraps a CheckResultItemAI as read-only text columns for a list display, turning nulls into an
 * empty string and numeric ratings into symbols.
 */
using System;

namespace Teldalia.TrafficLane.AI
{
    public class CheckResultItemAIListView
    {
        // 確認済
        // 画像ファイル名
        // 位置
        // 剥離率
        // 診断結果
        // 緯度
        // 経度

        public CheckResultItemAI Data;

        public CheckResultItemAIListView(CheckResultItemAI data) { Data = data; }

        /// <summary>
        /// A null チェック済 shows as not confirmed, the same as false.
        /// </summary>
        public Boolean 確認済 { get { return (Data.チェック済 == true); } }
        public String 画像ファイル名 { get { return Data.画像ファイル名; } }
        public String 位置 { get { return Data.左右; } }
        /// <summary>
        /// The % in the format multiplies by 100, so 0.1234 shows as "12.3 %".
        /// </summary>
        public String 剥離率 { get { if (Data.剥離率 != null) { return ((Double)Data.剥離率).ToString("##0.0 %"); } return ""; } }
        public String 診断結果
        {
            get
            {
                if (Data.評価 != null)
                {
                    // Only 0 to 3 map to a symbol; any other rating falls through to an empty
                    // string, as does null. AI診断結果 uses the same mapping on AI評価.
                    switch ((Int32)Data.評価)
                    {
                        case 0: return "―";
                        case 1: return "×";
                        case 2: return "△";
                        case 3: return "〇";
                    }
                }
                return "";
            }
        }
        public String AI診断結果
        {
            get
            {
                if (Data.AI評価 != null)
                {
                    switch ((Int32)Data.AI評価)
                    {
                        case 0: return "―";
                        case 1: return "×";
                        case 2: return "△";
                        case 3: return "〇";
                    }
                }
                return "";
            }
        }
        /// <summary>
        /// Always six decimals, so 35.1 shows as 35.100000; the value comes from the parent photo
        /// through Data.
        /// </summary>
        public String 緯度 { get { if (Data.Latitude != null) { return ((Double)Data.Latitude).ToString("##0.000000"); } return ""; } }
        public String 経度 { get { if (Data.Longitude != null) { return ((Double)Data.Longitude).ToString("##0.000000"); } return ""; } }



    }
}
