/*
 * Carries an original image, a matched rectangle within it, read-only contour points and a
 * template road gamma; its reply type is GammaCorrectionResponse.
 */
using OpenCvSharp;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Model {
    public class GammaCorrectionRequest : IReturn<GammaCorrectionResponse> {
        public TrafficLaneImage OriginalImage { get; set; }

        public Rect MatchedRectangle { get; set; }

        public IReadOnlyCollection<CompatiblePoint> ContourPoints { get; set; }

        public double TemplateRoadGamma { get; set; }
    }
}
