/*
 * Holds a check result item's descriptive fields without its own key, modification link, location
 * or deletion flag. It derives from no request base and declares no reply type, so it has no
 * constructor that copies values in.
 */
using OpenCvSharp;

using Teldalia.TrafficLane.Checker.Model.Enum;
using System.Xml.Serialization;


namespace Teldalia.TrafficLane.Checker.Model
{
    public class CheckResultItemForPrivate
    {
        public int CheckResultId { get; set; }
        public TrafficLaneImage SearchImage { get; set; }
        public TrafficLaneImage ResultImage { get; set; }
        public Rect? MatchedRectangle { get; set; }
        public double? Rate { get; set; }
        public int? Rank_AI_Sub { get; set; }
        public double? MinValue { get; set; }
        public double? MaxValue { get; set; }
        public TemplateMatchingCriterion TemplateMatchingCriterion { get; set; }
        public CalculateExfoliationCriterion CalculateExfoliationCriterion { get; set; }
        public LinePosition? Position { get; set; }
        public LineColor? Color { get; set; }
        public bool HasBeenChecked { get; set; }
    }
}
