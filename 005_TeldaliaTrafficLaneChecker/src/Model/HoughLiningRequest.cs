/*
 * Carries a search image and its matched rectangle, a line option, flags for keeping the longest
 * lines and adjusting lines, and base line segments; its reply type is HoughLiningResponse.
 */
using Teldalia.TrafficLane.Checker.Model.Enum;
using OpenCvSharp;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Model {
    public class HoughLiningRequest : IReturn<HoughLiningResponse> {
        public TrafficLaneImage SearchImage { get; set; }

        public Rect MatchedRectangle { get; set; }

        public LineOption Option { get; set; }

        public bool PicksLongestLines { get; set; }

        public bool AdjustsLine { get; set; }

        public IEnumerable<LineSegmentPoint> BaseLines { get; set; }

        /// <summary>
        /// Nullable, so an absent original rectangle is distinct from an empty Rect.
        /// </summary>
        public Rect? OriginalMatchedRectangle { get; set; }
    }
}
