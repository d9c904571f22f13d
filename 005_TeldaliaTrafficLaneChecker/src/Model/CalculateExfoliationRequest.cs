/*
 * Bundles the inputs for one exfoliation calculation and declares CalculateExfoliationResponse as
 * its reply: search and result images, the matched rectangle as an OpenCV Mat and as
 * System.Drawing bitmaps, points, line segments and criteria. The target color and the default
 * contour color are optional.
 */
using Teldalia.TrafficLane.Checker.Model.Enum;
using OpenCvSharp;
using System.Collections.Generic;
using System.Drawing;

namespace Teldalia.TrafficLane.Checker.Model
{
    public class CalculateExfoliationRequest : IReturn<CalculateExfoliationResponse>
    {
        public TrafficLaneImage SearchImage { get; set; }
        public TrafficLaneImage ResultImage { get; set; }
        public Rect MatchedRectangle { get; set; }
        public Mat MatchedImage { get; set; }
        public Bitmap MatchedBitmap { get; set; }
        public Bitmap AntiNoiseBitmap { get; set; }
        public IEnumerable<CompatiblePoint> Points { get; set; }
        public IEnumerable<LineSegmentPoint> Lines { get; set; }
        public LineColor? TargetColor { get; set; }
        public IEnumerable<CalculateExfoliationCriterion> Criteria { get; set; }
        public Scalar? DefaultContourColor { get; set; }

    }
}
