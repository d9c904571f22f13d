/*
 * Defines the contract for gamma-correcting an image and for computing a RoadGamma from a request.
 */
using Teldalia.TrafficLane.Checker.Model;

namespace Teldalia.TrafficLane.Checker.Detection
{
    public interface IGammaCorrectionManager
    {
        GammaCorrectionResponse Run(GammaCorrectionRequest request);
        RoadGamma GetRoadGamma(RoadGammaRequest request);
    }
}
