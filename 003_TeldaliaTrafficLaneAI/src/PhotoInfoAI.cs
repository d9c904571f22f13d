/*
 * Holds the data of one photo that its check items forward to; CheckItem starts empty, and
 * creating a CheckResultItemAI does not add it here.
 */
using System;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.AI
{
    public class PhotoInfoAI
    {
        public Double? Latitude { get; set; }
        public Double? Longitude { get; set; }
        public Int32 PhotoWidth { get; set; }
        public Int32 PhotoHeight { get; set; }
        public System.DateTime 日時 { get; set; }
        public String 画像ファイル名 { get; set; }
        public String ソースフォルダ { get; set; }
        public List<CheckResultItemAI> CheckItem = new List<CheckResultItemAI>();
    }
}
