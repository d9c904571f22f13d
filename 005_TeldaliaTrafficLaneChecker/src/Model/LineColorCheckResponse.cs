/*
 * Reply type of LineColorCheckRequest: a mask image, a rate and read-only contour points.
 */
using OpenCvSharp;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Model {
    public class LineColorCheckResponse {
        public TrafficLaneImage MaskImage { get; set; }

        public double Rate { get; set; }

        public IReadOnlyCollection<CompatiblePoint> ContourPoints { get; set; }
    }
}
