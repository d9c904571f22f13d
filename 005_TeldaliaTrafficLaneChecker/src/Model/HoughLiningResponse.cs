/*
 * Reply type of HoughLiningRequest: lined and binary images, line segments, the matched region as
 * both an OpenCV Mat and a System.Drawing bitmap, an anti-noise bitmap and points.
 */
using OpenCvSharp;
using System.Collections.Generic;
using System.Drawing;

namespace Teldalia.TrafficLane.Checker.Model {
    public class HoughLiningResponse {
        public TrafficLaneImage LinedImage { get; set; }

        public TrafficLaneImage BinaryImage { get; set; }

        public IEnumerable<LineSegmentPoint> Lines { get; set; }

        public Mat MatchedImage { get; set; }

        public Bitmap MatchedBitmap { get; set; }

        public Bitmap AntiNoiseBitmap { get; set; }

        public IEnumerable<CompatiblePoint> Points { get; set; }
    }
}
