/*
 * Carries the original image with its matched rectangle, a line option, line segments, an optional
 * template road gamma, a matched image and points; its reply type is LineColorCheckResponse.
 */
using OpenCvSharp;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Model {
    public class LineColorCheckRequest : IReturn<LineColorCheckResponse> {
        public TrafficLaneImage OriginalImage { get; set; }

        public Rect MatchedRectangle { get; set; }

        public LineOption Option { get; set; }

        public IEnumerable<LineSegmentPoint> Lines { get; set; }

        /// <summary>
        /// Nullable here, unlike in GammaCorrectionRequest, so callers may leave it out.
        /// </summary>
        public double? TemplateRoadGamma { get; set; }

        public Mat MatchedImage { get; set; }

        public IEnumerable<CompatiblePoint> Points { get; set; }
    }
}
