/*
 * Forwards brightness-correction requests to the injected IGammaCorrectionManager. The
 * GammaCorrectionRequest overload runs the full correction, while the RoadGammaRequest overload
 * only measures the road's average brightness.
 */
using Teldalia.TrafficLane.Checker.Model;

namespace Teldalia.TrafficLane.Checker.Detection
{
    public class GammaCorrectionService
    {
        private readonly IGammaCorrectionManager gammaCorrectionManager;

        public GammaCorrectionService(IGammaCorrectionManager gammaCorrectionManager)
        {
            this.gammaCorrectionManager = gammaCorrectionManager;
        }

        public GammaCorrectionResponse Get(GammaCorrectionRequest request)
        {
            return this.gammaCorrectionManager.Run(request);
        }

        public RoadGamma Get(RoadGammaRequest request)
        {
            return this.gammaCorrectionManager.GetRoadGamma(request);
        }
    }
}
