/*
 * Carries the values for a new check result item and returns CreatedResponse. It has no key
 * property, so InsertBuilder assigns the key; an entity passed to the constructor has its
 * same-named values copied in first.
 */
using Teldalia.TrafficLane.Checker.Model.Enum;
using OpenCvSharp;

namespace Teldalia.TrafficLane.Checker.Model
{
    public class CheckResultItemCreateRequest : BaseRequest, IReturn<CreatedResponse>
    {
        /// <summary>
        /// Omitting the entity leaves every property at its default for the caller to set.
        /// </summary>
        public CheckResultItemCreateRequest(object fromEntity = null) : base(fromEntity)
        {
        }
        public int CheckResultId { get; set; }
        public TrafficLaneImage SearchImage { get; set; }
        public TrafficLaneImage ResultImage { get; set; }
        public Rect? MatchedRectangle { get; set; }
        public double? Rate { get; set; }
        public double? MinValue { get; set; }
        public double? MaxValue { get; set; }
        public TemplateMatchingCriterion TemplateMatchingCriterion { get; set; }
        public CalculateExfoliationCriterion CalculateExfoliationCriterion { get; set; }
        public LinePosition? Position { get; set; }
        public LineColor? Color { get; set; }
        public bool HasBeenChecked { get; set; }
        public int? Rank_AI_Sub { get; set; }
        public bool IsToDelete { get; set; }
    }
}
