/*
 * Reply type of GammaCorrectionRequest: a corrected image with a ratio and a remainder ratio.
 */
using OpenCvSharp;

namespace Teldalia.TrafficLane.Checker.Model {
    public class GammaCorrectionResponse {
        public TrafficLaneImage CorrectedImage { get; set; }

        public double Ratio { get; set; }

        public double RemainderRatio { get; set; }
    }
}
