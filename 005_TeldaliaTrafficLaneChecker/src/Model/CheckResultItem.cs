/*
 * Holds one item of a check result, linked by CheckResultId: images, matched rectangle, rate,
 * rank, criteria, line position and color, optional location and a link to a modified copy.
 * IntegerKey aliases CheckResultItemId, which lets the pseudo-database builders filter on it and
 * lets InsertBuilder assign it.
 */
using Teldalia.TrafficLane.Checker.Model.Enum;
using OpenCvSharp;
using System;

namespace Teldalia.TrafficLane.Checker.Model
{
    [Serializable]
    public class CheckResultItem : BaseEntity, IHasIntegerKey
    {
        public int CheckResultItemId { get; set; }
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
        public CheckResultItem ModifiedItem { get; set; }
        public DateTime? ModifiedDateTime { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public string FilePathAfterGotLatLng { get; set; }
        public bool IsToDelete { get; set; }
        public bool HasBeenChecked { get; set; }

        public virtual int IntegerKey { get => this.CheckResultItemId; set => this.CheckResultItemId = value; }
        /// <summary>
        /// True only when rectangle, position and color all have values and a modified copy is
        /// linked; any one missing gives false.
        /// </summary>
        public bool IsModified
        {
            get
            {
                return this.MatchedRectangle.HasValue
                    && this.Position.HasValue
                    && this.Color.HasValue
                    && this.ModifiedItem != null;
            }
        }
        /// <summary>
        /// Prefers the modified copy's criterion and falls back to this item's own when there is no
        /// copy or its criterion is null.
        /// </summary>
        public CalculateExfoliationCriterion LatestCriterion => this.ModifiedItem?.CalculateExfoliationCriterion ?? this.CalculateExfoliationCriterion;
        /// <summary>
        /// Gives an empty string when this item's own criterion is null, even if a rank is set, and
        /// for a null rank or one outside 0 to 3; ranks 3, 2, 1 and 0 map to the four symbols below
        /// in that order.
        /// </summary>
        public string RankText_AI
        {
            get
            {
                if (this.CalculateExfoliationCriterion == null)
                    return string.Empty;

                switch (this.Rank_AI_Sub)
                {
                    case 3:
                        return "〇";
                    case 2:
                        return "△";
                    case 1:
                        return "×";
                    case 0:
                        return "―";
                }

                return string.Empty;
            }
        }
    }
}
