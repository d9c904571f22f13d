/*
 * Carries the new values for one existing check result item and returns UpdatedResponse. When it
 * is built from the entity, BaseRequest copies the stored values in first, so only the fields
 * changed afterwards differ from what is stored.
 */
using Teldalia.TrafficLane.Checker.Model.Enum;
using OpenCvSharp;
using System;

namespace Teldalia.TrafficLane.Checker.Model
{
    public class CheckResultItemUpdateRequest : BaseRequest, IReturn<UpdatedResponse>, IHasIntegerKey
    {
        public CheckResultItemUpdateRequest(object fromEntity = null) : base(fromEntity)
        {
        }
        public int CheckResultItemId { get; set; }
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
        public CheckResultItem ModifiedItem { get; set; }
        public DateTime? ModifiedDateTime { get; set; }
        public bool IsToDelete { get; set; }
        public bool HasBeenChecked { get; set; }

        /// <summary>
        /// IntegerKey aliases CheckResultItemId so UpdateBuilder filters on it; the key is also
        /// copied onto the entity and stays unchanged, since it equals the filter.
        /// </summary>
        public int IntegerKey { get => this.CheckResultItemId; set => this.CheckResultItemId = value; }
    }
}
