/*
 * Carries an original image, a matched rectangle and read-only contour points; its reply type is
 * RoadGamma.
 */
using OpenCvSharp;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Model {
    public class RoadGammaRequest : IReturn<RoadGamma> {
        public TrafficLaneImage OriginalImage { get; set; }

        public Rect MatchedRectangle { get; set; }

        public IReadOnlyCollection<CompatiblePoint> ContourPoints { get; set; }
    }
}
