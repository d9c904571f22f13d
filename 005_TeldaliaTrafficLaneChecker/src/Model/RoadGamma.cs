/*
 * Reply type of RoadGammaRequest, holding one average.
 */
namespace Teldalia.TrafficLane.Checker.Model {
    public class RoadGamma {
        public double Average { get; set; }
    }
}
